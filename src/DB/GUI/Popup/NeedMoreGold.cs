/*
 * Tells the player how much gold they are short of and, when allowed, offers a route to the gold
 * section of the premium shop. The amount is formatted with Helpers.numberFormat and put into a
 * localized template. The constructor locks the popup atlas and pushes an escape action that
 * closes the window, and Remove pops the action and unlocks the atlas.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using Font = LanteTra.UI.Font;

	public class NeedMoreGold : NotificatorBase
	{
		Atlas atlas;
		Label windowText;

		/// <summary>
		/// With allowBuy false only a close button is made, and it is centred instead of sitting at
		/// the left.
		/// </summary>
		public NeedMoreGold(int needCount, bool allowBuy = true) : base(Localization.GetString("popup.need_gold.title"))
		{
			this.zIndex = 350;

			this.windowBack.width = new ScreenHeight(0.7f);
			this.windowBack.height = new ScreenHeight(0.4052f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			new TexturedRect()
				.SetSprite(this.atlas["gold.back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("width:100%;height:100%;pixel-correction:0.08,0.003,0.003,0.003#sh;")
				.AppendTo(this._container);

			// z-index 10 keeps the text above the full-size gold background drawn just before it.
			this.windowText = new Label(new ScreenHeight(0.055f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetColorFilling()
				.SetText(Localization.GetFormatetString("popup.need_gold.text", needCount.ToString("N", Helpers.numberFormat)))
				.Style("top:0.07sh;width:90%;height:0.1842sh;center:0px;z-index:10;")
				.AppendTo(this._container) as Label;

			// The two buttons sit symmetrically, 0.16 screen heights either side of the centre.
			if (allowBuy)
			{
				new NotificationButtonGreen(Localization.GetString("popup.need_gold.buy"), BuyTap)
					.Style("bottom:0.02sh;center:0.16sh;width:0.25sh;z-index:10;")
					.AppendTo(this._container);

				new NotificationButtonBlue(Localization.GetString("popup.need_gold.close"), Close)
					.Style("bottom:0.02sh;center:-0.16sh;width:0.25sh;z-index:10;")
					.AppendTo(this._container);
			}
			else
			{
				new NotificationButtonBlue(Localization.GetString("popup.need_gold.close"), Close)
					.Style("bottom:0.02sh;center:0.0px;width:0.25sh;z-index:10;")
					.AppendTo(this._container);
			}

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		void BuyTap()
		{
			// This popup is closed before the shop is asked to open.
			Close();
			PremiumShop.Shop.OpenShop(PremiumShop.ShopPartition.gold);
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
