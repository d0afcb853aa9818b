/*
 * Represents a car's price in exactly one currency, chosen by the price type, and is built only
 * through the three static factories because the constructor is private. The currency not in use
 * is filled with 99999999. priceValue applies the current sale discount to the gold or silver
 * amount.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;

namespace DB.Environments {
    public class CarPrice {
        public readonly int silverPrice;
        public readonly int goldPrice;
        public readonly string storeProduct;
        public readonly PriceType type;
        /// <summary>
        /// Starts as fullPrice in the constructor and is read by priceValue on every access.
        /// </summary>
        public PremiumShop.Actions.Sale currentSale;
        public PremiumShop.Actions.ShopAction currentAction;

        public string storeProductSale;
        
        CarPrice(int silverPrice, int goldPrice, string storeProduct, PriceType type) {
            this.silverPrice = silverPrice;
            this.goldPrice = goldPrice;
            this.storeProduct = storeProduct;
            this.type = type;
            this.currentSale = PremiumShop.Actions.Sale.fullPrice;
            this.currentAction = null;
        }

        public int priceValue {
            get {
                // Store prices carry no gold or silver amount to discount, so they fall to the
                // default branch and throw.
                switch (type) {
                    case PriceType.gold:
                        return GetPriceWothSale(goldPrice, currentSale);
                    case PriceType.silver:
                        return GetPriceWothSale(silverPrice, currentSale);
                    default:
                        throw new Exception("Cant calculate price");
                }
            }
        }

        public static CarPrice Store(string product) {
            return new CarPrice(99999999, 99999999, product, PriceType.store);
        }

        public static CarPrice Gold(int goldPrice) {
            return new CarPrice(99999999, goldPrice, null, PriceType.gold);
        }

        public static CarPrice Silver(int silverPrice) {
            return new CarPrice(silverPrice, 99999999, null, PriceType.silver);
        }

        /// <summary>
        /// Keeps the stated fraction of the price and rounds to nearest by adding 0.5 before
        /// truncating. For example, 999 at sale_70 gives 999 * 0.3 = 299.7, plus 0.5 is 300.2,
        /// which becomes 300. Any other sale value returns the price unchanged.
        /// </summary>
        public static int GetPriceWothSale(int originPrice, PremiumShop.Actions.Sale sale) {
            switch (sale) {
                case PremiumShop.Actions.Sale.sale_70:
                    return (int) (originPrice * 0.3f + 0.5f);
                case PremiumShop.Actions.Sale.sale_65:
                    return (int) (originPrice * 0.35f + 0.5f);
                case PremiumShop.Actions.Sale.sale_55:
                    return (int) (originPrice * 0.45f + 0.5f);
                case PremiumShop.Actions.Sale.sale_50:
                    return (int) (originPrice * 0.5f + 0.5f);
                case PremiumShop.Actions.Sale.sale_25:
                    return (int) (originPrice * 0.75f + 0.5f);
                default:
                    return originPrice;
            }
        }
    }
}
