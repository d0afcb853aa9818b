/*
 * Wraps Unity Purchasing as one lazily created listener. Its constructor registers every product
 * into a ConfigurationBuilder and an id lookup, then starts initialization; OnInitialized or
 * OnInitializeFailed records the outcome and replays it to handlers queued by ProcessProducts.
 * ProcessProducts is the only place the instance is created, so the static lookups and
 * RestoreProducts need it to have run first, and Buy also needs initialization to have succeeded.
 * A purchase goes from Buy to the store, then comes back through ProcessPurchase, which validates
 * the receipt, grants the product, saves and reports metrics, or through OnPurchaseFailed. Shared
 * static state allows one request in flight at a time.
 */
using System.Collections.Generic;
using System;
using LanteTra;
using LanteTra.Develop;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing;
namespace DB.IAP
{
    public class StoreManager : IStoreListener
    {
        /// <summary>
        /// Handlers waiting for initialization; they are invoked once and cleared when the store
        /// reports success or failure.
        /// </summary>
        private static event Action<StoreInitializationState> onIAPInited;
        /// <summary>
        /// Starts at the enum's default value; ProcessProducts treats anything other than success
        /// or failed as still pending.
        /// </summary>
        private static StoreInitializationState storeInitState;
        ConfigurationBuilder confugBuilder;
        /// <summary>
        /// The single instance, created by the first ProcessProducts call and null until then.
        /// </summary>
        private static StoreManager manager = null;

        /// <summary>
        /// Registration order matters: GetProduct and GetProductByName return the first match in
        /// this list.
        /// </summary>
        List<StoreProduct> products;
        /// <summary>
        /// Keyed by storeId; RegisterProduct throws on a repeated id, so each id maps to one
        /// product.
        /// </summary>
        Dictionary<string, StoreProduct> produtByID;

        /// <summary>
        /// Built from the Google Play and Apple tangle data and the application identifier;
        /// ProcessPurchase uses it to check receipts.
        /// </summary>
        CrossPlatformValidator validator;
        /// <summary>
        /// Counts Buy calls; it only tags the failure and not-found reports.
        /// </summary>
        static int requestID = 0;

        /// <summary>
        /// Callback from the current Buy, run once and cleared when the purchase completes or
        /// fails.
        /// </summary>
        static Action onTransactionComplited;
        /// <summary>
        /// Set by Buy and cleared by ProcessPurchase on the valid path or by OnPurchaseFailed;
        /// while it is set, further Buy calls are dropped.
        /// </summary>
        static bool requestBuisy;

        /// <summary>
        /// A/B test group flag: whether this player is in the group meant for the test product set.
        /// This version registers a single product set, so the flag is only kept.
        /// </summary>
        public static bool useTestProducts;

        /// <summary>
        /// Assigned in OnInitialized and null before that, so Buy and purchase confirmations need
        /// initialization first.
        /// </summary>
        static IStoreController storeController;
        static IExtensionProvider extensionsProvider;

        StoreManager()
        {
            // Products must be added to this builder before UnityPurchasing.Initialize reads it at
            // the end of the constructor.
            confugBuilder = ConfigurationBuilder.Instance(
                StandardPurchasingModule.Instance()
                );
            products = new List<StoreProduct>(30);
            produtByID = new Dictionary<string, StoreProduct>(30);
            #region Register_Products
            //Gold
            RegisterProduct(new Products.Gold_1());
            RegisterProduct(new Products.Gold_2());
            RegisterProduct(new Products.Gold_3());
            RegisterProduct(new Products.Gold_4());
            RegisterProduct(new Products.Gold_5());
            RegisterProduct(new Products.Gold_6());
            RegisterProduct(new Products.Gold_6_Sale50());
            RegisterProduct(new Products.Gold_6_Sale75());
            //Packs
            RegisterProduct(new Products.Packs.Region_2());
            RegisterProduct(new Products.Packs.Beginner());
            RegisterProduct(new Products.Packs.Driver());
            RegisterProduct(new Products.Packs.Profi());
            RegisterProduct(new Products.Packs.Chest_1_0());
            RegisterProduct(new Products.Packs.Boosters_1());
            //Resourses
            RegisterProduct(new Products.Resources.Metall_20());
            RegisterProduct(new Products.Resources.Alum_20());
            RegisterProduct(new Products.Resources.Plastic_10());
            RegisterProduct(new Products.Resources.Pack_1());
            //Stock
            RegisterProduct(new Products.Stock.Gold_2500_0());
            RegisterProduct(new Products.Stock.Gold_500_0());
            //ones
            RegisterProduct(new Products.OnBuy.Premium_Silver());
            RegisterProduct(new Products.OnBuy.Premium_Gold());
            RegisterProduct(new Products.OnBuy.Unlomited_Fuel());
            RegisterProduct(new Products.OnBuy.Employee_Lawyer());
            RegisterProduct(new Products.OnBuy.Employee_Mechanic());
            RegisterProduct(new Products.OnBuy.Employee_Manager());
            RegisterProduct(new Products.OnBuy.Employee_Refueler());
            RegisterProduct(new Products.OnBuy.Employee_Organizer());
            //cars
            RegisterProduct(new DB.IAP.Products.Cars.Honda_S2000());
            RegisterProduct(new DB.IAP.Products.Cars.Honda_S2000_Sale50());
            RegisterProduct(new DB.IAP.Products.Cars.Honda_S2000_Sale75());
            RegisterProduct(new DB.IAP.Products.Cars.Evo_9());

            RegisterProduct(new DB.IAP.Products.NewYear.PresentBags_Small());
            RegisterProduct(new DB.IAP.Products.NewYear.PresentBags_Medium());
            RegisterProduct(new DB.IAP.Products.NewYear.PresentBags_Huge());
            RegisterProduct(new DB.IAP.Products.NewYear.NewYear_ChestLegend());
            RegisterProduct(new DB.IAP.Products.NewYear.NewYear_Chest_Epic());
            RegisterProduct(new DB.IAP.Products.NewYear.NewYear_Currency_Silver());
            RegisterProduct(new DB.IAP.Products.NewYear.NewYear_Currency_Gold());
            RegisterProduct(new DB.IAP.Products.NewYear.NewYear_Artist());
            #endregion Register_Products
            // Initialization is asynchronous; the result arrives later through OnInitialized or
            // OnInitializeFailed on this instance.
            UnityPurchasing.Initialize(this, confugBuilder);
            validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityEngine.Application.identifier);
        }

        /// <summary>
        /// Получить зарегистрированный продукт по типу
        /// </summary>
        public static T GetProduct<T>() where T : StoreProduct
        {
            // Matches by runtime type, so asking for a base type returns the earliest registered
            // product that derives from it; it throws if nothing matches.
            foreach (StoreProduct product in manager.products)
            {
                if (product is T)
                    return product as T;
            }
            throw new Exception("Product unregistred " + typeof(T));
        }

        /// <summary>
        /// Passing true to Obsolete makes every call to this method a compile-time error.
        /// </summary>
        [Obsolete("Устарело. Не надо так!", true)]
        public static ConsumableProduct GetReadyConsumable(string unifyName)
        {
            ConsumableProduct consumable = null;
            foreach (StoreProduct product in manager.products)
            {
                ConsumableProduct _consumable = product as ConsumableProduct;
                if (_consumable == null)
                    continue;
                //product found
                if (product.unifyName == unifyName)
                {
                    // Keeps the latest consumable with this name and stops at the first one
                    // without a pending receipt; if every match has a receipt, the last match is
                    // returned.
                    consumable = _consumable;
                    //if product has no pending receipt? return product
                    if (consumable._definition == null || !consumable._definition.hasReceipt)
                        break;
                    //else search again
                }
            }
            if (consumable == null)
                throw new Exception("Consumable Not Found " + unifyName);
            return consumable;
        }
        public static StoreProduct GetProductByID(string storeId)
        {
            // An unknown id gives null rather than an exception; ProcessPurchase relies on this
            // for its not-found branch.
            if (manager.produtByID.ContainsKey(storeId))
                return manager.produtByID[storeId];
            return null;
        }
        public static StoreProduct GetProductByName(string unifyName)
        {
            // Linear scan in registration order; unlike GetProductByID, an unknown name throws.
            foreach (StoreProduct product in manager.products)
            {
                if (product.unifyName == unifyName)
                    return product;
            }
            throw new Exception("Product Not Found " + unifyName);
        }

        public static void Buy(StoreProduct product, Action onTransactionComplited)
        {
            // A second Buy while one is pending returns silently, and its callback is never
            // called.
            if (requestBuisy)
                return;
            // Stored statically, so only the callback of the latest accepted request is kept.
            StoreManager.onTransactionComplited = onTransactionComplited;
            requestBuisy = true;
            requestID++;
            // Needs the product's _definition, which OnInitialized sets; before initialization
            // storeController is null.
            storeController.InitiatePurchase(product._definition);
            // The metric is sent as soon as the request starts, before the store answers.
            Metrics.LogEvent("payment",
                new MetricEventParam("IAP",
                    new MetricEventParam("getInfo", product.unifyName))
                );
        }
        void RegisterProduct(StoreProduct product)
        {
            products.Add(product);
            if (produtByID.ContainsKey(product.storeId))
                throw new Exception("Product " + product.storeId + " already added in list");
            produtByID.Add(product.storeId, product);
            // Each product is declared to the store under its storeId and type, so the store
            // catalog matches this registration list.
            confugBuilder.AddProduct(product.storeId, product.type);
        }

        /// <summary>
        /// Получение продуктов исполнительным моментом времени
        /// </summary>
        /// <param name="handler">обработчик, в который прийдет состояние</param>
        /// <returns>Данные готовы, handler не будет подписываться собитям и не вызовется в дальнейшем</returns>
        public static bool ProcessProducts(Action<StoreInitializationState> handler)
        {//Данные уже проинициализированны
            // Example: a first call finds the state pending, queues the handler, creates the
            // manager and returns false; after initialization finishes, a later call runs its
            // handler at once and returns true.
            switch (storeInitState)
            {
                case StoreInitializationState.success:
                case StoreInitializationState.failed:
                    //Сразу вызов обработчика
                    handler(storeInitState);
                    return true;
                default:
                    //Иначе ожидание события
                    onIAPInited += handler;
                    // Creating the manager starts store initialization; calls made before it
                    // finishes only queue their handlers.
                    if (manager == null)
                    {
                        manager = new StoreManager();
                    }

                    return false;
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            extensionsProvider = extensions;
            ProductCollection pCol = controller.products;
            // Each registered product gets its store Product from the controller's collection by
            // storeId.
            foreach (StoreProduct product in products)
            {
                Product _unityProduct = pCol.WithID(product.storeId);
                product.definition = _unityProduct;
                // A receipt at this point means a transaction left over from an earlier session.
                if (product.definition.hasReceipt)
                {
                    switch (product.type)
                    {
                        case ProductType.Consumable:
                            // Leftover consumables are confirmed here without going through
                            // ProcessPurchase's grant path; non-consumables are only logged.
                            storeController.ConfirmPendingPurchase(product.definition);
                            break;
                        case ProductType.NonConsumable:
                            Debug.Log("Nonconsumable! " + product.storeId);
                            break;
                    }
                }
            }
            storeInitState = StoreInitializationState.success;
            // Handlers run after the current update rather than inside the store callback. They
            // are then cleared, so each runs once, and ProcessProducts serves any handler added
            // later directly.
            LanteTra.Application.ExecuteAfterUpdate(
                () =>
                {
                    if (onIAPInited != null)
                        onIAPInited(storeInitState);
                    onIAPInited = null;//Отписка от обработчиков
                });
        }

        public static void RestoreProducts(Action onFinish)
        {
            // Needs initialization, since extensionsProvider is set only in OnInitialized.
            var apple = extensionsProvider.GetExtension<IAppleExtensions>();
            if (apple != null)
            {
                // The toast appears only when the restore reports success; onFinish runs in both
                // cases.
                apple.RestoreTransactions((bool result) =>
                {
                    if (result)
                        GUI.ToastMessage.Create(Localization.GetString("mainMenu.restoreProducts.success"),
                            GUI.ToastIcon.resource);

                    if (onFinish != null)
                        onFinish();
                });
            }
            else
            {
                // Without the Apple extension nothing is restored, but onFinish still runs.
                if (onFinish != null)
                    onFinish();
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DevTools.Report("Store Manager init failed", "Reason : " + error, ReportLevel.error);
            // Failed is final for ProcessProducts: later handlers get failed at once, and no retry
            // is made here.
            storeInitState = StoreInitializationState.failed;
            LanteTra.Application.ExecuteAfterUpdate(
                () =>
                {
                    if (onIAPInited != null)
                        onIAPInited(storeInitState);
                    onIAPInited = null;//Отписка от обработчиков
                });
        }


        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Product product = args.purchasedProduct;
            // Looked up by store id; the result is null when the product is not registered, and
            // the not-found branch below handles that.
            StoreProduct storeProduct = GetProductByID(product.definition.id);

            Debug.Log("Purchase event " + ((storeProduct != null) ? storeProduct.unifyName : "not found"));
            bool validation = true;
            string transactionID = "invalid";
            // Receipts are checked only on these three platforms; on any other platform
            // transactionID stays "invalid" and the purchase goes to the rejection branch.
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer ||
                UnityEngine.Application.platform == RuntimePlatform.OSXPlayer ||
                UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    // Validate throws IAPSecurityException for receipts that fail the signature
                    // check; any exception marks the purchase invalid.
                    IPurchaseReceipt[] result = validator.Validate(product.receipt);
                    foreach (IPurchaseReceipt productReceipt in result)
                    {
                        // With several receipts, the last one's transaction ID is kept; a null ID
                        // becomes the string "null".
                        transactionID = productReceipt.transactionID ?? "null";
                        GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                        if (google != null)
                        {
                        }

                        AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                        if (apple != null)
                        {
                        }
                    }
                }
                catch (IAPSecurityException ex)
                {
                    validation = false;
                    DevTools.Report("Validation secure Exception. " + ex.ToString() + " Message:" + ex.Message, string.Empty, ReportLevel.warning);
                }
                catch (Exception ex)
                {
                    validation = false;
                    DevTools.Report("Validation Exception. " + ex.ToString() + " Message:" + ex.Message, string.Empty, ReportLevel.warning);
                }
            }
            // A purchase passes only if validation did not throw and a real transaction ID was
            // read. Example: an empty result array leaves "invalid" and fails, and a receipt with
            // a null ID gives "null" and fails.
            validation &= transactionID != "invalid" && transactionID != "null" && transactionID != null;
            if (validation)//Receipt valid
            {
                // Revenue metrics are deferred until after the current update under the name
                // "RecordPurchase", separately from the grant below.
                LanteTra.Environment.ExecuteAfterUpdate(() => { RecordPurchase(storeProduct); }, "RecordPurchase");
            }
            else//Hack!
            {
                Metrics.LogEvent("payment",
                    new MetricEventParam("IAP",
                        new MetricEventParam("invalid")));
                DevTools.Report("Signature check fail. Hack detected", string.Empty, ReportLevel.warning);
                // Rejected purchases are still returned as Complete, and nothing is granted.
                return PurchaseProcessingResult.Complete;
            }
            if (onTransactionComplited != null)
            {
                // The caller's callback runs before the product is granted.
                onTransactionComplited();
                onTransactionComplited = null;
            }
            requestBuisy = false;
            if (storeProduct != null)
            {
                // BuyAction grants the product, and progress is saved at once so the grant is
                // stored before the delayed confirmation.
                storeProduct.BuyAction();
                Progress.GameProgress.ImmediatelySave();
                // When the Timer set to 2 fires, the pending purchase is confirmed and a cloud
                // save is requested; the Timer object itself is not kept.
                Timer _t = new Timer(2, () =>
                {
                    storeController.ConfirmPendingPurchase(product);
                    Environments.OwnerGarage.current.CloudSaveRequest();
                }, "StoreManager.ProcessPurchase", false);
            }
            else
            {
                Debug.Log("Purchase complited");
                Metrics.LogEvent("payment",
                    new MetricEventParam("shop.NOT_FOUND", product.definition.storeSpecificId)
                    );
                // requestID ties this report to the count of Buy calls.
                DevTools.Report("---product not found" + requestID, string.Empty, ReportLevel.error);
            }
            // Complete is returned even for an unknown product, which tells the store the
            // transaction is finished.
            return PurchaseProcessingResult.Complete;
        }

        void RecordPurchase(StoreProduct storeProduct)
        {
            // Any exception, for example from a null storeProduct when the product was not
            // registered, is discarded; no further metric is then sent and lifetime value is not
            // updated.
            try
            {
                // The last achieved milestone is logged with the product name in both nesting
                // orders, so either can be grouped by the other.
                string milestone = Progress.MetaData.GameMetaData.milestones.lastAchived;
                Metrics.LogEvent("payment",
                    new MetricEventParam("IAP",
                        new MetricEventParam("valid_m",
                            new MetricEventParam(milestone, storeProduct.unifyName))));
                Metrics.LogEvent("payment",
                    new MetricEventParam("IAP",
                        new MetricEventParam("valid_P",
                            new MetricEventParam(storeProduct.unifyName, milestone))));
                var md = storeProduct.definition.metadata;
                // Revenue uses the localized price and ISO currency code from the store product's
                // metadata.
                Metrics.ReportRevenue(storeProduct.unifyName, (float)md.localizedPrice, md.isoCurrencyCode);
                // The product's value is added to the player's lifetime value.
                Progress.MetaData.GameMetaData.liveTimeValue.AddValue(storeProduct.value);
            }
            catch
            {
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Mirrors the success path: the caller's callback runs and the busy flag clears, so a
            // new Buy can start.
            if (onTransactionComplited != null)
            {
                onTransactionComplited();
                onTransactionComplited = null;
            }
            requestBuisy = false;
            // User cancellations skip the error report but are still counted in the metrics below.
            if (failureReason != PurchaseFailureReason.UserCancelled)
            {
                DevTools.Report("PurchaseFailed #" + requestID + " : " + product.transactionID,
                    string.Format(@"product {0} Reason: {1}", product.definition.storeSpecificId, failureReason),
                    ReportLevel.error
                );
            }
            // Logged twice: once under the store-specific id and once under "_common", so failures
            // can be totalled across products.
            Metrics.LogEvent("payment",
                new MetricEventParam("IAP",
                    new MetricEventParam("failure",
                        new MetricEventParam(product.definition.storeSpecificId,
                            failureReason.ToString()))));
            Metrics.LogEvent("payment",
                new MetricEventParam("IAP",
                    new MetricEventParam("failure",
                        new MetricEventParam("_common",
                            failureReason.ToString()))));
        }
    }
}
