/*
 * Runs an in-game store whose products are paid for with consumable currency held by NTStore.
 * Consumable counts and upgrade levels sit in one dictionary that is mirrored to
 * EncryptedPlayerPrefs under a prefixed key. Init builds lookup tables from the serialized
 * Products, loads saved values, applies StartingValues on first run and indexes ActivationGroups
 * by key. Purchase checks ownership and credit, spends currency through NTStore, updates the
 * stored value, raises events, makes the product current in its activation groups, saves, and logs
 * analytics for paid purchases. Stored amounts are then spent through the UseConsumable overloads,
 * and upgrade queries compare levels against the highest AmountLevel seen per InternalId.
 */
using UnityEngine;
using System.Collections.Generic;
using ElnoTec;

[AddComponentMenu("ElnoTec/System/Internal Store")]
[NTExposedClass("Internal Store", "Single instance component containing all the products from the internal store", "DO NOT APPLY as a component use the prefab")]
public class NTInternalStore : MonoGlobalSingleton<NTInternalStore> {

	/// <summary>
	/// Amount written for an InternalId on first run only, replacing whatever value Init loaded for
	/// it.
	/// </summary>
	[System.Serializable]
	public class StartingValue
	{
		public string InternalId;
		public int Amount;
	}

	/// <summary>
	/// Saved key for each value is this prefix followed by the InternalId.
	/// </summary>
	private const string k_internalStoreValuesKey = "InternalStoreValues";
	private const string k_internalProductPurchase = "InternalProductPurchase";
	/// <summary>
	/// Read with a default of 1, so a missing key counts as first usage; Init sets it to 0 and
	/// ResetPurchases sets it back to 1.
	/// </summary>
	private const string k_firstUsage = "InternalStoreFirstUsage";

	/// <summary>
	/// Keyed by InternalId, not ProductId, so products sharing an InternalId share one count
	/// (consumables) or one current level (upgradables).
	/// </summary>
	private Dictionary<string, int> m_storeValues = new Dictionary<string, int>();
	private Dictionary<string, NTInternalProduct> m_products;
	private Dictionary<string, ActivationGroup> m_activationGroups;
	/// <summary>
	/// Highest AmountLevel per upgradable InternalId, e.g. products at levels 1, 2 and 3 give 3;
	/// only created when at least one Upgradable product exists.
	/// </summary>
	private Dictionary<string,int> m_maxUpgrades;

	[NTExposedArrayProperty("All the internal products associated with this game")]
	public NTInternalProduct[] Products;
	[NTExposedArrayProperty("Starting values if not 0")]
	public StartingValue[] StartingValues;
	[NTExposedArrayProperty("Set of groups where one productid will be actiavted over others at any one time, the default is the first")]
	public ActivationGroup[] ActivationGroups;

	public System.Action<string> OnPurchaseComplete;
	public System.Action<string, NTPurchaseState> OnPurchaseFailed;

	public System.Action<string> OnConsumableUpdated;
	public System.Action<string> OnUpgradableUpdated;

	public System.Action<ActivationGroup> OnActivationGroupCurrentIdChanged;

	protected override void Init()
	{
		m_products = new Dictionary<string, NTInternalProduct>();
		// Dictionary.Add throws if two products share a ProductId.
		for(int i = 0; i < Products.Length; ++i)
		{
			Products[i].Sync();
			m_products.Add(Products[i].ProductId,Products[i]);

			if(Products[i].ProductType == InternalProductType.Consumable || Products[i].ProductType == InternalProductType.Upgradable)
			{
				if(m_storeValues == null)
				{
					m_storeValues = new Dictionary<string, int>();
				}
				// Only the first product with a given InternalId loads the saved value; later
				// products reuse that entry.
				if(!m_storeValues.ContainsKey(Products[i].InternalId))
				{
					int value = EncryptedPlayerPrefs.GetInt(k_internalStoreValuesKey + Products[i].InternalId, 0);
					m_storeValues.Add(Products[i].InternalId,value);
				}

				if(Products[i].ProductType == InternalProductType.Upgradable)
				{

					if(m_maxUpgrades == null)
					{
						m_maxUpgrades = new Dictionary<string, int>();
					}
					if(m_maxUpgrades.ContainsKey(Products[i].InternalId))
					{
						if(Products[i].AmountLevel > m_maxUpgrades[Products[i].InternalId])
						{
							m_maxUpgrades[Products[i].InternalId] = Products[i].AmountLevel;
						}
					}
					else
					{
						m_maxUpgrades.Add(Products[i].InternalId, Products[i].AmountLevel);
					}
				}
			}
		}

		//handle starting values only if first time the game is played
		if(EncryptedPlayerPrefs.GetInt(k_firstUsage,1) == 1)
		{
			// Starting values overwrite the loaded values and may add ids that no product uses.
			for(int i = 0; i < StartingValues.Length; ++i)
			{
				m_storeValues[StartingValues[i].InternalId] = StartingValues[i].Amount;
				EncryptedPlayerPrefs.SetInt(k_internalStoreValuesKey + StartingValues[i].InternalId,StartingValues[i].Amount,false);

			}
			EncryptedPlayerPrefs.SetInt(k_firstUsage,0,false);
		}

		// With no groups configured m_activationGroups stays null, which the group getters below
		// check for.
		if(ActivationGroups != null && ActivationGroups.Length > 0)
		{
			m_activationGroups = new Dictionary<string, ActivationGroup>();
			foreach(ActivationGroup group in ActivationGroups)
			{
				// A duplicate group Key makes Add throw.
				m_activationGroups.Add(group.Key,group);
			}
		}

		// The SetInt calls above pass false and rely on this single Save to persist them.
		EncryptedPlayerPrefs.Save();
	}

	/// <summary>
	/// Zeroes every consumable and upgradable value and resets the first-usage flag, so the next
	/// Init applies StartingValues again; no update events are raised and activation groups are
	/// left as they are.
	/// </summary>
	public void ResetPurchases()
	{
		for(int i = 0; i < Products.Length; ++i)
		{
			Products[i].ResetPurchase();
			if(Products[i].ProductType == InternalProductType.Consumable || Products[i].ProductType == InternalProductType.Upgradable)
			{
				m_storeValues[Products[i].InternalId] = 0;
				EncryptedPlayerPrefs.SetInt(k_internalStoreValuesKey + Products[i].InternalId,0,false);
			}
		}
		EncryptedPlayerPrefs.SetInt(k_firstUsage,1,false);
		EncryptedPlayerPrefs.Save();

		Debug.Log("RESET INTERNAL PURCHASES");
	}

	public NTInternalProduct GetProduct(string productId)
	{
		return m_products.ContainsKey(productId) ? m_products[productId] : null;
	}

	public bool HasProductBeenPurchased(string productId)
	{
		return m_products.ContainsKey(productId) ? m_products[productId].BeenPurchased : false;
	}

	public NTInternalPurchaseMethod GetProductCost(string productId, int index = 0)
	{
		return m_products.ContainsKey(productId) ? m_products[productId].GetCost(index) : null;
	}

	/// <summary>
	/// Unknown ids are unavailable; an upgradable is available whenever its level is above the
	/// current one, e.g. current 1 makes levels 2 and 3 both available while level 1 is not.
	/// </summary>
	public bool IsProductAvailable(string productId)
	{
		if(!m_products.ContainsKey(productId))
		{
			return false;
		}

		NTInternalProduct product = m_products[productId];

		switch(product.ProductType)
		{
			case InternalProductType.Consumable:
			{
				return true;
			}
			case InternalProductType.NonConsumable:
			{
				return !product.BeenPurchased;
			}
			case InternalProductType.Upgradable:
			{
				return product.AmountLevel > CurrentUpgradeLevel(product.InternalId);
			}
		}
		return false;
	}

	/// <summary>
	/// Checks run in order: unknown id, already owned non-consumable, then (unless gifted) credit
	/// and spending; each failure raises OnPurchaseFailed and returns before anything changes.
	/// </summary>
	public NTPurchaseState Purchase(string productId, bool gift = false, int purchaseMethodIndex = 0)
	{
		if(!m_products.ContainsKey(productId))
		{
			if(OnPurchaseFailed != null)
			{
				OnPurchaseFailed(productId,NTPurchaseState.NotAvailable);
			}
			return NTPurchaseState.NotAvailable;
		}

		NTInternalProduct product = m_products[productId];

		if(product.ProductType != InternalProductType.Consumable && product.BeenPurchased)
		{
			// An owned product is still made current in its groups, so buying it again works as
			// selecting it.
			SetActivePurchase(productId);
			if(OnPurchaseFailed != null)
			{
				OnPurchaseFailed(productId,NTPurchaseState.AlreadyPurchased);
			}
			return NTPurchaseState.AlreadyPurchased;
		}

		int currencyQuantity = 0;
		if(!gift)
		{
			// purchaseMethodIndex indexes PurchaseMethod directly; the cost and currency come from
			// that entry.
			currencyQuantity = MonoGlobalSingleton<NTStore>.Instance.CurrentConsumableAmount(product.PurchaseMethod[purchaseMethodIndex].CurrencyId);

			if(currencyQuantity < product.PurchaseMethod[purchaseMethodIndex].Cost)
			{

				if(OnPurchaseFailed != null)
				{
					OnPurchaseFailed(productId,NTPurchaseState.NotEnoughCredit);
				}
				return NTPurchaseState.NotEnoughCredit;
			}
			
			// Spending can still fail after the credit check; InternalFailure is then returned
			// with the product untouched.
			if(!MonoGlobalSingleton<NTStore>.Instance.UseConsumable(product.PurchaseMethod[purchaseMethodIndex].CurrencyId,product.PurchaseMethod[purchaseMethodIndex].Cost))
			{
				if(OnPurchaseFailed != null)
				{
					OnPurchaseFailed(productId,NTPurchaseState.InternalFailure);
				}
				return NTPurchaseState.InternalFailure;
			}
	
			Debug.Log("Internal purchase made: " + productId + " Cost: " + product.PurchaseMethod[purchaseMethodIndex].Cost + " Consumables Left: "  + (currencyQuantity - product.PurchaseMethod[purchaseMethodIndex].Cost));
		}

		product.Purchase();

		if(product.ProductType == InternalProductType.Consumable)
		{
			// Consumables add AmountLevel to the stored count, e.g. 5 held plus a pack of 10 gives
			// 15.
			m_storeValues[product.InternalId] += product.AmountLevel;
			EncryptedPlayerPrefs.SetInt(k_internalStoreValuesKey + product.InternalId, m_storeValues[product.InternalId],false);
			
			if(OnConsumableUpdated != null)
			{
				OnConsumableUpdated(product.InternalId);
			}
		}
		else if(product.ProductType == InternalProductType.Upgradable)
		{
			// Upgradables set the level to the product's AmountLevel rather than adding, so buying
			// level 3 from level 1 jumps straight to 3.
			m_storeValues[product.InternalId] = product.AmountLevel;
			EncryptedPlayerPrefs.SetInt(k_internalStoreValuesKey + product.InternalId, product.AmountLevel,false);
			
			if(OnUpgradableUpdated != null)
			{
				OnUpgradableUpdated(product.InternalId);
			}
		}

		if(OnPurchaseComplete != null)
		{
			OnPurchaseComplete(productId);
		}

		// Group changes happen after OnPurchaseComplete, so its listeners still see the previous
		// current ids.
		SetActivePurchase(productId);

		EncryptedPlayerPrefs.Save();

		// Gifts skip analytics; the event name is the purchase prefix followed by productId.
		if(!gift)
		{
			Dictionary<string, string> eventParameters = new Dictionary<string, string>();
			eventParameters.Add("AppStarts", MonoGlobalSingleton<NTStats>.Instance.AppStarts.ToString());
			eventParameters.Add("LastLevelPlayed", MonoGlobalSingleton<NTStats>.Instance.LastLevelPlayed);
			MonoGlobalSingleton<NTAnalytics>.Instance.LogEvent(k_internalProductPurchase + productId,eventParameters);
		}
		return NTPurchaseState.Success;
	}


	public bool IsConsumable(string productId)
	{
		return m_products.ContainsKey(productId) ? m_products[productId].ProductType == InternalProductType.Consumable : false;
	}

	/// <summary>
	/// Takes an InternalId; unknown ids read as 0.
	/// </summary>
	public int CurrentConsumableAmount(string consumableId)
	{
		return m_storeValues.ContainsKey(consumableId) ? m_storeValues[consumableId] : 0;
	}
	
	public bool UseConsumable(string consumableId)
	{
		int newQuantity;
		return UseConsumable(consumableId,out newQuantity);
	}

	public bool UseConsumable(string consumableId, int amount)
	{
		int newQuantity;
		return UseConsumable(consumableId,amount, out newQuantity);
	}

	public bool UseConsumable(string consumableId, out int newQuantity)
	{
		// Spends one unit by default.
		return UseConsumable(consumableId, 1, out newQuantity);
	}

	public bool UseConsumable(string consumableId, int amount, out int newQuantity)
	{
		// Fails with no change for an unknown id or too little stock, e.g. 3 held and 2 used
		// leaves 1, but using 4 fails; newQuantity is 0 on failure, so only the return value
		// separates that from spending down to zero.
		if(m_storeValues.ContainsKey(consumableId) && m_storeValues[consumableId] >= amount)
		{
			newQuantity = m_storeValues[consumableId] - amount;
			EncryptedPlayerPrefs.SetInt(k_internalStoreValuesKey + consumableId, newQuantity,false);
			m_storeValues[consumableId] = newQuantity;

			if(OnConsumableUpdated != null)
			{
				OnConsumableUpdated(consumableId);
			}
			
			EncryptedPlayerPrefs.Save();
			return true;
		}
		newQuantity = 0;
		return false;
	}



	public bool IsUpgradable(string productId)
	{
		return m_products.ContainsKey(productId) ? m_products[productId].ProductType == InternalProductType.Upgradable : false;
	}

	public int CurrentUpgradeLevel(string upgradableId)
	{
		return m_storeValues.ContainsKey(upgradableId) ? m_storeValues[upgradableId] : 0;
	}

	/// <summary>
	/// Ids missing from either table count as being at max.
	/// </summary>
	public bool IsUpgradeAtMax(string upgradableId)
	{
		return (m_storeValues.ContainsKey(upgradableId) && m_maxUpgrades.ContainsKey(upgradableId) ? m_storeValues[upgradableId] == m_maxUpgrades[upgradableId] : true);

	}
	/// <summary>
	/// Returns the upgradable product whose AmountLevel is exactly one above the current level; a
	/// gap in levels yields null, e.g. at level 1 with only levels 1 and 3 defined.
	/// </summary>
	public NTInternalProduct GetNextUpgrade(string upgradableId)
	{
		if(!m_storeValues.ContainsKey(upgradableId) || !m_maxUpgrades.ContainsKey(upgradableId))
		{
			return null;
		}

		if(m_storeValues[upgradableId] == m_maxUpgrades[upgradableId])
		{
			return null;
		}

		int nextLevel = CurrentUpgradeLevel(upgradableId) + 1;

		for(int i = 0; i < Products.Length; ++i)
		{
			if(Products[i].ProductType != InternalProductType.Upgradable)
				continue;

			if(string.Compare(Products[i].InternalId,upgradableId) != 0)
			{
				continue;
			}

			if(Products[i].AmountLevel == nextLevel)
			{
				return Products[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Without a groupId the id is offered to every group in the serialized array; the event fires
	/// for each group whose SetCurrentId returns true.
	/// </summary>
	public bool SetActivePurchase(string productId, string groupId = null)
	{
		bool changedId = false;
		if(string.IsNullOrEmpty(groupId))
		{
			foreach(ActivationGroup group in ActivationGroups)
			{
				if(group.SetCurrentId(productId))
				{
					changedId = true;
					if(OnActivationGroupCurrentIdChanged != null)
					{
						OnActivationGroupCurrentIdChanged(group);
					}
				}
			}
		}
		else
		{
			if(m_activationGroups != null && m_activationGroups.ContainsKey(groupId))
			{
				if(m_activationGroups[groupId].SetCurrentId(productId))
				{
					changedId = true;
					if(OnActivationGroupCurrentIdChanged != null)
					{
						OnActivationGroupCurrentIdChanged(m_activationGroups[groupId]);
					}
				}
			}
		}

		return changedId;
	}

	/// <summary>
	/// Returns an empty string when no groups exist or the key is unknown.
	/// </summary>
	public string GetCurrentIdInActivationGroup(string groupId)
	{
		if( m_activationGroups == null )
		{
			return string.Empty;
		}
		return m_activationGroups.ContainsKey(groupId) ? m_activationGroups[groupId].CurrentId : string.Empty;
	}

	public ActivationGroup GetActivationGroup(string groupId)
	{
		if( m_activationGroups == null )
		{
			return null;
		}
		return m_activationGroups.ContainsKey(groupId) ? m_activationGroups[groupId] : null;
	}

}
