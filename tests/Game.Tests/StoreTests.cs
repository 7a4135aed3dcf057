/*
 * These tests run NTStore against BillingService, which serves the products given to AddProduct.
 * The tests assert that a Purchase is not granted unless PayNextPurchase came before it. OpenShop
 * resets the engine and registers only two of the three store products with billing, so "unlisted"
 * never gets a title or price. It then loads a scene that places the store. Two 0.02 s frames
 * after loading let the product list arrive. The first test points Engine.PrefsFile at a temporary
 * file and reopens the shop to show that purchases survive it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Billing;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// The store has three products: the full game (non-consumable), a consumable that adds 100 to
    /// the "Coins" counter, and "unlisted", which OpenShop never gives to BillingService.
    /// </summary>
    static NTStore PlaceStore()
    {
        NTStore store = new GameObject("Store").AddComponent<NTStore>();
        store.Products = new NTProduct[]
        {
            new NTProduct { ProductId = "full", ExternalProductId = "com.studio.full", ProductType = ProductType.NonConsumable },
            new NTProduct { ProductId = "coins", ExternalProductId = "com.studio.coins", ProductType = ProductType.Consumable, ConsumableId = "Coins", ConsumableAmount = 100 },
            new NTProduct { ProductId = "unlisted", ExternalProductId = "com.studio.unlisted", ProductType = ProductType.NonConsumable },
        };
        return store;
    }

    /// <summary>
    /// Returns NTStore.Instance, not the placed object, so the tests rely on the store taking that
    /// role while the scene loads.
    /// </summary>
    static NTStore OpenShop()
    {
        Engine.Reset();
        BillingService.AddProduct("com.studio.full", "Full game", "Every level", "$2.99");
        BillingService.AddProduct("com.studio.coins", "Bag of coins", "100 coins", "$0.99");
        Engine.RegisterScene("Shop", () => PlaceStore());
        Engine.LoadScene("Shop");
        return NTStore.Instance;
    }

    [Fact]
    public void ProductsArriveAndOnlyPaidPurchasesAreGrantedAndStored()
    {
        // A unique temp file keeps this run's purchase records separate. The finally block deletes
        // it and clears PrefsFile so later tests do not write there.
        Engine.PrefsFile = Path.Combine(Path.GetTempPath(), "StoreTests-" + Guid.NewGuid() + ".prefs");
        try
        {
            BuyInShop();
            // OpenShop resets the engine and builds a new store, so the purchase and the 100 coins
            // can only come back from the prefs file.
            NTStore reopened = OpenShop();
            Assert.True(reopened.HasProductBeenPurchased("full"));
            Assert.Equal(100, reopened.CurrentConsumableAmount("Coins"));
        }
        finally
        {
            File.Delete(Engine.PrefsFile);
            Engine.PrefsFile = null;
        }
    }

    static void BuyInShop()
    {
        NTStore store = OpenShop();
        bool received = false;
        // The handler is attached before any frame runs so that the arrival of the products is not
        // missed.
        store.OnProductsRecieved += () => received = true;
        // Right after loading, no product data exists yet, so the store reports itself
        // unavailable.
        Assert.False(store.IsStoreAvailable);

        Engine.Frame(0.02f);
        Engine.Frame(0.02f);

        Assert.True(received);
        Assert.True(store.IsStoreAvailable);
        Assert.Equal("Full game", store.GetProduct("full").Title);
        Assert.Equal("$2.99", store.GetProduct("full").Price);
        // With no billing entry, "unlisted" is not offered.
        Assert.False(store.IsProductAvailable("unlisted", true));

        // Without PayNextPurchase, neither purchase is granted: nothing is recorded and the coins
        // stay at 0.
        store.Purchase("full");
        store.Purchase("coins");
        Assert.False(store.HasProductBeenPurchased("full"));
        Assert.Equal(0, store.CurrentConsumableAmount("Coins"));

        // Each PayNextPurchase covers one following Purchase, so it is called again before buying
        // the coins.
        BillingService.PayNextPurchase();
        store.Purchase("full");
        BillingService.PayNextPurchase();
        store.Purchase("coins");

        Assert.True(store.HasProductBeenPurchased("full"));
        // Once it has been bought, the non-consumable is no longer offered.
        Assert.False(store.IsProductAvailable("full", true));
        Assert.Equal(100, store.CurrentConsumableAmount("Coins"));
    }

    [Fact]
    public void UsingAConsumableSpendsOnlyWhatIsThere()
    {
        NTStore store = OpenShop();
        Engine.Frame(0.02f);
        Engine.Frame(0.02f);
        BillingService.PayNextPurchase();
        store.Purchase("coins");

        // Spending 30 of 100 leaves 70. Asking for 71 then fails and spends nothing, so 70 remain.
        Assert.True(store.UseConsumable("Coins", 30));
        Assert.False(store.UseConsumable("Coins", 71));
        Assert.Equal(70, store.CurrentConsumableAmount("Coins"));
    }

    [Fact]
    public void StoreIsKeptAcrossScenesAndADuplicateGoes()
    {
        NTStore store = OpenShop();
        Engine.Frame(0.02f);
        // Shop2 places a second NTStore. After the load and one frame, the first store must still
        // be Instance and the new copy must be gone.
        Engine.RegisterScene("Shop2", () => PlaceStore());

        Engine.LoadScene("Shop2");
        Engine.Frame(0.02f);

        Assert.Same(store, NTStore.Instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<NTStore>());
    }

    [Fact]
    public void PurchaseButtonShowsPriceOnceProductsArrive()
    {
        Engine.Reset();
        BillingService.AddProduct("com.studio.full", "Full game", "Every level", "$2.99");
        TextMesh fullPrice = null;
        TextMesh unlistedPrice = null;
        PurchaseButton fullButton = null;
        Engine.RegisterScene("Shop", () =>
        {
            PlaceStore();
            fullButton = new GameObject("BuyFull").AddComponent<PurchaseButton>();
            fullButton.ProductID = "full";
            fullButton.PriceTag = fullPrice = new GameObject("FullPrice").AddComponent<TextMesh>();
            PurchaseButton unlistedButton = new GameObject("BuyUnlisted").AddComponent<PurchaseButton>();
            unlistedButton.ProductID = "unlisted";
            unlistedButton.PriceTag = unlistedPrice = new GameObject("UnlistedPrice").AddComponent<TextMesh>();
        });
        List<string> logs = new List<string>();
        // Log messages are collected so the test can check what a click logs before the products
        // arrive.
        Application.RegisterLogCallback((message, stackTrace, type) => logs.Add(message));
        Engine.LoadScene("Shop");

        // RequireReceiver makes SendMessage log an error if nothing handles OnClick. A click
        // before the products arrive must log "Store unavailable".
        fullButton.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
        Assert.Contains("Store unavailable", logs);

        Engine.Frame(0.02f);
        Engine.Frame(0.02f);

        // After the products arrive, the full-game button shows its billing price, while the
        // unlisted button, which has no billing data, shows "...".
        Assert.Equal("$2.99", fullPrice.text);
        Assert.Equal("...", unlistedPrice.text);
    }
}
