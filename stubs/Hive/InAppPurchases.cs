// Stand-in for Hive's in-app purchases: prices are unknown, every purchase and restore answers unpaid (cancelled).
using System;
using System.Collections.Generic;

namespace Hive.InAppPurchases
{
    public enum InAppProductType
    {
        Consumable,
        NonConsumable
    }

    public enum InAppProductState
    {
        PriceUpdated
    }

    public enum InAppResultCodes
    {
        Success,
        Error,
        Cancelled
    }

    public class InAppProduct
    {
        public string Identifier { get; private set; }
        public InAppProductType Type { get; private set; }
        public InAppProductState State { get; internal set; }
        public string FormattedPrice { get; set; }

        public InAppProduct(string identifier, InAppProductType type)
        {
            Identifier = identifier;
            Type = type;
        }
    }

    public class InAppProductsCollection
    {
        private readonly List<InAppProduct> _items = new List<InAppProduct>();

        public int Count
        {
            get { return _items.Count; }
        }

        // One entry per identifier: registering it again replaces it.
        public void Add(InAppProduct product)
        {
            _items.RemoveAll(p => p.Identifier == product.Identifier);
            _items.Add(product);
        }

        internal InAppProduct[] FindAll(Predicate<InAppProduct> match)
        {
            return _items.FindAll(match).ToArray();
        }
    }

    public class InAppEventArgs : EventArgs
    {
        private readonly InAppResultCodes _code;

        public InAppEventArgs(InAppResultCodes code)
        {
            _code = code;
        }

        public bool Succeeded
        {
            get { return _code == InAppResultCodes.Success; }
        }

        public InAppProduct[] Products { get; set; }

        public InAppProduct FindProduct(string identifier)
        {
            return Products == null ? null : Array.Find(Products, p => p.Identifier == identifier);
        }
    }

    public class InAppPurchaseIntention
    {
        public InAppProduct Product { get; private set; }
    }

    public static class InAppPurchases
    {
        // The store's price text is unknown here.
        private const string UnknownPrice = "--";

        private static readonly InAppProductsCollection _products = new InAppProductsCollection();

        // What the billing stand-in answers to purchases and restores; only a test's own code may change it.
        public static InAppResultCodes TestAnswer { get; set; } = InAppResultCodes.Cancelled;

        public static InAppProductsCollection Products
        {
            get { return _products; }
        }

        public static void Start()
        {
        }

        /// <summary>
        /// Always empty, so no purchase started outside the app is ever handed over, as a real
        /// store may do.
        /// </summary>
        public static InAppPurchaseIntention[] GetPurchaseIntentions()
        {
            return new InAppPurchaseIntention[0];
        }

        /// <summary>
        /// Succeeds for any list and sets "--" as every price, where a real store fetches each
        /// product's localized price.
        /// </summary>
        public static void RequestProductsData(InAppProduct[] products, EventHandler<InAppEventArgs> handler)
        {
            foreach (InAppProduct product in products)
            {
                product.FormattedPrice = UnknownPrice;
                product.State = InAppProductState.PriceUpdated;
            }
            Answer(handler, InAppResultCodes.Success, products);
        }

        public static void PurchaseProduct(InAppProduct product, EventHandler<InAppEventArgs> handler)
        {
            Answer(handler, TestAnswer, new[] { product });
        }

        public static void ProcessPurchaseIntention(InAppPurchaseIntention intention, EventHandler<InAppEventArgs> handler)
        {
            Answer(handler, TestAnswer, new[] { intention.Product });
        }

        public static void RestorePurchases(EventHandler<InAppEventArgs> handler)
        {
            // Restores nothing by default: TestAnswer starts as Cancelled, and Answer keeps the
            // product list only on Success.
            Answer(handler, TestAnswer, _products.FindAll(p => p.Type == InAppProductType.NonConsumable));
        }

        private static void Answer(EventHandler<InAppEventArgs> handler, InAppResultCodes code, InAppProduct[] products)
        {
            var args = new InAppEventArgs(code);
            if (args.Succeeded)
                args.Products = products;
            HiveDispatcher.Post(() => handler(null, args));
        }
    }
}
