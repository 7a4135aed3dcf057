/*
 * Tracks the platform products by ProductId in m_products, which Init fills and every lookup below
 * reads, so GetProduct, IsProductAvailable and Purchase assume Init has run. Purchased flags and
 * consumable balances are kept only in EncryptedPlayerPrefs under prefixed keys. BeenPurchased
 * mirrors the stored flag in memory, while balances are read back from the prefs on each call.
 * Purchase goes through IsProductAvailable with the store check, then the billing charge, then the
 * credit or the flag, the stats count and one save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Billing;

/// <summary>
/// The platform (real-money) store: its products get their title and price from the billing service a
/// frame after Init, then OnProductsRecieved fires. A paid purchase is stored; a consumable product
/// credits ConsumableAmount to its ConsumableId, the currency that NTInternalStore spends.
/// </summary>
[NTExposedClass("Store", "Single instance component containing all the products from the platform store", "DO NOT APPLY as a component use the prefab")]
[AddComponentMenu("ElnoTec/System/Store")]
public class NTStore : MonoGlobalSingleton<NTStore>
{
    /// <summary>
    /// Stored keys are this prefix plus the id, so a product and a consumable balance with the same
    /// id get separate entries.
    /// </summary>
    private const string k_productKey = "StoreProduct";
    private const string k_consumableKey = "StoreConsumable";

    [NTExposedArrayProperty("All the platform store products associated with this game")]
    public NTProduct[] Products;

    public Action OnProductsRecieved;

    private Dictionary<string, NTProduct> m_products;
    private bool m_storeAvailable;

    public bool IsStoreAvailable
    {
        get { return m_storeAvailable; }
    }

    protected override void Init()
    {
        m_products = new Dictionary<string, NTProduct>();
        if (Products != null)
        {
            foreach (NTProduct product in Products)
            {
                // Only a stored 1 counts as bought; a missing key reads as 0, so a fresh install
                // starts with nothing purchased.
                product.BeenPurchased = EncryptedPlayerPrefs.GetInt(k_productKey + product.ProductId, 0) == 1;
                // Add throws on a repeated ProductId, which stops Init before the product request
                // starts.
                m_products.Add(product.ProductId, product);
            }
        }
        StartCoroutine(RequestProducts());
    }

    private IEnumerator RequestProducts()
    {
        yield return null;

        foreach (NTProduct product in m_products.Values)
        {
            // Title, Description and Price are written straight into the product; InStore records
            // whether the service listed it.
            product.InStore = BillingService.RequestProduct(product.ExternalProductId, out product.Title, out product.Description, out product.Price);
        }
        // Set once the loop ends, however many products were listed, so it means the request has
        // finished rather than that anything is for sale.
        m_storeAvailable = true;
        Debug.Log("NT Store products received");

        if (OnProductsRecieved != null)
        {
            OnProductsRecieved();
        }
    }

    public void Purchase(string productId)
    {
        if (!IsProductAvailable(productId, true))
        {
            Debug.Log("NT Store product not available: " + productId);
            return;
        }

        NTProduct product = m_products[productId];
        if (!BillingService.Purchase(product.ExternalProductId))
        {
            Debug.Log("NT Store purchase not paid: " + productId);
            return;
        }

        if (product.ProductType == ProductType.Consumable)
        {
            // Example: a balance of 3 and a ConsumableAmount of 5 store 8; the write is left
            // unsaved until the single Save below.
            EncryptedPlayerPrefs.SetInt(k_consumableKey + product.ConsumableId, CurrentConsumableAmount(product.ConsumableId) + product.ConsumableAmount, false);
        }
        else
        {
            product.BeenPurchased = true;
            EncryptedPlayerPrefs.SetInt(k_productKey + productId, 1, false);
        }
        NTStats.Instance.PurchaseMade();
        EncryptedPlayerPrefs.Save();
        Debug.Log("NT Store purchase made: " + productId);
    }

    /// <summary>
    /// A known, available product that is a consumable or not yet purchased; with checkInStore it must
    /// also be listed by the billing service.
    /// </summary>
    public bool IsProductAvailable(string productId, bool checkInStore)
    {
        NTProduct product = GetProduct(productId);
        if (product == null || !product.Available || (checkInStore && !product.InStore))
        {
            return false;
        }
        // A consumable can be bought again and again; any other product only until its flag is
        // set.
        return product.ProductType == ProductType.Consumable || !product.BeenPurchased;
    }

    public bool HasProductBeenPurchased(string productId)
    {
        NTProduct product = GetProduct(productId);
        return product != null && product.BeenPurchased;
    }

    public NTProduct GetProduct(string productId)
    {
        NTProduct product;
        // A null id is answered before TryGetValue, which throws on a null key.
        return productId != null && m_products.TryGetValue(productId, out product) ? product : null;
    }

    public int CurrentConsumableAmount(string consumableId)
    {
        return EncryptedPlayerPrefs.GetInt(k_consumableKey + consumableId, 0);
    }

    /// <summary>
    /// Spends amount of the consumable; false, spending nothing, when there is not enough.
    /// </summary>
    public bool UseConsumable(string consumableId, int amount)
    {
        int current = CurrentConsumableAmount(consumableId);
        // Example: with 3 held, asking for 5 returns false and keeps 3, and asking for 2 stores 1;
        // a negative amount is refused, so it cannot raise the balance.
        if (amount < 0 || current < amount)
        {
            return false;
        }
        EncryptedPlayerPrefs.SetInt(k_consumableKey + consumableId, current - amount, true);
        return true;
    }
}
