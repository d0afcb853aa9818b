/*
 * Shows the privacy policy notice with a link button and an agree button that stays disabled for
 * six seconds while its label counts down. Agreeing stores a player preference flag, runs the
 * caller's acceptAction and then closes. The escape action only returns false, so Escape does not
 * dismiss the notice, and Remove pops it and unlocks the popup atlas.
 */
namespace DB.GUI.Popup
{
	using System;
	using LanteTra;
	using UnityEngine;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using Environment = LanteTra.Environment;
	using Application = UnityEngine.Application;
	using Font = LanteTra.UI.Font;

	public class PrivacyPolicy : NotificatorBase
	{
		Atlas atlas;
		Label windowText;
		NotificationButtonGreen agreeButton;
		/// <summary>
		/// True from construction until six seconds have passed; Update stops counting once it is
		/// false.
		/// </summary>
		bool waiting;
		/// <summary>
		/// Seconds added up from Time.deltaTime while waiting.
		/// </summary>
		float time;

		public PrivacyPolicy(Action acceptAction) : base(Localization.GetString("privacyPolicy.windowTitle"))
		{
			this.zIndex = 550;

			this.windowBack.width = new ScreenHeight(0.96f);
			this.windowBack.height = new ScreenHeight(0.563f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			this.windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.left, Font.TextVAlign.middle, null)
				.SetText(Localization.GetString("privacyPolicy.windowText"))
				.Style("top:0.03sh;width:93%;height:0.1842sh;center:0px;")
				.AppendTo(this._container) as Label;

			NotificationButtonGreen openUrl = new NotificationButtonBlue(
				Localization.GetString("privacyPolicy.linkButton"),
				() =>
				{
					// Opens the policy page outside the app; the popup stays open.
					Application.OpenURL("https://www.iubenda.com/privacy-policy/POLICY_ID");
				})
				.Style("top:0.213sh;center:0.0px;width:0.64sh;")
				.AppendTo(this._container) as NotificationButtonGreen;

			new Label(new ScreenHeight(0.036f), Font.TextAlign.left, Font.TextVAlign.middle)
				.SetText(Localization.GetString("privacyPolicy.description"))
				.SetLineHeight(0.8f)
				.SDF_SetThreshold(0.15f, 0.5f)
				.Style("top:0.26sh;width:93%;height:0.1842sh;center:0px;color:#edd;")
				.AppendTo(this._container);

			this.agreeButton = new NotificationButtonGreen(
				Localization.GetString("privacyPolicy.agreeButton"),
				() =>
				{
					// The flag is saved before acceptAction runs and before the popup closes.
					PlayerPrefs.SetString("privacyPolicyAgree", "agree");
					acceptAction();
					Close();
				})
				.Disable(true)
				.Style("top:0.46sh;center:0.0px;width:0.64sh;")
				.AppendTo(this._container) as NotificationButtonGreen;

			Environment.current.PushEscapeAction(() =>
			{
				return false;
			});

			this.waiting = true;
		}

		public override void Update()
		{
			base.Update();
			if (waiting)
			{
				this.time += Time.deltaTime;
				// Example: at 2.4 seconds the label shows 03, since (int)(6.0 - 2.4) is 3; after 6
				// seconds the button is enabled and gets its normal label back.
				if (time > 6.0f)
				{
					waiting = false;
					this.agreeButton.Disable(false);
					this.agreeButton.SetLabelText(Localization.GetString("privacyPolicy.agreeButton"));
				}
				else
				{
					// The countdown borrows the wait template from another popup's localization
					// key.
					this.agreeButton.SetLabelText(Localization.GetFormatetString("popup.asset_download.wait", ((int)(6.0f - this.time)).ToString("00")));
				}
			}
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
