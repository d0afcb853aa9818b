/*
 * The base of every store product: it holds the store id, unified name, Unity IAP product type and
 * price value, plus the store's Product once assigned. BuyRequest stores the completion callback
 * and hands the product to StoreManager.Buy. Subclasses override BuyAction to grant goods, then
 * call the base to fire that callback.
 */
using System;
using UnityEngine.Purchasing;

namespace DB.IAP
{
	public abstract class StoreProduct
	{
		public readonly string storeId;
		public readonly string unifyName;

		public readonly ProductType type;
		public readonly float value;

		public Product _definition;

		private Action onTransactionComplited;

		public StoreProduct(string storeId,string unifyName,ProductType type,float value)
		{
			this.storeId = storeId;
			this.unifyName = unifyName;

			this.type = type;
			this.value = value;
		}



		public Product definition
		{
			set
			{
				// The definition can be set only once; a second assignment throws an exception
				// naming the store id.
				if (_definition != null)
					throw new Exception("Product already initialized " + storeId);

				_definition = value;
			}

			get{
				return _definition;
			}
		}

		public void BuyRequest(Action onTransactionComplited)
		{
			// A later BuyRequest overwrites this callback, so only the latest caller is notified.
			this.onTransactionComplited = onTransactionComplited;
			StoreManager.Buy(this, null);
		}

		public virtual void BuyAction(){
			if(onTransactionComplited != null)onTransactionComplited();
		}

	}
}
