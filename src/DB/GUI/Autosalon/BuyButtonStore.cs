/*
 * Builds the blue button that buys a car with real money through the in-app store. SetProduct
 * waits for the store to initialise and then resolves the regular product and, if present, the
 * sale product, showing their localized prices. A tap buys the sale product when one is resolved
 * and otherwise the regular one. The products, the tap handler and the completion callback are all
 * static, so every instance shares whatever the latest constructor and SetProduct calls stored.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;
using DB.IAP;

using Helpers = DB.GUI.Helpers;

namespace DB.GUI.Autosalon
{
	public class BuyButtonStore:ButtonShared
	{
		/// <summary>
		/// Each constructor overwrites this, so purchases from any instance report to the callback
		/// given to the most recently built button.
		/// </summary>
		private static System.Action onBuyComplited;
		
		Label noSalePrice;
		
		public BuyButtonStore(System.Action onBuyComplited):base(string.Empty,BuyTapAction,TextureSprite.roundBig_Blue){
			BuyButtonStore.onBuyComplited = onBuyComplited;
			Style("height:0.095sh;width:0.3526sh;center:0px;");
			label.SetFontSize(new Unit(0.06f,SUnit.screenHeight)).SetEmbedProcess(Helpers.DescIconDrow_60).Style("top:0.009sh;height:0.1sh;");
		}
		
		protected override void CreateAdditionContent ()
		{
			base.CreateAdditionContent ();
			
			noSalePrice = new Label(new ScreenHeight(.04f), TextAlign.left, TextVAlign.top)
				.SetText(string.Empty)
				.SetAutosize(false,true)
				.SetTextAreaSize(new Vector2(1000,30))
				.Style("height:0.05sh;top:0.063sh;center:0.05sh;color:#ccc;")
				.SetName("OldPrice")
				.AppendTo(this) as Label;
			
			new TexturedRect().Style("width:100%;height:0.004sh;top:0.024sh;color:#f00a;right:0px;")
				.AppendTo(noSalePrice);
			
		}

		/// <summary>
		/// These are static because the tap handler passed to the base constructor is static. They
		/// stay null until a SetProduct call sees the store initialise successfully.
		/// </summary>
		static StoreProduct currentProduct;
		static StoreProduct currentProductSale;
		
		/// <summary>
		/// Prefers the sale product and falls back to the regular one. If neither has been resolved
		/// yet, for example when the store is still initialising or failed, the tap does nothing.
		/// </summary>
		private static void BuyTapAction(){
			if(currentProductSale!=null){
				currentProductSale.BuyRequest(onBuyComplited);
			}else{
				if(currentProduct!=null){
					currentProduct.BuyRequest(onBuyComplited);
				}
			}
			
		}
		
		/// <summary>
		/// The label text is set inside the ProcessProducts callback and only on success, but
		/// visibility and height are decided right away from currentSale. With a sale product, the
		/// struck label shows the regular product's localized price and currency code and the main
		/// label shows the sale product's.
		/// </summary>
		public BuyButtonStore SetProduct(DB.Environments.CarPrice carPrice){
			IAP.StoreManager.ProcessProducts((s)=>{
			    if (s == StoreInitializationState.success) {
			        if (carPrice.storeProductSale != null) {
			            currentProduct = IAP.StoreManager.GetProductByName(carPrice.storeProduct);
			            var metadata = currentProduct.definition.metadata;
			            noSalePrice.SetText(string.Format("{0} {1}", metadata.localizedPrice,
			                metadata.isoCurrencyCode));
			            currentProductSale = IAP.StoreManager.GetProductByName(carPrice.storeProductSale);
			            metadata = currentProductSale.definition.metadata;
			            SetLabelText(string.Format("{0} {1}", metadata.localizedPrice,
			                metadata.isoCurrencyCode));
			        } else {
			            // Clears a sale product left over from a previously shown car, so that a
			            // tap buys this car's regular product.
			            currentProductSale = null;
			            currentProduct = IAP.StoreManager.GetProductByName(carPrice.storeProduct);
			            var metadata = currentProduct.definition.metadata;
			            SetLabelText(string.Format("{0} {1}", metadata.localizedPrice,
			                metadata.isoCurrencyCode));
			        }

			    }
			});
			if(carPrice.currentSale ==DB.Environments.PriceSale.none){
				noSalePrice.Hide();
				height = new ScreenHeight(0.095f);
			}else{
				noSalePrice.Show();
				height = new ScreenHeight(0.125f);
			}
			return this;
			
		}
	}
}
