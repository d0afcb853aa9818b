/*
 * The base for store products registered with Unity IAP as non-consumable, so each is bought only
 * once.
 */
using UnityEngine.Purchasing;


namespace DB.IAP
{
	public abstract class OneBuyProduct : StoreProduct
	{
		public OneBuyProduct(string storeId,string unifyName,float value) : base(storeId, unifyName, ProductType.NonConsumable, value){
			
		}
	}
}
