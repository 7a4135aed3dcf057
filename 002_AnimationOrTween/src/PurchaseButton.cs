/*
 * Binds a button to one store product. A click starts a purchase in either the internal or the
 * platform store, and the price tag shows the price, or "..." while it is unknown. Start
 * subscribes UpdateInformation to the products-received event, so the tag refreshes once product
 * data arrives, and it also refreshes at once when it can.
 */
using System;
using UnityEngine;

[NTExposedClass("Purchase Button")]
[RequireComponent(typeof(UIButton))]
[NTExposedClassRequirements("UIButton(NGUI)")]
[AddComponentMenu("NGUI/Custom/Purchase Button")]
public class PurchaseButton : MonoBehaviour
{
	public PurchaseButton()
	{
	}

	private void Start()
	{
		if (this.InternalProduct)
		{
			// Internal products refresh right away, with no check on store availability.
			MonoGlobalSingleton<NTStore>.Instance.OnProductsRecieved += new Action(this.UpdateInformation);
			this.UpdateInformation();
			return;
		}
		// Subscribes even while the store is unavailable, so a later product list still updates
		// the price.
		MonoGlobalSingleton<NTStore>.Instance.OnProductsRecieved += new Action(this.UpdateInformation);
		if (MonoGlobalSingleton<NTStore>.Instance.IsStoreAvailable)
		{
			this.UpdateInformation();
		}
	}

	private void OnClick()
	{
		if (this.InternalProduct)
		{
			MonoGlobalSingleton<NTInternalStore>.Instance.Purchase(this.ProductID, false, 0);
			return;
		}
		if (MonoGlobalSingleton<NTStore>.Instance.IsStoreAvailable)
		{
			MonoGlobalSingleton<NTStore>.Instance.Purchase(this.ProductID);
			return;
		}
		// When the platform store cannot be reached, the user sees a message and no purchase is
		// attempted.
		NTMessageBox.Show("Store unavailable");
	}

	private void UpdateInformation()
	{
		if (this.PriceTag != null)
		{
			if (this.InternalProduct)
			{
				MonoGlobalSingleton<NTInternalStore>.Instance.GetProduct(this.ProductID);
				return;
			}
			// A price is shown only for an available product that has not yet been bought. An
			// unavailable or already purchased product falls through to "...".
			if (MonoGlobalSingleton<NTStore>.Instance.IsStoreAvailable && MonoGlobalSingleton<NTStore>.Instance.IsProductAvailable(this.ProductID, true) && !MonoGlobalSingleton<NTStore>.Instance.HasProductBeenPurchased(this.ProductID))
			{
				NTProduct product2 = MonoGlobalSingleton<NTStore>.Instance.GetProduct(this.ProductID);
				if (product2 != null)
				{
					try
					{
						// An empty price string also shows "...", and any exception thrown while
						// setting the text falls back to the same.
						if (string.IsNullOrEmpty(product2.Price))
						{
							this.PriceTag.text = "...";
						}
						else
						{
							this.PriceTag.text = product2.Price.ToString();
						}
						return;
					}
					catch (Exception)
					{
						this.PriceTag.text = "...";
						return;
					}
				}
				// A null product leaves whatever text the tag already has.
				return;
			}
			this.PriceTag.text = "...";
		}
	}

	[NTExposedProperty("The product ID taken from the store prefab")]
	public string ProductID;

	[NTExposedProperty("The price tag for this item")]
	public TextMesh PriceTag;

	[NTExposedProperty("Whether this product is internal or external(Apple/Google/Windows) store")]
	public bool InternalProduct;
}
