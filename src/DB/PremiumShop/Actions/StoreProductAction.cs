/*
 * Base for offers paid through a store product. A caller first runs PrepareProduct to resolve the
 * product by productUnifyName, then BuyRequest. Its success callback marks the action bought,
 * saves, opens an atomic progress transaction and calls ApplayPackage. Subclasses grant rewards
 * there and must call the base, which marks the action completed, ends the transaction and saves
 * again. CollectRequest repeats the grant for an action still in the bought state.
 */
using System;
using DB.IAP;
using DB.GUI.PremiumShop.Offers;
using UnityEngine;

namespace DB.PremiumShop.Actions {
    public abstract class StoreProductAction : ShopAction {
        public readonly string productUnifyName;
        public StoreProductAction(ShopActionID id, string productUnifyName, ShopActionCollection collection = ShopActionCollection.premium_shop,
            bool remporal = true, BoughtType boughtType = BoughtType.removeAfterBuy, Sale sale = Sale.fullPrice) : base (id ,collection, remporal, boughtType, sale)
        {
            this.productUnifyName = productUnifyName;
        }

        public override OfferTile CreateTile () {
            return new StoreProductOffer(tileSize, this, sale);
        }

        public StoreProduct product { get; private set; }
        
        public bool PrepareProduct (System.Action<bool> onReady) {
            // Product already resolved: reports success at once without asking the store again.
            if (product != null) {
                onReady.Invoke(true);
                return true;
            }
            // On failed initialization product stays null and onReady gets false, so a later call
            // tries again.
            return StoreManager.ProcessProducts(s => {
                    var a = s == StoreInitializationState.success;
                    if (a) {
                        product = StoreManager.GetProductByName(productUnifyName);
                    }
                    onReady.Invoke(a);
                }
            );
        }

        public void BuyRequest () {
            if (product == null) {
                throw new Exception("try buy not inited product");
            }
            // Buys are ignored unless the action is avalable, for example while waiting on a timer
            // or after purchase.
            if (_paymentState != ActionState.avalable) return;
            
            product.BuyRequest(PackageBought);
        }

        public void CollectRequest () {
            if (_paymentState == ActionState.bought) {
                Progress.GameProgress.BeginAtomicTransaction();
                ApplayPackage();
            }
        }

        private void PackageBought () {
            if (_paymentState == ActionState.expired) {
                ShopAction.RestoreAction(this);
            }
            // The bought state is saved before any reward is granted, so CollectRequest can still
            // grant a package that was saved as bought but not completed.
            _paymentState = ActionState.bought;
            Progress.GameProgress.ImmediatelySave();
            Progress.GameProgress.BeginAtomicTransaction();
            ApplayPackage();
        }

        protected virtual void ApplayPackage () {
            _paymentState = ActionState.complited;
            Progress.GameProgress.EndAtomicTransaction();
            Progress.GameProgress.ImmediatelySave();
        }

        /// <summary>
        /// Only whether an instance of T exists decides; the name argument is not read.
        /// </summary>
        protected static bool CheckCreateAllowed<T>(string productUnifyName) where T : StoreProductAction {
            var act = GetExisted<T>();
            if (act != null) return false;
            return true;
        }
    }
}
