/*
 * Shows a popup at z-index 600 saying a required service is unavailable, with a button that opens
 * a store page and then closes the popup. Every call to Close, whether from the button or from
 * Escape, also runs the caller's onClose callback, so the caller learns when the popup goes away.
 * The constructor pushes an escape action and locks the popup atlas, and Remove undoes both.
 */
namespace DB.GUI.Popup
{
	using System;
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using UnityEngine;
	using Environment = LanteTra.Environment;
	using Font = LanteTra.UI.Font;

	public class GPS_Unavailable : NotificatorBase
	{
		Atlas atlas;
		Label windowText;
		NotificationButtonGreen updateButton;
		/// <summary>
		/// Called after base.Close with no null check, so the constructor argument must not be
		/// null.
		/// </summary>
		Action onClose;

		public GPS_Unavailable(Action onClose) : base(Localization.GetString("popup.GPS_Unavailable.title"))
		{
			this.onClose	= onClose;
			this.zIndex		= 600;

			this.windowBack.width = new ScreenHeight(0.85f);
			this.windowBack.height = new ScreenHeight(0.463f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			this.windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetText(Localization.GetString("popup.GPS_Unavailable.text"))
				.SetColorFilling()
				.Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
				.AppendTo(this._container) as Label;


			this.updateButton = new NotificationButtonGreen(
				Localization.GetString("popup.GPS_Unavailable.install"),
				UpdateTap)
				.Style("bottom:0.015sh;center:0.0sh;width:0.400sh;")
				.AppendTo(this._container) as NotificationButtonGreen;

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		void RestartTap()
		{
			LanteTra.Application.Close();
		}

		void UpdateTap()
		{
			// Opens the store page for a fixed package id, then closes, which also fires onClose.
			UnityEngine.Application.OpenURL("market://details?id=com.google.android.play.games");
			this.Close();
		}

		public override void Close()
		{
			base.Close();
			// Runs after base.Close, so the popup has already started closing when the callback
			// sees it.
			this.onClose();
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
