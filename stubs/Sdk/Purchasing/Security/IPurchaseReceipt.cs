// Stand-in for Unity IAP's receipt types (IPurchaseReceipt, GooglePlayReceipt, AppleInAppPurchaseReceipt).
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Unity IAP's interface also has productID and purchaseDate; here only transactionID is on it,
    /// so reading those needs a cast to GooglePlayReceipt.
    /// </summary>
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
    }

    public enum GooglePurchaseState
    {
        Purchased = 0,
        Cancelled = 1,
        Refunded = 2
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            this.purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string transactionID { get; internal set; }
    }
}
