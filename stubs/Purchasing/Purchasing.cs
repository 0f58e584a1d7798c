// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public class ProductDefinition
    {
        public string id;
        /// <summary>
        /// The type argument is dropped.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition;
        public string receipt;
        public Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
    public interface IStoreController { void InitiatePurchase(string productId); }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Calls the listener back before returning, where Unity IAP initializes
            // asynchronously.
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStore.Controller = new StandInStore(listener, builder.products);
            listener.OnInitialized(StandInStore.Controller, StandInStore.Controller);
        }
    }

    // The store of the last Initialize. Nothing is ever paid; only a test's own call completes a purchase.
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static StandInStore Controller;
        IStoreListener listener;
        Dictionary<string, Product> products = new Dictionary<string, Product>();

        internal StandInStore(IStoreListener listener, List<ProductDefinition> defs)
        {
            this.listener = listener;
            foreach (var d in defs) products[d.id] = new Product(d);
        }

        public void InitiatePurchase(string productId)
        {
            Product p;
            // A listed id fails with PaymentDeclined and any other id with ProductUnavailable;
            // ProcessPurchase is never reached from here.
            if (products.TryGetValue(productId, out p)) listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
            else listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
        }

        public PurchaseProcessingResult CompletePurchaseForTest(string productId, string receipt)
        {
            Product p = products[productId];
            p.receipt = receipt;
            return listener.ProcessPurchase(new PurchaseEventArgs(p));
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
        /// <summary>
        /// Always reports false, as if the restore failed, and never replays earlier purchases to
        /// ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback(false); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    // No store keys exist here, so no receipt ever validates.
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public IPurchaseReceipt[] Validate(string receipt) { throw new IAPSecurityException("no store keys: receipt not validated"); }
    }

    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
