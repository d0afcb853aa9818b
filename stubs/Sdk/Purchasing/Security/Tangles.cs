// Stand-in for Unity IAP's generated tangles (GooglePlayTangle, AppleTangle): the keys receipts are checked with.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        /// <summary>Public key of the stand-in store's receipt signatures.</summary>
        public static byte[] Data()
        {
            return StandInStore.PublicKey();
        }
    }

    public class AppleTangle
    {
        /// <summary>The stand-in store signs for every platform with one key.</summary>
        public static byte[] Data()
        {
            return StandInStore.PublicKey();
        }
    }
}
