/*
 * Holds a player's A/B test group and the feature switches derived from it. SetTestGroup must be
 * called to fill them, and it logs each value as an AB_test metric.
 */
using UnityEngine;
using DB.Events;
using DB.Progress;
using DB.IAP;

namespace DB.Progress.MetaData
{
    public class AB_Testing
    {
        #region [---ABTestingVariables---]
        
        public int testGroup{ get; private set; } 

        public bool storeUseTestProducts {get; private set;}                    

        public bool enableRecieptOpening {get; private set;}                   
  
        public bool enableUpgradeBuying {get; private set;}              


        public void SetTestGroup (int testGroup)
        {
            Debug.Log("Set AB testing group "+ testGroup);           
            Metrics.LogEvent("AB_test", new MetricEventParam("group", (int)testGroup));

            this.testGroup = testGroup;  

            SetStoreProductsTestingGroup();
            PrepareRecieptTest();
        }

        private void SetStoreProductsTestingGroup()
        {
            // Groups below 5 use test store products: group 3 does and group 5 does not. The value
            // is also pushed to StoreManager.
            storeUseTestProducts = testGroup < 5;
            Metrics.LogEvent("AB_test", new MetricEventParam("store", storeUseTestProducts));

            StoreManager.useTestProducts = storeUseTestProducts;
        }

        private void PrepareRecieptTest()
        {
            enableRecieptOpening = false;            
            // Upgrade buying follows the store test group.
            enableUpgradeBuying = storeUseTestProducts;
            Metrics.LogEvent("AB_test", new MetricEventParam("receiptOpen", storeUseTestProducts));
            Metrics.LogEvent("AB_test", new MetricEventParam("upgradeBuying", enableUpgradeBuying));
        }
        #endregion
    }
}
