/*
 * Builds the orange buy button that prices a car in gold. The main label shows the current price
 * with a gold icon, and a smaller grey label under it, struck through by a thin red bar, shows the
 * regular gold price. SetPrice fills both labels, and it makes the button taller for the second
 * line only when a sale is active.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;

using DB.Environments;
using Helpers = DB.GUI.Helpers;

namespace DB.GUI.Autosalon
{
	public class BuyButtonGold:ButtonShared
	{

		Label noSalePrice;

		public BuyButtonGold(System.Action onTap):base(string.Empty,onTap,TextureSprite.roundBig_Orange){
			Style("height:0.095sh;width:0.3526sh;center:0px;");

			label.SetFontSize(new Unit(0.06f,SUnit.screenHeight)).SetEmbedProcess(Helpers.DescIconDrow_60).Style("top:0.009sh;height:0.1sh;");
		}

		protected override void CreateAdditionContent ()
		{
			// SetPrice writes to noSalePrice, which is created here, so this content must be built
			// before any price is set.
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
		/// Returns this so the call can be chained after construction. With no sale the button is
		/// 0.095sh tall and the old-price label is hidden; with any sale it grows to 0.125sh to
		/// show the struck price.
		/// </summary>
		public BuyButtonGold SetPrice(CarPrice carPrice){
			SetLabelText(string.Format(Helpers.numberFormat,"<* e:gold.huge;></>  {0:N}",carPrice.priceValue));
			noSalePrice.SetText(string.Format(Helpers.numberFormat,"{0:N}",carPrice.goldPrice));
			if(carPrice.currentSale ==PriceSale.none){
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
