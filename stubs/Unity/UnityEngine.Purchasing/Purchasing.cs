// Stand-in for Unity IAP (UnityEngine.Purchasing, .Security, .Extension): a store that answers
// unpaid. Products carry prices; a purchase fails (cancelled by the user) and restore finds
// nothing; the validator refuses every receipt. Only a test's own call,
// UnityStub.Store.CompleteNextPurchase, makes a purchase complete with a receipt it accepts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;
using UnityStub;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    /// <summary>Store-specific ids of a product: { id, store names }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition d, ProductMetadata m) { definition = d; metadata = m; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub, whatever the store would say about the product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreExtension { }
    public interface IGooglePlayStoreExtensions : IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored, so every store behaves the same way here.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
        /// <summary>
        /// The store-specific ids are dropped here, so products are known only by their plain id,
        /// while Unity maps them to each store's own ids.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) => AddProduct(id, type);
    }

    public static class UnityPurchasing
    {
        /// <summary>In a later frame: OnInitialized with the products and their prices, or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(Store.MakeProduct).ToArray();
            Host.Post(() =>
            {
                if (!Store.Available) listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                else if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else { var c = new Store.Controller(listener, products); listener.OnInitialized(c, c); }
            });
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime)
        {
            this.productID = productID; this.transactionID = transactionID; this.packageName = packageName; this.purchaseToken = purchaseToken; purchaseDate = purchaseTime;
        }
        public string productID { get; }
        public string transactionID { get; }
        public string orderID => transactionID;
        public string packageName { get; }
        public string purchaseToken { get; }
        public DateTime purchaseDate { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public string transactionID { get; set; }
        public string originalTransactionIdentifier { get; set; }
        public DateTime purchaseDate { get; set; }
        public DateTime subscriptionExpirationDate { get; set; }
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The key and certificate are ignored here; Validate checks only whether Store issued the
        /// receipt, while Unity checks the receipt's signature.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        /// <summary>The purchases of a receipt that UnityStub.Store issued; any other receipt throws IAPSecurityException.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
            => unityIAPReceipt != null && Store.issued.TryGetValue(unityIAPReceipt, out var r) ? new[] { r } : throw new IAPSecurityException("Invalid receipt");
    }

    public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
    public static class AppleTangle { public static byte[] Data() => new byte[0]; }
}

namespace UnityStub
{
    /// <summary>Host side of the store stand-in, for tests: prices, and the one way to complete a purchase.</summary>
    public static class Store
    {
        static readonly Queue<IPurchaseReceipt> completions = new Queue<IPurchaseReceipt>();
        internal static readonly Dictionary<string, IPurchaseReceipt> issued = new Dictionary<string, IPurchaseReceipt>();
        /// <summary>Prices by product id; a product not listed costs DefaultPrice.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        public static decimal DefaultPrice = 4.99m;
        public static string Currency = "USD";
        /// <summary>Whether the store can be reached; when false Initialize fails.</summary>
        public static bool Available = true;
        /// <summary>How an uncompleted purchase fails.</summary>
        public static PurchaseFailureReason FailureReason = PurchaseFailureReason.UserCancelled;

        /// <summary>The next purchase completes with a receipt for this purchase, which the validator then accepts.</summary>
        public static void CompleteNextPurchase(IPurchaseReceipt purchase) => completions.Enqueue(purchase);
        public static void Reset() { completions.Clear(); issued.Clear(); Prices.Clear(); Available = true; FailureReason = PurchaseFailureReason.UserCancelled; }

        internal static Product MakeProduct(ProductDefinition d)
        {
            decimal price = Prices.TryGetValue(d.id, out var p) ? p : DefaultPrice;
            return new Product(d, new ProductMetadata { localizedPrice = price, isoCurrencyCode = Currency, localizedPriceString = price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + Currency, localizedTitle = d.id });
        }

        internal class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions, IAppleExtensions
        {
            readonly IStoreListener listener;
            internal Controller(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }
            public ProductCollection products { get; }
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// Reports success without calling ProcessPurchase for anything, unlike Unity, which
            /// replays each restored purchase through ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => Host.Post(() => callback?.Invoke(true));
            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
            public void InitiatePurchase(Product product)
            {
                Host.Post(() =>
                {
                    if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                    if (completions.Count == 0) { listener.OnPurchaseFailed(product, FailureReason); return; }
                    var r = completions.Dequeue();
                    product.transactionID = r.transactionID;
                    product.receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new { Store = r is AppleInAppPurchaseReceipt ? AppleAppStore.Name : GooglePlay.Name, TransactionID = r.transactionID, Payload = r.productID });
                    issued[product.receipt] = r;
                    // The result of ProcessPurchase is ignored here: a Pending answer is never
                    // delivered again, whereas Unity resends pending purchases until
                    // ConfirmPendingPurchase is called.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
            /// <summary>
            /// Empty in this stub, since pending purchases are not tracked at all.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }
        }
    }
}
