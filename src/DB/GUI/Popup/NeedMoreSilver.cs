/*
 * Tells the player how much silver is missing and offers buy and close buttons. The buy button is
 * always shown, and tapping it closes the popup and opens the silver section of the premium shop.
 * The atlas lock and escape action taken in the constructor are released in Remove.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using Font = LanteTra.UI.Font;

	public class NeedMoreSilver : NotificatorBase
	{
		Atlas atlas;
		Label windowText;

		public NeedMoreSilver(int needCount) : base(Localization.GetString("popup.need_silver.title"))
		{
			this.zIndex = 350;

			this.windowBack.width = new ScreenHeight(0.7f);
			this.windowBack.height = new ScreenHeight(0.4052f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			// Full-size silver background; the later elements use z-index 10 to draw above it.
			new TexturedRect()
				.SetSprite(this.atlas["silver.back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("width:100%;height:100%;pixel-correction:0.08,0.003,0.003,0.003#sh;")
				.AppendTo(this._container);

			// needCount uses the "N" specifier with Helpers.numberFormat, so separators and
			// decimal digits follow that format object.
			this.windowText = new Label(new ScreenHeight(0.055f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetColorFilling()
				.SetText(Localization.GetFormatetString("popup.need_silver.text", needCount.ToString("N", Helpers.numberFormat)))
				.Style("top:0.07sh;width:90%;height:0.1842sh;center:0px;z-index:10;")
				.AppendTo(this._container) as Label;

			new NotificationButtonGreen(
				Localization.GetString("popup.need_silver.buy"),
				BuyTap)
				.Style("bottom:0.02sh;center:0.16sh;width:0.25sh;z-index:10;")
				.AppendTo(this._container);

			new NotificationButtonBlue(
				Localization.GetString("popup.need_silver.close"),
				Close)
				.Style("bottom:0.02sh;center:-0.16sh;width:0.25sh;z-index:10;")
				.AppendTo(this._container);

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		/// <summary>
		/// Closes this popup before asking the shop to open the silver section.
		/// </summary>
		void BuyTap()
		{
			Close();
			PremiumShop.Shop.OpenShop(PremiumShop.ShopPartition.silver);
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
