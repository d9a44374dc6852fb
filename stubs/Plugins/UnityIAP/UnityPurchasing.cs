// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in with no store behind it.
// Initialisation succeeds with the products the game configures, each priced from one plain local
// price. Every purchase answers unpaid (OnPurchaseFailed with PaymentDeclined); only a test's own
// call to StandInStore.ApproveNextPurchase() lets the next single purchase go to ProcessPurchase.
// As a real store (which shows its own purchase dialog first), it answers on a later frame, not inside
// InitiatePurchase.
// No receipt is invented (hasReceipt false, receipt null); restoring finds nothing to restore.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also has a Subscription product type, which this stub leaves out.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    /// <summary>
    /// Unity IAP also has Pending, which keeps a transaction open until it is confirmed; this stub
    /// never reads the value ProcessPurchase returns.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; in Unity IAP they decide which store the builder works
        /// with.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped; in Unity IAP the ProductDefinition keeps it as its type.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        public ProductDefinition(string id) { this.id = id; }

        public override bool Equals(object obj) { return obj is ProductDefinition other && other.id == id; }
        public override int GetHashCode() { return id.GetHashCode(); }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get { return null; } }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Both the failure and the success answer reach the listener before Initialize
            // returns; Unity IAP calls the listener later, once the store has replied.
            if (builder.products.Count == 0)
            {
                Debug.Log("UnityIAP stand-in: no products configured");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Product[] products = builder.products.Select(d => new Product(d, new ProductMetadata
            {
                localizedPrice = StandInStore.LocalPrice,
                localizedPriceString = StandInStore.LocalPriceString,
                isoCurrencyCode = StandInStore.CurrencyCode,
            })).ToArray();
            Debug.Log("UnityIAP stand-in: initialised with " + products.Length + " product(s)");
            StandInStore.Controller controller = new StandInStore.Controller(listener, new ProductCollection(products));
            listener.OnInitialized(controller, controller);
        }
    }

    public static class StandInStore
    {
        public const decimal LocalPrice = 0.99m;
        public const string LocalPriceString = "$0.99";
        public const string CurrencyCode = "USD";

        private static bool approveNext;
        private static readonly List<Action> answers = new List<Action>();

        static StandInStore()
        {
            UnityEngine.StandIn.Engine.OnReset += () => { approveNext = false; answers.Clear(); };
            UnityEngine.StandIn.Engine.AfterUpdate += Answer;
        }

        private static void Answer()
        {
            List<Action> now = new List<Action>(answers);
            answers.Clear();
            foreach (Action answer in now)
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // For tests only: the next purchase (one) is answered as paid.
        public static void ApproveNextPurchase() { approveNext = true; }

        internal class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;
            public ProductCollection products { get; private set; }

            internal Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    Debug.Log("UnityIAP stand-in: product unavailable");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!approveNext)
                {
                    Debug.Log("UnityIAP stand-in: purchase of " + product.definition.id + " not paid");
                    answers.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                approveNext = false;
                product.transactionID = "standin-" + Guid.NewGuid().ToString("N");
                Debug.Log("UnityIAP stand-in: purchase of " + product.definition.id + " approved by the test");
                answers.Add(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("UnityIAP stand-in: nothing to restore");
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine.Purchasing.MiniJSON
{
    internal static class NamespaceMarker { }
}
