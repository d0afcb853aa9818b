// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing (starts the store with a listener and a configuration).
using System;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Starts the stand-in store. It knows every product of the configuration and answers at once
        /// through listener.OnInitialized, or OnInitializeFailed when the configuration has no product.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
                throw new ArgumentNullException("listener");
            if (builder == null)
                throw new ArgumentNullException("builder");
            StandInStore store = new StandInStore(listener, builder.definitions);
            if (store.products.all.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStore.current = store;
            listener.OnInitialized(store, store);
        }
    }
}
