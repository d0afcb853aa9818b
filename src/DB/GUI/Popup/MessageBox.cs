/*
 * Generic popup at z-index 600 that shows a caller-supplied title and text with a single OK
 * button. OK and Escape both go through Close, which also runs an optional callback registered
 * with BindCloseAction. The popup atlas is locked in the constructor and unlocked in Remove, where
 * the escape action is also popped.
 */
namespace DB.GUI.Popup
{
	using System;
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using Environment = LanteTra.Environment;
	using Font = LanteTra.UI.Font;

	public class MessageBox : NotificatorBase
	{
		Atlas atlas;
		Label windowText;
		NotificationButtonGreen showButton;
		/// <summary>
		/// Optional and skipped when null; binding again replaces the earlier action rather than
		/// adding a second one.
		/// </summary>
		Action onCloseAction;

		public MessageBox(string title, string text) : base(title, null, true)
		{
			this.zIndex = 600;

			this.windowBack.width = new ScreenHeight(0.765f);
			this.windowBack.height = new ScreenHeight(0.463f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			this.windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetColorFilling()
				.SetText(text)
				.Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
				.AppendTo(this._container) as Label;


			this.showButton = new NotificationButtonBlue(
				"OK",
				Close)
				.Style("bottom:0.02sh;center:0.0px;width:0.250sh;")
				.AppendTo(this._container) as NotificationButtonGreen;

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		public override void Close()
		{
			base.Close();
			if (onCloseAction != null)
			{
				onCloseAction();
			}
		}

		/// <summary>
		/// Call after construction; the bound action then runs after base.Close on every Close
		/// call.
		/// </summary>
		public void BindCloseAction(Action action)
		{
			onCloseAction = action;
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
