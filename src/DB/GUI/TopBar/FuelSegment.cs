/*
 * Shows either the player's fuel or, when online, their tickets, in a panel attached to the center
 * segment. Two holder elements share the same spot. SwitchToOnline and SwitchToOffline slide one
 * up out of view and the other into place, and the switchedToOnline flag picks which window a tap
 * opens. The offline holder shows a fuel count, an unlimited-fuel icon or a premium icon,
 * depending on the account type and PlayerState.fuelUnlimited. Ticket counts follow
 * NetworkPlayer.onPlayerStateChanged, while fuel changes arrive through the center segment.
 */
using DB.Online;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Color = UnityEngine.Color;
using NetworkPlayer = DB.Online.NetworkPlayer;

namespace DB.GUI.TopBar
{
	public class FuelSegment : TexturedRect
	{
		private readonly CenterSegment holder;
		public readonly TopBar topBar;

		private TexturedRect fuelIcon;
		private TexturedRect premiumIcon;

		private TexturedRect unlimitedIcon;
		private Label fuelLabel;
		Element offlineHolder;
		Element onlineHolder;

		private TexturedRect ticketIcon;
		private Label ticketLabel;

		private bool fuelLimited;
		private bool switchedToOnline = false;

		public FuelSegment(CenterSegment holder)
		{
			this.holder = holder;
			topBar = holder.topBar;

			BaseInit();
			CreateOfflineLabelAndIcon();
			CreateOnlineLabelAndIcon();
			BindEvents();
			CheckFuelHolder();
		}

		private void BaseInit()
		{
			// Fuel of 4 or less picks the red panel: 4 gives red and 5 gives the normal one.
			// UpdateFuelContainer repeats this test on later changes.
			var sprite = PlayerState.fuel <= 4 ? topBar.sharedAtlas["topbar.middle.right.red"] : topBar.sharedAtlas["topbar.middle.right"];
			SetSprite(sprite)
			.Style("z-index:0;left:100%;")
			.AppendTo(topBar)
			.SetName("fuelSegment")
			.SetOuter(true)
			.AppendTo(holder);
		}

		private void CreateOfflineLabelAndIcon()
		{
			offlineHolder = new Rect()
				.Style("width:100%;height:100%;top:0.0sh;")
				.AppendTo(this);
			fuelIcon = new TexturedRect()
				.SetSprite(topBar.sharedAtlas["icon.fuel"])
				.Style("z-index:3;left:0.035sh;top:0.025sh;")
				.AppendTo(offlineHolder)
			as TexturedRect;

			premiumIcon = new TexturedRect()
			.SetSprite(topBar.sharedAtlas["topbar.middle.premium"])
			.Style("z-index:3;left:0.047sh;top:0.013sh;")
			.AppendTo(offlineHolder)
			as TexturedRect;

			unlimitedIcon = new TexturedRect()
				.SetSprite(topBar.sharedAtlas["topbar.middle.unlim"])
				.Style("z-index:3;left:0.047sh;top:0.013sh;")
				.AppendTo(offlineHolder)
			as TexturedRect;

			fuelLabel = new Label(new ScreenHeight(0.027f), Font.TextAlign.left, Font.TextVAlign.top)
				.MakeDynamic()
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.13f, 0.5f)
				.SetMultyline(false)
				.SetText(string.Format("{0}/{1}", PlayerState.fuel, PlayerState.maxFuel))
				.Style("width:0.0618sh;height:0.0315sh;top:0.02sh;left:0.07sh;z-index:5;")
				.AppendTo(offlineHolder)
				.SetName("fuelNumber") as Label;
		}

		private void CreateOnlineLabelAndIcon()
		{
			// The online holder starts hidden and raised by 0.07 screen heights, the position
			// SwitchToOnline animates it down from.
			onlineHolder = new Rect()
				.Style("width:100%;height:100%;top:-0.07sh;")
				.Hide()
				.AppendTo(this);

			ticketIcon = new TexturedRect()
				.SetSprite(topBar.sharedAtlas["icon.ticket"])
				.Style("z-index:3;left:0.035sh;top:0.025sh;")
				.AppendTo(onlineHolder)
			as TexturedRect;

			ticketLabel = new Label(new ScreenHeight(0.027f), Font.TextAlign.left, Font.TextVAlign.top)
				.MakeDynamic()
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.13f, 0.5f)
				.SetMultyline(false)
				.SetText(string.Format("{0}/{1}", NetworkPlayer.tickets, NetworkPlayer.maxTickets))
				.Style("width:0.0618sh;height:0.0315sh;top:0.02sh;left:0.07sh;z-index:5;")
				.AppendTo(onlineHolder)
				.SetName("ticketNumber") as Label;
		}
		#region EVENTS
		private void BindEvents()
		{
			// Tap order: online mode opens the ticket window. Otherwise, accounts of type none
			// open the fuel window, and any other account type gets the premium reward popup.
			OnTap((s, e) =>
			{
				if (switchedToOnline)
				{
					TicketWindow.Open();
				}
				else if (PlayerState.accauntType == AccauntType.none)
					FuelWindow.Open();
				else
				{
					new DB.GUI.Popup.PremiumAccauntReward();
				}
			});
			NetworkPlayer.onPlayerStateChanged += NetworkPlayerStateChanged;
		}
		private void UnbindEvents()
		{
			offlineHolder = new Rect()
				.Style("width:100%;height:100%;top:0.0sh;")
				.AppendTo(this);
			NetworkPlayer.onPlayerStateChanged -= NetworkPlayerStateChanged;
		}
		#endregion

		private void NetworkPlayerStateChanged(PlayerStateChanged flags)
		{
			if (removed)
				return;

			Debug.Log("Execute " + flags + "  " + NetworkPlayer.tickets);
			// flags is a bit set, so the ticket label is redrawn only when the tickets bit is
			// among the changes.
			if ((flags & PlayerStateChanged.tickets) != 0)
			{
				ticketLabel.SetText(string.Format("{0}/{1}", NetworkPlayer.tickets, NetworkPlayer.maxTickets));
			}
		}

		private void UpdateFuelContainer()
		{
			// Only accounts of type none get the red low-fuel panel; for other account types,
			// CheckFuelHolder sets the normal sprite.
			if (PlayerState.accauntType == AccauntType.none)
				SetSprite(PlayerState.fuel <= 4 ? topBar.sharedAtlas["topbar.middle.right.red"] : topBar.sharedAtlas["topbar.middle.right"]);
		}

		private void CheckFuelHolder()
		{
			// Chooses one of three displays: the premium icon for any account type other than
			// none, otherwise the unlimited icon or the fuel count with its icon.
			if (PlayerState.accauntType == AccauntType.none)
			{
				premiumIcon.Hide();
				if (PlayerState.fuelUnlimited)
					SetUnlimitedFuel();
				else
					SetLimitedFuel();
			}
			else
			{
				fuelLimited = false;
				fuelIcon.Hide();
				premiumIcon.Show();
				unlimitedIcon.Hide();
				fuelLabel.Hide();
				SetSprite(topBar.sharedAtlas["topbar.middle.right"]);
			}
		}

		internal void SwitchToOnline()
		{
			switchedToOnline = true;
			// The offline content slides up to -0.07 screen heights over 0.3 s and is hidden when
			// that finishes. Meanwhile the online content is shown, waits 0.15 s, then slides down
			// to 0 over 0.3 s.
			offlineHolder.Animate(0.3f, CurvesPrefab.smoothStart, () =>
				offlineHolder.Hide(), new Top(-0.07f));
			onlineHolder
				.Show()
				.Animate(0.15f, new Delay())
				.Animate(0.3f, CurvesPrefab.smoothStop, new Top(0f));

			// The ticket text is set from the current NetworkPlayer values as the online holder
			// comes into view.
			ticketLabel.SetText(string.Format("{0}/{1}", NetworkPlayer.tickets, NetworkPlayer.maxTickets));
		}

		internal void SwitchToOffline()
		{
			switchedToOnline = false;
			// This mirrors SwitchToOnline: the offline content returns to top 0 after a 0.15 s
			// delay, while the online content slides up and hides.
			offlineHolder
				.Show()
				.Animate(0.15f, new Delay())
				.Animate(0.3f, CurvesPrefab.smoothStop, new Top(-0f));
			
			onlineHolder.Animate(0.3f, CurvesPrefab.smoothStart, () =>
				onlineHolder.Hide(), new Top(-0.07f));
		}

		private void SetUnlimitedFuel()
		{
			unlimitedIcon.Show();
			fuelIcon.Hide();
			fuelLimited = false;
			fuelLabel.Hide();
			SetSprite(topBar.sharedAtlas["topbar.middle.right"]);
		}

		private void SetLimitedFuel()
		{
			unlimitedIcon.Hide();
			fuelIcon.Show();
			fuelLimited = true;
			fuelLabel.Show();
			fuelLabel.SetText(string.Format("{0}/{1}", PlayerState.fuel, PlayerState.maxFuel));
		}

		internal void FuelCountChanged()
		{
			if (removed)
				return;
			if (PlayerState.accauntType == AccauntType.none)
			{
				// When visible, the new count flashes green for 0.2 s, holds for 0.4 s and fades
				// back to white over 0.2 s. The running animation is stopped first so the flash
				// starts over. When hidden, the text is simply set.
				if (this.realVisible == true)
				{
					fuelLabel.SetText(string.Format("{0}/{1}", PlayerState.fuel, PlayerState.maxFuel));
					fuelLabel.StopAnimation(false);
					fuelLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(0.5f, 1.0f, 0.5f)));
					fuelLabel.Animate(0.4f, new Delay());
					fuelLabel.Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1.0f, 1.0f, 1.0f)));
				}
				else
				{ 
					fuelLabel.SetText(string.Format("{0}/{1}", PlayerState.fuel, PlayerState.maxFuel));
				}	
				UpdateFuelContainer();
			}
		}

		internal void FuelStateUpdated()
		{
			if (removed)
				return;
			// A change of account type or unlimited status rebuilds the whole offline display, not
			// just the number.
			CheckFuelHolder();
		}

		protected override void ShowAction()
		{
			// The panel sprite is re-derived from the current fuel each time the segment is shown.
			UpdateFuelContainer();
			
			base.ShowAction();
		}

		public override void Remove()
		{
			base.Remove();
			UnbindEvents();
		}
	}
}
