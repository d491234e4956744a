// Stand-in for Unity IAP's purchasing types (UnityEngine.Purchasing) that the store code names. Nothing here
// starts billing or reports a purchase: the game buys through the phone's SDK, which answers unpaid.
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>Kinds of shop product, as TableShop.productType numbers them (0: currency, i.e. diamonds).</summary>
    public enum ProductType { Currency = 0 }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    /// <summary>
    /// Only three of Unity IAP's purchase failure reasons are here, numbered from zero in this
    /// order; in Unity IAP, UserCancelled comes after several other reasons, so the numbers differ.
    /// </summary>
    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined, Unknown }

    /// <summary>
    /// Unity IAP lists many store-specific error codes, but this stub has Unknown alone.
    /// </summary>
    public enum StoreSpecificPurchaseErrorCode { Unknown }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public decimal localizedPrice { get; private set; }
        public ProductMetadata(string priceString, string title, decimal price) { localizedPriceString = priceString; localizedTitle = title; localizedPrice = price; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>The store's receipt for this product, or null when it was not bought.</summary>
        public string receipt { get; private set; }
        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt) { this.definition = definition; this.metadata = metadata; this.receipt = receipt; }
    }

    /// <summary>
    /// Unity IAP's collection can also look up a product by id through WithID; this stub offers
    /// only the all array.
    /// </summary>
    public class ProductCollection
    {
        public Product[] all { get; private set; }
        public ProductCollection(Product[] products) { all = products ?? new Product[0]; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class PurchaseFailureDescription
    {
        public string message { get; private set; }
        public PurchaseFailureDescription(string message) { this.message = message; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface ITransactionHistoryExtensions : IStoreExtension
    {
        StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode();
        PurchaseFailureDescription GetLastPurchaseFailureDescription();
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }
}
