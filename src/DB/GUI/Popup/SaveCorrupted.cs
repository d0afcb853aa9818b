/*
 * Shows a popup saying the save data is corrupted, with a localized title, a centred message and
 * one green button that closes the popup and then runs the restore callback given to the
 * constructor.
 */
using UnityEngine;
using DB.Events;
using LanteTra.UI;
using LanteTra;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Popup
{
	/// <summary>
	/// Окно "Сохраненка умерла"
	/// </summary>
	public class SaveCorrupted : NotificatorBase
	{
		Label					windowText;

		/// <summary>
		/// Окно "Сохраненка умерла"
		/// </summary>
		public SaveCorrupted(System.Action onRestore) : base( Localization.GetString("popup.saveCorrupt.title"), null, true)
		{
			windowBack.width	= new ScreenHeight (0.95f);
			windowBack.height 	= new ScreenHeight (0.485f);

			windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetText(Localization.GetString("popup.saveCorrupt.text"))
				.Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;").AppendTo(this._container) as Label;
				
			new NotificationButtonGreen( Localization.GetString("popup.saveCorrupt.goAhead"),()=>
			{
				// Close runs before onRestore, so the callback starts with this popup already
				// closed; a null onRestore throws only when the button is pressed.
				Close();
				onRestore();
			})
			.Style("bottom:0.02sh;center:0.0px;width:0.450sh;").AppendTo(this._container);
		}
	}
}
