// Stand-in for Unity IAP (UnityEngine.Purchasing): module, configuration builder, products and the store
// controller that SamsungMgr uses. Initialize hands the listener a controller holding the builder's
// products. A purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a test's own call to
// Platform.FakeBilling.SetPaidForTest(true) set it paid; then the product gets a receipt (Store,
// TransactionID, Payload = {json, signature}) and ProcessPurchase runs. Printed "[Billing] ...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Platform;

namespace UnityEngine.Purchasing
{
    public enum FakeStoreUIMode { StandardUser }

    public enum AndroidStore { GooglePlay, SamsungApps }

    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { AppNotKnown, PurchasingUnavailable, NoProductsAvailable }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class StandardPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        /// <summary>
        /// Always GooglePlay in this stub, whatever Android store the build targets, so code that
        /// checks for SamsungApps never sees it; in Unity this reflects the store chosen for the
        /// build.
        /// </summary>
        public AndroidStore androidStore { get; } = AndroidStore.GooglePlay;

        public static StandardPurchasingModule Instance()
        {
            // Each call builds a new module here, while Unity hands back one shared instance, so a
            // setting made on one call's module is not seen by the next.
            return new StandardPurchasingModule();
        }

        // The store the products are bought from on this platform.
        internal static string StoreName
        {
            get { return Application.platform == RuntimePlatform.Android ? GooglePlay.Name : AppleAppStore.Name; }
        }
    }

    public interface IStoreConfiguration { }

    public interface IMicrosoftConfiguration : IStoreConfiguration { bool useMockBillingSystem { get; set; } }

    public interface IAmazonConfiguration : IStoreConfiguration { void WriteSandboxJSON(HashSet<ProductDefinition> products); }

    internal class StoreConfiguration : IMicrosoftConfiguration, IAmazonConfiguration
    {
        public bool useMockBillingSystem { get; set; }

        // Amazon's sandbox file is for its tester app, which does not exist here.
        public void WriteSandboxJSON(HashSet<ProductDefinition> products) { }
    }

    // Store name -> the product's id in that store, filled by a {id, store} collection initializer.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_ids[store] = id;
        }

        internal string For(string store, string fallback)
        {
            return m_ids.TryGetValue(store, out string id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        private readonly StoreConfiguration m_config = new StoreConfiguration();

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)m_config;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, storeIDs.For(StandardPurchasingModule.StoreName, id), type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    // The store lists no titles or prices here: the title is the product id, the rest empty.
    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; } = string.Empty;
        public string isoCurrencyCode { get; } = string.Empty;
        /// <summary>
        /// Always zero here, while Unity takes the price from the store's product list.
        /// </summary>
        public decimal localizedPrice { get; }
        public string localizedPriceString { get; } = string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub, while Unity reports false for products the store did not
        /// return.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return receipt != null; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata { localizedTitle = definition.id };
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            all = definitions.Select(d => new Product(d)).ToArray();
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface ISamsungAppsExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    // Nothing is ever bought here for good (every product is consumable), so a restore finds nothing,
    // and no purchase is ever deferred.
    internal class StoreExtensions : IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[Billing] restore: nothing to restore");
            callback(true);
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }

    internal class StoreController : IStoreController
    {
        private readonly IStoreListener m_listener;

        public ProductCollection products { get; }

        internal StoreController(IStoreListener listener, ConfigurationBuilder builder)
        {
            m_listener = listener;
            products = new ProductCollection(builder.products);
        }

        /// <summary>
        /// The listener hears the outcome before InitiatePurchase returns, while a real store
        /// answers later, after its own purchase flow.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            string id = product.definition.storeSpecificId;
            if (!FakeBilling.Paid)
            {
                Console.WriteLine("[Billing] " + id + ": unpaid");
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            string transaction = FakeBilling.NextTransactionId();
            string json = JsonConvert.SerializeObject(new
            {
                orderId = transaction,
                packageName = Application.bundleIdentifier,
                productId = id,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = transaction,
            });
            // Not a store's signature: a digest of the purchase data stands in for it.
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            string payload = JsonConvert.SerializeObject(new { json, signature });
            product.transactionID = transaction;
            product.receipt = JsonConvert.SerializeObject(new
            {
                Store = StandardPurchasingModule.StoreName,
                TransactionID = transaction,
                Payload = payload,
            });
            Console.WriteLine("[Billing] " + id + ": paid (" + transaction + ")");
            // The result ProcessPurchase returns is not read, so a purchase is never held pending
            // and handed over again as Unity does for a pending result.
            m_listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Both callbacks come before Initialize returns, while Unity calls back later; the
            // only failure this stub reports is an empty product list.
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Console.WriteLine("[Billing] initialized with " + builder.products.Count + " products");
            listener.OnInitialized(new StoreController(listener, builder), new StoreExtensions());
        }
    }
}
