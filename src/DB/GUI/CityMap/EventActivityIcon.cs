/*
 * Shows one region's event activity as a map icon made of a pin, a background panel holding an
 * inner sprite, and a label. The icon has two looks: a cooldown look, with the cooldown sprite and
 * an hh:mm:ss countdown in the label, and a ready look, with the swap or tournament sprite and its
 * localized name. Update polls the activity every frame and switches between the two looks. A
 * reroll event for the same region swaps in the next activity through SetActivity. Tapping a ready
 * icon opens the window for its event type, and Remove drops the handlers that the constructor
 * subscribed.
 */
using System.Collections.Generic;
using DB.Events;
using UnityEngine;
using LanteTra;
using DB.Activty.Events;
using DB.Activty;
using DB.Environments;
using DB.GUI.CityMap.Special;
// using DB.UI.DB.FlyingRewardSignal; (no such namespace in this version)
using DB.GUI.Tooltips;
using DB.GUI.Rewards;

namespace DB.GUI.CityMap {
	public class EventActivityIcon : ActivitiIcon {
		LanteTra.UI.TexturedRect pin;
		LanteTra.UI.TexturedRect icon;
		LanteTra.UI.Panel background;
		LanteTra.UI.Label label;

		DB.Activty.Region region;
		DB.Activty.Events.EventActivity _activity_event;
		LanteTra.UI.Atlas mapAtlas;

		public EventActivityIcon(DB.Activty.Region region, DB.Activty.Events.EventActivity activity) : base(activity) {
			Style("width:0.2368sh;height:0.295sh;top:0.08sh;right:0px;");

			mapAtlas = DB.Environments.MapViewNew.mapAtlas;

			label = new LanteTra.UI.Label(new LanteTra.UI.Unit(0.047f, LanteTra.UI.SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, null)
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f, Vector2.zero)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), LanteTra.UI.Font.FontColorFilling.verticalGradient)
				.Style("width:100%;height:0.045sh;bottom:0.255sh;")
				.AppendTo(this) as LanteTra.UI.Label;

			pin = new LanteTra.UI.TexturedRect()
				.SetSprite(mapAtlas["activity.rect.pin"], LanteTra.UI.SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0px;")
				.AppendTo(this) as LanteTra.UI.TexturedRect;

			background = new LanteTra.UI.Panel(new LanteTra.UI.Unit(0.046f, LanteTra.UI.SUnit.screenHeight))
				.SetSprite(mapAtlas["activity.rect"], new LanteTra.UI.Unit(35))
				.Style("width:0.184sh;height:0.184sh;center:0px;bottom:0.078sh;")
				.AppendTo(this) as LanteTra.UI.Panel;

			icon = new LanteTra.UI.TexturedRect()
				.Style("center:0px;middle:0px;")
				.AppendTo(background) as LanteTra.UI.TexturedRect;

			PrepareToPerspective();

			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.9f);
			iconPerspectiveAnglesKoef = new Vector2(0.35f, 0.6f);

			this.region = region;

			SetActivity(activity);

			// Both subscriptions made here are undone in Remove.
			Manager.onEventActivityRerolled += EventActivityComplited;

			Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
		}

		/// <summary>
		/// The setter keeps this typed copy and the base activity in step.
		/// </summary>
		DB.Activty.Events.EventActivity activity_event {
			get { return _activity_event; }
			set {
				_activity_event = value;
				this.activity = value;
			}
		}

		void EventActivityComplited(Region_Event_Rerolled evnt) {
			// Rerolls in other regions are ignored.
			if (evnt.region != region) return;

			SetActivity(evnt.nextEvent);
		}

		public void SetActivity(DB.Activty.Events.EventActivity activity) {
			activity_event = activity;
			this.activity = activity;

			// PrepareReady only redraws when leaving cooldown, so UpdateActivityIcon is also
			// called directly. This draws the ready look on the first call, when onCooldown is
			// still false.
			if (activity_event.onCooldown) {
				PrepareCooldown();
			} else {
				PrepareReady();
				UpdateActivityIcon();
			}
		}

		/// <summary>
		/// Holds the look currently drawn, apart from the activity's own flag. The guards in the
		/// two Prepare methods let their work run only when this value changes.
		/// </summary>
		bool onCooldown;
		void PrepareCooldown() {
			if (onCooldown) return;
			UnityEngine.Debug.Log("PreparedToCooldown");

			onCooldown = true;

			SetIcon("activity.icon.event.culldown");
			// The label is cleared here, and Update fills it with the countdown.
			SetRaceName(string.Empty);
		}

		void PrepareReady() {
			if (!onCooldown) return;

			onCooldown = false;
			UpdateActivityIcon();
		}

		void UpdateActivityIcon() {
			switch (activity_event.eventType) {
				case EventActivityType.swap:
					SetIcon("activity.icon.swap");
					SetRaceName(LanteTra.Localization.GetString("activity.raceType.swap"));
					break;

				case EventActivityType.tournament:
					SetIcon("activity.icon.tournament");
					SetRaceName(LanteTra.Localization.GetString("activity.raceType.tournament"));
					break;

				// Other event types keep whatever sprite and label were set before.
				default:
					break;
			}
		}

		public override void SetIconAlpha(float alpha) {
			if (removed) return;

			base.SetIconAlpha(alpha);

			// A white tint carries the alpha to every part. The shadow alpha is scaled the same
			// way, so an alpha of 0.5 gives 0.31 × 0.5 = 0.155.
			Color c = new Color(1, 1, 1, alpha);
			background.color = c;
			pin.color = c;
			icon.color = c;
			label.color = c;

			label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f * alpha), 0.1f, 0.33f, Vector2.zero);
		}

		public override void SetHighlightMark() {
			base.SetHighlightMark();

			LanteTra.UI.Atlas a = DB.Environments.MapViewNew.mapAtlas;

			highlightingRect = new LanteTra.UI.TexturedRect()
				.SetSprite(a["activity.background.glow"], LanteTra.UI.SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0.08sh;z-index:5;")
				.AppendTo(this) as LanteTra.UI.TexturedRect;
		}

		void Manager_onEnvironmentStateChanged(Environment_StateChanged evnt) {
			if ((evnt.environment is DB.Environments.MapViewNew) && (evnt.state == Environment.State.buildModeOn)) {
			}
		}

		public override void TapAction() {
			base.TapAction();

			DB.Activty.Events.EventActivity eventActivity = this.activity_event;

			// While on cooldown, a tap does nothing beyond the base action.
			if (eventActivity.onCooldown) return;

			switch (eventActivity.eventType) {
				case EventActivityType.swap:
					new DB.GUI.CityMap.Special.SwapWindow(region, this.activity_event as DB.Activty.Events.SwapActivity);
					break;

				case EventActivityType.tournament:
					new DB.GUI.CityMap.Special.TournamentWindow(region, this.activity_event as DB.Activty.Events.TournamentActivity);
					break;

				default:
					break;
			}
		}

		protected void SetRaceName(string name) {
			label.SetText(name, false);
		}

		protected void SetIcon(string iconName) {
			icon.SetSprite(mapAtlas[iconName], LanteTra.UI.SpriteSetMode.textureAndSize);
		}


		/// <summary>
		/// Starts at -1 because seconds are clamped to 0 or more, so the first countdown always
		/// differs from it and gets drawn.
		/// </summary>
		int lastCD = -1;

		public override void Update() {
			base.Update();

			// Runs every frame so that a cooldown that starts or ends on its own changes the look
			// without any event.
			if (activity_event.onCooldown) PrepareCooldown();
			else PrepareReady();

			if (onCooldown) {
				int seconds = this._activity_event.timeToExpire;
				// A time already past is shown as 00:00:00.
				if (seconds < 0) seconds = 0;

				// The label text is only rebuilt when the whole second changes.
				if (seconds != lastCD) {
					lastCD = seconds;

					// For example, 3725 seconds gives 1 hour with 125 left, then 2 minutes with 5
					// seconds left, shown as "01:02:05".
					int hours = seconds / 3600;
					seconds = seconds % 3600;

					int minutes = seconds / 60;
					seconds = seconds % 60;

					SetRaceName(string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds));
				}
			}
		}

		public override void Remove() {
			base.Remove();

			Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;
			Manager.onEventActivityRerolled -= EventActivityComplited;
		}

	}
}
