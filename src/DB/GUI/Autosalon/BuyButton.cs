/*
 * Purchase button that shows a price after a gold or silver icon tag. The currency is chosen once,
 * in the constructor.
 */
using LanteTra.UI;
using LanteTra.Common;

namespace DB.GUI.Autosalon
{
	public class BuyButton : ButtonShared
	{
		private bool isGold;

		/// <summary>
		/// The label starts empty and stays so until SetPrice fills it.
		/// </summary>
		public BuyButton(bool isGold, System.Action onTap) : base(string.Empty, onTap, TextureSprite.roundBig)
		{
			this.Style("height:0.095sh;width:0.3026sh;center:0px;");
			this.label.SetFontSize(0.06f.ScreenHeight()).SetEmbedProcess(Helpers.DescIconDrow_60).Style("top:0.009sh;height:0.1sh;");
			this.isGold = isGold;
		}

		public void SetPrice(int price)
		{
			// The currency icon markup is chosen by the isGold flag given at construction.
			if(isGold)
				SetLabelText(string.Format(Helpers.numberFormat, "<* e:gold.huge;></>  {0:N}", price));
			else
				SetLabelText(string.Format(Helpers.numberFormat, "<* e:silver.huge;></>  {0:N}", price));
		}
        
    }
}
