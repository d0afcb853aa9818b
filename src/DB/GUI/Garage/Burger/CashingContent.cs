/*
 * Menu page that shows how much disk space Unity's asset cache occupies and offers to clear it.
 * The clear button opens a confirmation dialog. Confirming saves progress, then clears the cache
 * and closes the application through the restart preparation step. Cancelling, or pressing escape,
 * just closes the dialog.
 */
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using DB.Sound;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Burger
{
	public class CashingContent : ContentHolder
	{
		public CashingContent(BurgerMenu menu) : base(menu)
		{
			long cashing = UnityEngine.Caching.spaceOccupied;
			// Bytes are divided by 1024 * 1024; for example, 52,428,800 bytes shows as "50.0 MB".
			float cashinMB = (float)cashing / (1024f * 1024f);
			new Label(0.045f.screenHeight(), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(Localization.GetString("garage.burger.cash.used"))
				.SDF_SetThreshold(0.1f, 0.5f)
				.Style("width:100%;height:0.05sh;top:0.40sh;color:#ccc;")
				.AppendTo(this);
			new Label(0.09f.screenHeight(), Font.TextAlign.center, Font.TextVAlign.top)
				.SDF_SetThreshold(0.04f, 0.5f)
				.SetText(cashinMB.ToString("0.0")+" MB")
				.SDF_SetThreshold(0.1f, 0.5f)
				.Style("width:100%;height:0.05sh;top:0.45sh;")
				.AppendTo(this);
			new ClearCashButton().Style("center:0px;top:0.56sh;").AppendTo(this);
		}
	}

	public class ClearCashButton : ButtonShared
	{
		public ClearCashButton() : base(string.Empty, TapAction, TextureSprite.roundBig)
		{
			SetLabelText(Localization.GetString("garage.burger.cash.clear"));
			style = "width:0.3618sh;height:0.1052sh;";
			label.SetFontSize(new Unit(0.05f, SUnit.screenHeight)).style = "top:0.017sh;";
		}

		static void TapAction()
		{
			new ClearNotification();
		}
	}

	public class ClearNotification : NotificatorBase
	{
		public static ClearNotification current;
		private bool handlerBinded;

		public ClearNotification() : base(Localization.GetString("garage.burger.cashing.notification.title"), Localization.GetString("garage.burger.cashing.notification.text"), true)
		{
			new Label(0.045f.screenHeight(), Font.TextAlign.center, Font.TextVAlign.middle)
				.SetText(Localization.GetString("painting.notification.buy.or"))
				.Style("width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;")
				.AppendTo(_container);

			// The static reference tracks the open dialog and is reset to null in Remove.
			current = this;
			new NotificationButtonBlue(Localization.GetString("garage.burger.cashing.notification.clear"), Clear).Style("left:0.02sh;bottom:0.0197sh;").AppendTo(_container);
			new NotificationButtonBlue(Localization.GetString("garage.burger.cashing.notification.cansel"), Cansel).Style("right:0.02sh;bottom:0.0197sh;").AppendTo(_container);

			handlerBinded = true;

			// The escape handler clears handlerBinded before closing. As a result, Remove pops the
			// escape action only when the dialog was closed some other way.
			Environment.current.PushEscapeAction(() =>
			{
				handlerBinded = false;
				Close();
				return false;
			});
		}

		void Clear()
		{
			// Progress is saved once here and again inside the restart callback, so the cache is
			// cleared and the app closed only after the latest state is written.
			GameProgress.ImmediatelySave();
			Application.ExecuteAfterUpdate(() =>
			{
				Application.PrepareToRestert(() =>
				{
					GameProgress.ImmediatelySave();
					UnityEngine.Caching.ClearCache();
					Application.Close();
				});
			});
		}

		void Cansel()
		{
			Close();
		}

		public override void Remove()
		{
			if(handlerBinded)
			{
				Environment.current.PopEscapeAction();
			}
			base.Remove();
			current = null;
		}
	}
}
