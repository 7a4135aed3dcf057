/*
 * Tests the store and interstitial libraries. PlaceStores builds the shop prefabs: an NTStore
 * selling coins and a full-game product through the billing service, and an NTInternalStore
 * selling paints, bombs and armour upgrades for coins. OpenShop lists the billing products,
 * launches with those prefabs, runs one frame and then buys coins in lots of 100. Tests that
 * reopen the shop inside Launches.WithPrefsFile check what survives a relaunch. Interstitial tests
 * add art resources and a panel with an exit button, and check what showing and clicking do for
 * each interstitial type, while AnalyticsRecorder collects the reported events.
 */
using System;
using System.Collections.Generic;
using Billing;
using UnityEngine;
using Xunit;

public class LibraryStoreTests
{
    // ------------------------------------------------------------------ internal store
    static NTInternalProduct Product(string productId, InternalProductType type, string internalId, int amountLevel, int cost)
    {
        // Each product has one purchase method priced in "Coins". AmountLevel is the amount
        // granted for consumables (bombs give 5) and the level for upgrades.
        NTInternalProduct product = new NTInternalProduct();
        product.ProductId = productId;
        product.ProductType = type;
        product.InternalId = internalId;
        product.AmountLevel = amountLevel;
        product.PurchaseMethod = new NTInternalPurchaseMethod[] { new NTInternalPurchaseMethod { CurrencyId = "Coins", Cost = cost } };
        return product;
    }

    /// The store prefabs of a shop scene: coins sold by NTStore, paints, bombs and armour sold for coins.
    static void PlaceStores()
    {
        AnalyticsRecorder.Place();
        NTStore store = new GameObject("NTStore").AddComponent<NTStore>();
        // Each "coins" purchase credits 100 of the "Coins" consumable, which the internal store
        // spends.
        store.Products = new NTProduct[]
        {
            new NTProduct { ProductId = "coins", ExternalProductId = "com.studio.coins", ProductType = ProductType.Consumable, ConsumableId = "Coins", ConsumableAmount = 100 },
            new NTProduct { ProductId = "full", ExternalProductId = "com.studio.full", ProductType = ProductType.NonConsumable },
        };
        NTInternalStore shop = new GameObject("NTInternalStore").AddComponent<NTInternalStore>();
        // Paints cost 30, bombs 20 and each armour level 10. The -1 cost of "broken" makes its
        // purchase report InternalFailure.
        shop.Products = new NTInternalProduct[]
        {
            Product("red", InternalProductType.NonConsumable, null, 1, 30),
            Product("blue", InternalProductType.NonConsumable, null, 1, 30),
            Product("bombs", InternalProductType.Consumable, "Bombs", 5, 20),
            Product("armour1", InternalProductType.Upgradable, "Armour", 1, 10),
            Product("armour2", InternalProductType.Upgradable, "Armour", 2, 10),
            Product("broken", InternalProductType.NonConsumable, null, 1, -1),
        };
        // Bombs start at 2, so one purchase of 5 gives 7.
        shop.StartingValues = new NTInternalStore.StartingValue[] { new NTInternalStore.StartingValue { InternalId = "Bombs", Amount = 2 } };
        // With nothing bought, "grey" (the first id) is current; buying "red" makes "red" current.
        shop.ActivationGroups = new ActivationGroup[] { new ActivationGroup { Key = "Paint", Ids = new string[] { "grey", "red", "blue" } } };
    }

    static void ListProducts()
    {
        // The external ids match the NTProduct entries placed in PlaceStores.
        BillingService.AddProduct("com.studio.coins", "Coins", "100 coins", "$0.99");
        BillingService.AddProduct("com.studio.full", "Full game", "Every level", "$2.99");
    }

    static NTInternalStore OpenShop(int coins)
    {
        ListProducts();
        Launches.Start(PlaceStores);
        Engine.Frame(0.02f);
        // Buys one lot per 100 requested: 100 gives one purchase, 0 gives none. Each purchase is
        // preceded by PayNextPurchase.
        for (int i = 0; i < coins; i += 100)
        {
            BillingService.PayNextPurchase();
            NTStore.Instance.Purchase("coins");
        }
        return NTInternalStore.Instance;
    }

    [Fact]
    public void InternalStoreSpendsCoinsAndKeepsWhatWasBought()
    {
        Launches.WithPrefsFile(() =>
        {
            // 100 coins pays for red (30), bombs (20) and armour1 (10), leaving 40. All four
            // values read the same after reopening with no new coins.
            NTInternalStore shop = OpenShop(100);
            Assert.Equal("grey", shop.GetCurrentIdInActivationGroup("Paint"));

            Assert.Equal(NTPurchaseState.Success, shop.Purchase("red"));
            Assert.Equal(NTPurchaseState.Success, shop.Purchase("bombs"));
            Assert.Equal(NTPurchaseState.Success, shop.Purchase("armour1"));
            shop = OpenShop(0);

            Assert.True(shop.HasProductBeenPurchased("red"));
            Assert.False(shop.IsProductAvailable("red"));
            Assert.Equal(7, shop.CurrentConsumableAmount("Bombs"));
            Assert.Equal(1, shop.CurrentUpgradeLevel("Armour"));
            Assert.Equal("red", shop.GetCurrentIdInActivationGroup("Paint"));
            Assert.Equal(40, NTStore.Instance.CurrentConsumableAmount("Coins"));
        });
    }

    [Fact]
    public void PurchaseDecidesInItsOrder()
    {
        NTInternalStore shop = OpenShop(0);
        List<string> failures = new List<string>();
        shop.OnPurchaseFailed += (productId, state) => failures.Add(productId + " " + state);

        // 0 coins: an unknown id gives NotAvailable, and red gives NotEnoughCredit. "broken" gives
        // InternalFailure even with no credit, so the bad cost is caught before credit is checked.
        shop.Purchase("gold");
        shop.Purchase("red");
        shop.Purchase("broken");
        BillingService.PayNextPurchase();
        NTStore.Instance.Purchase("coins");
        // After 100 coins, red succeeds. Buying it again gives AlreadyPurchased. Bombs succeed
        // twice: 2 + 5 + 5 = 12 bombs, and 100 - 30 - 20 - 20 = 30 coins.
        shop.Purchase("red");
        shop.SetActivePurchase("grey", "Paint");
        shop.Purchase("red");
        shop.Purchase("bombs");
        shop.Purchase("bombs");

        Assert.Equal(new string[] { "gold NotAvailable", "red NotEnoughCredit", "broken InternalFailure", "red AlreadyPurchased" }, failures);
        Assert.Equal("red", shop.GetCurrentIdInActivationGroup("Paint"));
        Assert.Equal(12, shop.CurrentConsumableAmount("Bombs"));
        Assert.Equal(30, NTStore.Instance.CurrentConsumableAmount("Coins"));
    }

    [Fact]
    public void AGiftNeedsNoCreditAndOnlyAPaidPurchaseIsReported()
    {
        // Created before OpenShop, so events from the whole launch are recorded.
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        NTInternalStore shop = OpenShop(100);
        NTStats.Instance.StartingLevel("Level3");

        // The gift costs nothing, so only red's 30 leaves 70. Only the paid purchase is reported,
        // and it carries the level set through StartingLevel.
        shop.Purchase("blue", true);
        shop.Purchase("red");

        Assert.True(shop.HasProductBeenPurchased("blue"));
        Assert.Equal(70, NTStore.Instance.CurrentConsumableAmount("Coins"));
        Assert.DoesNotContain("InternalProductPurchaseblue", analytics.Events);
        Assert.Equal("Level3", analytics.Last("InternalProductPurchasered")["LastLevelPlayed"]);
    }

    [Fact]
    public void UpgradesRiseLevelByLevelToTheirMaximum()
    {
        NTInternalStore shop = OpenShop(100);
        List<string> upgraded = new List<string>();
        shop.OnUpgradableUpdated += internalId => upgraded.Add(internalId);
        // The next upgrade is the lowest level not yet bought.
        Assert.Equal("armour1", shop.GetNextUpgrade("Armour").ProductId);

        shop.Purchase(shop.GetNextUpgrade("Armour").ProductId);
        Assert.False(shop.IsProductAvailable("armour1"));
        Assert.True(shop.IsProductAvailable("armour2"));
        // After armour2, the upgrade is at level 2 and at its maximum, with nothing left to buy.
        // The update event fired once per level.
        shop.Purchase(shop.GetNextUpgrade("Armour").ProductId);

        Assert.Equal(2, shop.CurrentUpgradeLevel("Armour"));
        Assert.True(shop.IsUpgradeAtMax("Armour"));
        Assert.Null(shop.GetNextUpgrade("Armour"));
        Assert.Equal(new string[] { "Armour", "Armour" }, upgraded);
    }

    [Fact]
    public void StartingValuesComeOnlyWithTheFirstUseAndResetPurchasesReArmsThem()
    {
        Launches.WithPrefsFile(() =>
        {
            NTInternalStore shop = OpenShop(100);
            // Using a bomb leaves 1, and reopening does not add the starting 2 again.
            shop.UseConsumable("Bombs");
            shop.Purchase("red");
            shop = OpenShop(0);
            Assert.Equal(1, shop.CurrentConsumableAmount("Bombs"));

            // ResetPurchases clears red and bombs, and the next launch grants the starting 2 once
            // more.
            shop.ResetPurchases();
            Assert.False(shop.HasProductBeenPurchased("red"));
            Assert.Equal(0, shop.CurrentConsumableAmount("Bombs"));
            shop = OpenShop(0);

            Assert.Equal(2, shop.CurrentConsumableAmount("Bombs"));
        });
    }

    // ------------------------------------------------------------------ interstitials
    static NTInterstitial Interstitial(NTInterstitialType type, string url, string uniqueId, RuntimePlatform? platform = null)
    {
        // The art resource path is "Promo/" plus the unique id, the same path AddArt registers.
        NTInterstitial interstitial = new NTInterstitial(type, url, "Promo/" + uniqueId, platform, false);
        interstitial.UniqueID = uniqueId;
        return interstitial;
    }

    /// The panel prefab: a UITexture, collider and UIButton (required), with its exit button as a child.
    static NTInterstitialPanel PlacePanel(bool preselect, params NTInterstitial[] interstitials)
    {
        NTInterstitialPanel panel = new GameObject("Interstitial").AddComponent<NTInterstitialPanel>();
        GameObject exit = new GameObject("Exit");
        exit.transform.parent = panel.transform;
        exit.AddComponent<BoxCollider>();
        panel.ExitButton = exit.AddComponent<UIButton>();
        panel.Preselect = preselect;
        panel.Interstitials = interstitials;
        return panel;
    }

    static Texture AddArt(string uniqueId)
    {
        Texture art = new Texture();
        // Registered under the path Interstitial gives, so a panel that shows that entry finds
        // this texture.
        Engine.AddResource("Promo/" + uniqueId, art);
        return art;
    }

    [Fact]
    public void InterstitialShowsItsArtAndAClickOpensTheSiteOnce()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        NTInterstitialPanel panel = null;
        Texture art = null;
        Launches.Start(() =>
        {
            art = AddArt("MenuSequel");
            AnalyticsRecorder.Place();
            NTInterstitial sequel = Interstitial(NTInterstitialType.Site, "http://studio.example/sequel", "MenuSequel");
            sequel.ReusableAfterClick = false;
            panel = PlacePanel(true, sequel);
        });
        List<string> pressed = new List<string>();
        panel.OnPressed += (shown, type, url) => pressed.Add(type + " " + url);
        List<string> logs = new List<string>();
        Application.RegisterLogCallback((message, stackTrace, type) => logs.Add(message));

        // Show succeeds, displays the added art and reveals the exit button. Pressing the button
        // sets its color tween toward the pressed color.
        Assert.True(panel.Show());
        Assert.Same(art, panel.GetComponent<UITexture>().mainTexture);
        Assert.True(panel.ExitButton.gameObject.activeSelf);
        panel.ExitButton.OnPress(true);
        Assert.Equal(panel.ExitButton.pressed, panel.ExitButton.GetComponent<TweenColor>().to);
        Launches.Click(panel);

        // A click hides the panel and exit button, raises OnPressed once, logs the URL opening and
        // records both events with the unique id as Location. With ReusableAfterClick off, the
        // entry cannot be selected again.
        Assert.False(panel.IsShowing);
        Assert.False(panel.ExitButton.gameObject.activeSelf);
        Assert.Equal(new string[] { "Site http://studio.example/sequel" }, pressed);
        Assert.Contains("OpenURL: http://studio.example/sequel", logs);
        Assert.Equal(new string[] { "InterstitialShown", "InterstitialButtonPressed" }, analytics.Events);
        Assert.Equal("MenuSequel", analytics.Last("InterstitialButtonPressed")["Location"]);
        Assert.False(panel.SelectInterstitial("MenuSequel"));
    }

    [Fact]
    public void InterstitialAvailabilityFollowsPlatformStoreAndUpgrades()
    {
        NTInterstitialPanel panel = null;
        ListProducts();
        Engine.Reset();
        Engine.RegisterScene("Menu", () =>
        {
            PlaceStores();
            panel = PlacePanel(false,
                Interstitial(NTInterstitialType.Site, "http://play.example/game", "Android", RuntimePlatform.Android),
                Interstitial(NTInterstitialType.Product, "full", "Full"),
                Interstitial(NTInterstitialType.InternalProduct, "red", "Red"),
                Interstitial(NTInterstitialType.InternalUpgrade, "Armour", "Armour"),
                Interstitial(NTInterstitialType.Trial, "", "Trial"));
        });
        Engine.LoadScene("Menu");
        // Checked right after LoadScene, before any frame runs.
        Assert.False(panel.Interstitials[1].IsAvailable);
        Engine.Frame(0.02f);
        Engine.Frame(0.02f);
        NTInternalStore.Instance.Purchase("red", true);
        NTInternalStore.Instance.Purchase("armour2", true);

        bool[] available = Array.ConvertAll(panel.Interstitials, interstitial => interstitial.IsAvailable);

        // Per entry: the Android-only site and red (now owned) are unavailable. Armour is
        // unavailable because the armour2 gift puts it at its maximum. The unowned full game and
        // the trial are available.
        Assert.Equal(new bool[] { false, true, false, false, true }, available);
        // The trial can be selected, but no art was added in this test, and the panel is neither
        // ready nor shown.
        Assert.True(panel.SelectInterstitial("Trial"));
        Assert.False(panel.Ready);
        Assert.False(panel.Show());
    }

    [Fact]
    public void InterstitialClickActsByItsType()
    {
        NTInterstitialPanel panel = null;
        ListProducts();
        Launches.Start(() =>
        {
            AddArt("Full");
            AddArt("Red");
            AddArt("Armour");
            AddArt("Trial");
            PlaceStores();
            panel = PlacePanel(false,
                Interstitial(NTInterstitialType.Product, "full", "Full"),
                Interstitial(NTInterstitialType.InternalProduct, "red", "Red"),
                Interstitial(NTInterstitialType.InternalUpgrade, "Armour", "Armour"),
                Interstitial(NTInterstitialType.Trial, "", "Trial"));
        });
        Engine.Frame(0.02f);
        // One lot gives 100 coins for the clicks below.
        BillingService.PayNextPurchase();
        NTStore.Instance.Purchase("coins");
        int fullGamePurchases = 0;
        Action purchaseFullGame = () => fullGamePurchases++;
        NTTrial.Instance.OnPurchaseFullGame += purchaseFullGame;
        // The finally block removes the counter handler even if an assertion inside the loop
        // throws.
        try
        {
            foreach (string uniqueId in new string[] { "Full", "Red", "Armour", "Trial" })
            {
                Assert.True(panel.SelectInterstitial(uniqueId));
                Assert.True(panel.Show());
                Launches.Click(panel);
            }
        }
        finally
        {
            NTTrial.Instance.OnPurchaseFullGame -= purchaseFullGame;
        }

        // The full-game product stays unbought. Red costs 30 and the Armour click buys its next
        // level, armour1, for 10, so 100 - 30 - 10 = 60. The trial click raises OnPurchaseFullGame
        // once.
        Assert.False(NTStore.Instance.HasProductBeenPurchased("full"));
        Assert.True(NTInternalStore.Instance.HasProductBeenPurchased("red"));
        Assert.Equal(1, NTInternalStore.Instance.CurrentUpgradeLevel("Armour"));
        Assert.Equal(1, fullGamePurchases);
        Assert.Equal(60, NTStore.Instance.CurrentConsumableAmount("Coins"));
    }
}
