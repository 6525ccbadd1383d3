// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: it initializes with the configured
// products on the next frame, and every purchase answers unpaid (OnPurchaseFailed). Prices come from
// UnityPurchasing.Prices (a setting of the host's). Only a test may make a purchase paid, by setting
// UnityPurchasing.PurchaseAnswer from code among the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
        internal string For(string store) { return ids.TryGetValue(store, out var v) ? v : null; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }
    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = "JPY";
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; internal set; } = "";
    }
    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; } = true;
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }
    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return list.FirstOrDefault(p => p.definition.storeSpecificId == id); }
        public Product[] all { get { return list.ToArray(); } }
    }
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private class GoogleConfig : IGooglePlayConfiguration { public void SetPublicKey(string key) { } }
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)new GoogleConfig(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs?.For(GooglePlay.Name) ?? storeIDs?.For(AppleAppStore.Name) ?? id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Price of each product id in the store (the host's setting); a product not listed costs 0.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        /// <summary>The store's answer to a purchase: the receipt of a paid purchase, or null for unpaid. Null (unpaid) unless a test sets it.</summary>
        public static Func<Product, string> PurchaseAnswer;
        /// <summary>Products whose pending purchase was confirmed.</summary>
        public static readonly List<Product> Confirmed = new List<Product>();

        private class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId), ""); }
            public void InitiatePurchase(Product product, string payload)
            {
                HostPlayer.Later(() =>
                {
                    string receipt = PurchaseAnswer?.Invoke(product);
                    if (receipt == null) { listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled); return; }
                    product.receipt = receipt;
                    product.transactionID = Guid.NewGuid().ToString("N");
                    if (listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Complete) Confirmed.Add(product);
                });
            }
            public void ConfirmPendingPurchase(Product product) { Confirmed.Add(product); product.receipt = null; }
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            foreach (ProductDefinition d in builder.products)
            {
                Prices.TryGetValue(d.id, out decimal price);
                store.products.list.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPrice = price, localizedPriceString = "¥" + price.ToString("N0") } });
            }
            HostPlayer.Later(() =>
            {
                if (store.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }
}
