// App-store billing stand-in behind NTStore: lists the products added to it and answers every purchase unpaid; only a test's own PayNextPurchase makes one pay.
using System.Collections.Generic;

namespace Billing
{
    public static class BillingService
    {
        private class Listing
        {
            public string Title;
            public string Description;
            public string Price;
        }

        private static Dictionary<string, Listing> s_catalog = new Dictionary<string, Listing>();
        private static bool s_payNext;

        /// The store's listing of a product, as its console would hold it.
        public static void AddProduct(string productId, string title, string description, string price)
        {
            Listing listing = new Listing();
            listing.Title = title;
            listing.Description = description;
            listing.Price = price;
            s_catalog[productId] = listing;
        }

        /// False when the store does not list the product.
        public static bool RequestProduct(string productId, out string title, out string description, out string price)
        {
            Listing listing;
            if (productId == null || !s_catalog.TryGetValue(productId, out listing))
            {
                title = description = price = null;
                return false;
            }
            title = listing.Title;
            description = listing.Description;
            price = listing.Price;
            return true;
        }

        /// True when the purchase was paid: never, unless a test called PayNextPurchase just before.
        public static bool Purchase(string productId)
        {
            bool paid = s_payNext && productId != null && s_catalog.ContainsKey(productId);
            s_payNext = false;
            return paid;
        }

        /// Test only: the next purchase of a listed product is paid.
        public static void PayNextPurchase()
        {
            s_payNext = true;
        }
    }
}
