/*
 * Describes an in-game product and the in-game currencies it can be bought with. Its purchased
 * flag is stored separately for each ProductId.
 */
using System;
using UnityEngine;

[Serializable]
public class NTInternalPurchaseMethod
{
	public string CurrencyId;
	public int Cost = 1;
}

[Serializable]
public class NTInternalProduct 
{
	private const string k_internalProductKey = "InternalProduct";

	public string ProductId;
	public string ResourceId;
	public InternalProductType ProductType;

	public string Title;
	public string Description;

	public NTInternalPurchaseMethod[] PurchaseMethod;

	public int AmountLevel = 1;

	public string InternalId;
	
	/// <summary>
	/// Not serialized, so it reads false after loading until Sync fetches the stored flag. Products
	/// with the same ProductId share one stored flag.
	/// </summary>
	[NonSerialized]
	public bool BeenPurchased;
	
	public void Sync()
	{
		BeenPurchased = EncryptedPlayerPrefs.GetInt(k_internalProductKey + ProductId, 0) == 1;
	}
	
	public void Purchase()
	{
		BeenPurchased = true;
		EncryptedPlayerPrefs.SetInt(k_internalProductKey + ProductId, 1);
	}
	
	public void ResetPurchase()
	{
		BeenPurchased = false;
		EncryptedPlayerPrefs.SetInt(k_internalProductKey + ProductId, 0);
	}

	/// <summary>
	/// Returns null when there are no purchase methods or the index is past the end. The index must
	/// not be negative, because only the upper bound is checked.
	/// </summary>
	public NTInternalPurchaseMethod GetCost(int index = 0)
	{
		return PurchaseMethod != null && PurchaseMethod.Length > index ? PurchaseMethod[index] : null;
	}
}
