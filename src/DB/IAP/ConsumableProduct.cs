/*
 * The base for store products registered with Unity IAP as consumable, so they can be bought
 * repeatedly.
 */
using UnityEngine.Purchasing;

namespace DB.IAP
{
	public abstract class ConsumableProduct : StoreProduct
	{
		public ConsumableProduct(string storeId,string unifyName,float value) : base(storeId,unifyName,ProductType.Consumable,value){
			
		}
	}
}
