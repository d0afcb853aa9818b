using System;
using System.Collections.Generic;
using System.Text;
using LanteTra;
using LanteTra.Common;
using DB.Progress;

namespace DB.PremiumShop.Resource {
    /// <summary>
    /// Runs the premium-shop resource market: each of eight resources has a base price that rises
    /// by a fixed step per purchase. The first purchase starts a one-day cooldown and raises
    /// onCooldownStateChanged with true. When the cooldown runs out, Update clears all counts and
    /// raises the event with false. Load must run before any other member, since it allocates the
    /// tables. Save writes a small JSON object of the shape Load reads.
    /// </summary>
    public static class ResourceMarket {
        /// <summary>
        /// Absolute local time at which counts reset, or 0 while no cooldown runs.
        /// </summary>
        static int _priceResetTimer;
        public static int priceCooldownTime {
            get { return _priceResetTimer; }
        }
        public static event Action<bool> onCooldownStateChanged;

        static int[] basePrice;
        static int[] stepPrice;
        static int[] resourceBought;
        static ResourceID[] resources;

        public static int GetPrice (int offset) {
            int a = basePrice[offset];
            int s = resourceBought[offset];
            int p = stepPrice[offset];
            // Example: index 3 has base 70 and step 15, so after two purchases the price is 70 +
            // 15 * 2 = 100.
            return a + p * s;
        }

        public static int GetPriceTier (int offset) {
            int s = resourceBought[offset];
            return s;
        }

        public static void Buy (int offset, int count) {
            DB.Resource.GetResource(resources[offset]).AddCount(count, ResourceSource.premShop);
            resourceBought[offset]++;
            // Only the first purchase in a window sets the deadline; later purchases keep it.
            if (_priceResetTimer == 0) {
                _priceResetTimer = Application.localTime + Services.timer._1day; 
                if (onCooldownStateChanged != null) onCooldownStateChanged(true);
            }
        }

        public static void Load (Dictionary<string, object> data) {
            resources = new ResourceID[] {
                ResourceID.metall, ResourceID.aluminium, ResourceID.plastic, ResourceID.lubricate, ResourceID.chip,
                ResourceID.rubber, ResourceID.carbone, ResourceID.titanium
            };
                
            // Parallel to resources by index: metall and aluminium start at 25 and rise by 5 per
            // purchase.
            basePrice = new int[] { 25, 25, 40, 70, 60, 80, 70, 75 };
            stepPrice = new int[] {  5,  5,  5, 15, 10, 20, 15, 15 };
            resourceBought = new int [resources.Length];
            
            _priceResetTimer = data.GetInt("cooldown", 0);
            // An already expired saved deadline counts as no cooldown.
            if (_priceResetTimer <= Application.localTime) _priceResetTimer = 0;
            // Counts are restored only while a cooldown is active; otherwise they stay zero, just
            // as Update would have reset them.
            if (_priceResetTimer > 0) {
                var ar = data.GetArray("count", resources.Length);
                for (int a = 0; a < resourceBought.Length; a++) {
                    resourceBought[a] = ar.GetInt(a, 0);
                }
            }
        } 

        public static void Save (StringBuilder stream) {
            stream.Append('{');
            stream.Append("\"cooldown\":").Append(_priceResetTimer);
            stream.Append(",\"count\":[");
            for (int a = 0; a < resourceBought.Length; a++) {
                if (a != 0) stream.Append(',');
                stream.Append(resourceBought[a]);
            }
            stream.Append(']');
            stream.Append('}');
        }

        public static void Update () {
            if (_priceResetTimer != 0) {
                if (_priceResetTimer <= Application.localTime) {
                    _priceResetTimer = 0;
                    for (int a = 0; a < resourceBought.Length; a++) {
                        resourceBought[a] = 0;
                    }
                    if (onCooldownStateChanged != null) onCooldownStateChanged(false);
                }
            }
        }
    }

}
