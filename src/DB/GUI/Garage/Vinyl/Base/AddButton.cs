/*
 * Builds the square slot at the end of the layers bar: a background sprite, a plus icon and a
 * localized caption. A tap forwards to the action given at construction.
 */
using Font = LanteTra.UI.Font;
using Unit = LanteTra.UI.Unit;

namespace DB.GUI.Garage.Vinyl.Base
{
	using DB.Progress;
	using LanteTra;
	using LanteTra.UI;
	using System;

	public class AddButton : Panel
	{
		Action tapAction;

		public AddButton(Action tapAction) : base(new ScreenHeight(0.0131f))
		{
			this.tapAction = tapAction;

			Atlas atlas = Atlas.Get("vinyls");

			SetSprite(atlas["layersBar.slot.back"], new Unit(10)).Style("width:0.1789sh;height:0.1789sh;middle:0px;");

			new TexturedRect().SetSprite(atlas["layersBar.addButton.plus"]).Style("center:0px;top:0.0368sh;").AppendTo(this);

			new Label(new ScreenHeight(0.035f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("vinyl.gui.addLayer"), false).
				Style("width:100%;height:0.06sh;bottom:0px;color:#6b9aad;").AppendTo(this);

			onTap += AddButton_onTap;
		}

		private void AddButton_onTap(Element pSender, Event pEvent)
		{
			// The action may be null, and the tap is then ignored.
			if (tapAction != null){
				tapAction();
			}
		}
	}
}
