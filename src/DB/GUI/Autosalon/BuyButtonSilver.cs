/*
 * Builds the green buy button that prices a car in silver. The main label shows the current price
 * next to a silver icon, and a grey label crossed by a red line shows the regular silver price.
 * SetPrice fills both labels and picks the height, so the second line only takes space while a
 * sale runs.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;

using DB.Environments;
using Helpers = DB.GUI.Helpers;

namespace DB.GUI.Autosalon
{
	public class BuyButtonSilver:ButtonShared
	{
		
		Label noSalePrice;
		
		public BuyButtonSilver(System.Action onTap):base(string.Empty,onTap,TextureSprite.roundBig_Green){
			Style("height:0.095sh;width:0.3526sh;center:0px;");
			
			label.SetFontSize(new Unit(0.06f,SUnit.screenHeight)).SetEmbedProcess(Helpers.DescIconDrow_60).Style("top:0.009sh;height:0.1sh;");
		}
		
		protected override void CreateAdditionContent ()
		{
			// The strike-through bar is a child of noSalePrice, so hiding that label also hides
			// the bar.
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
		/// Returns this for chaining. The crossed-out text shows silverPrice while the main label
		/// shows priceValue. The height is 0.095sh without a sale and 0.125sh with one, matching
		/// the gold button.
		/// </summary>
		public BuyButtonSilver SetPrice(DB.Environments.CarPrice carPrice){
			SetLabelText(string.Format(Helpers.numberFormat,"<* e:silver.huge;></>  {0:N}",carPrice.priceValue));
			noSalePrice.SetText(string.Format(Helpers.numberFormat,"{0:N}",carPrice.silverPrice));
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
