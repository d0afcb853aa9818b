// Stand-in for the platform store behind Unity IAP: lists the configured products, answers every purchase unpaid unless a test approves it, and signs the receipts it issues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store this machine has. There is no payment here: a purchase ends in
    /// IStoreListener.OnPurchaseFailed with PaymentDeclined, except those a test approved through
    /// <see cref="ApproveNextPurchases"/>; those get a receipt signed with the store's key, which
    /// <see cref="Security.CrossPlatformValidator"/> checks against <see cref="Security.GooglePlayTangle"/>.
    /// </summary>
    internal class StandInStore : IStoreController, IExtensionProvider
    {
        internal const string StoreName = "StandInStore";
        /// <summary>The price every product is listed at unless a test set another.</summary>
        internal const decimal DefaultPrice = 0.99m;
        internal const string DefaultCurrency = "USD";

        internal static StandInStore current;

        private static readonly RSA signingKey = RSA.Create(2048);
        private static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
        private static int approvedPurchases;

        private readonly IStoreListener listener;
        private readonly ProductCollection collection = new ProductCollection();

        /// <summary>Every purchase asked of the store, in order, with how it ended.</summary>
        internal readonly List<string> purchaseLog = new List<string>();

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            foreach (ProductDefinition definition in definitions)
            {
                if (collection.WithID(definition.id) != null)
                    continue;
                collection.Add(new Product(definition, MakeMetadata(definition)));
            }
        }

        #region test controls
        /// <summary>Test-only: the next <paramref name="count"/> purchases succeed as if paid.</summary>
        internal static void ApproveNextPurchases(int count)
        {
            approvedPurchases = count;
        }

        /// <summary>Public key of the store's receipt signatures (what the tangles hand to the validator).</summary>
        internal static byte[] PublicKey()
        {
            return signingKey.ExportSubjectPublicKeyInfo();
        }
        #endregion

        private static ProductMetadata MakeMetadata(ProductDefinition definition)
        {
            decimal price;
            if (!prices.TryGetValue(definition.id, out price))
                price = DefaultPrice;
            string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            return new ProductMetadata(priceString, definition.id, definition.id, DefaultCurrency, price);
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || collection.WithID(product.definition.id) != product)
            {
                string id = product == null ? "null" : product.definition.id;
                purchaseLog.Add(id + ": unavailable");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (product.hasReceipt)
            {
                // A consumable not yet confirmed, or a non-consumable already owned.
                PurchaseFailureReason reason = product.definition.type == ProductType.Consumable
                    ? PurchaseFailureReason.ExistingPurchasePending
                    : PurchaseFailureReason.DuplicateTransaction;
                purchaseLog.Add(product.definition.id + ": " + reason);
                listener.OnPurchaseFailed(product, reason);
                return;
            }
            if (approvedPurchases <= 0)
            {
                purchaseLog.Add(product.definition.id + ": " + PurchaseFailureReason.PaymentDeclined);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            approvedPurchases--;
            string transactionId = "SIS." + Guid.NewGuid().ToString("N");
            product.transactionID = transactionId;
            product.receipt = MakeReceipt(product, transactionId);
            purchaseLog.Add(product.definition.id + ": purchased " + transactionId);
            PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Complete)
                ConfirmPendingPurchase(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Confirming consumes a consumable; a non-consumable stays owned with its receipt.
            if (product != null && product.definition.type == ProductType.Consumable)
                product.receipt = null;
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // This store is no App Store: it has no Apple extensions.
            return default(T);
        }

        private static string MakeReceipt(Product product, string transactionId)
        {
            var payload = new Dictionary<string, object>
            {
                { "productId", product.definition.storeSpecificId },
                { "transactionId", transactionId },
                { "packageName", UnityEngine.Application.identifier ?? string.Empty },
                { "purchaseToken", Guid.NewGuid().ToString("N") },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 }
            };
            string payloadJson = JsonSerializer.Serialize(payload);
            byte[] signature = signingKey.SignData(Encoding.UTF8.GetBytes(payloadJson), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var receipt = new Dictionary<string, object>
            {
                { "Store", StoreName },
                { "TransactionID", transactionId },
                { "Payload", payloadJson },
                { "Signature", Convert.ToBase64String(signature) }
            };
            return JsonSerializer.Serialize(receipt);
        }
    }
}
