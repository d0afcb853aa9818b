/*
 * Builds the online toolkit. OnlineTB creates a top segment, a horizontally scrolling row of
 * league slots and a network-state panel, binds to ServerConnection and NetworkPlayer events, then
 * initialises the online subsystems and starts connecting. When init data arrives, or when the
 * toolkit activates with a ready connection, the segments fade in; otherwise the network panel
 * slides up. League slots highlight the league containing the player's rating,
 * BeginOnlineRaceButton adds a ticket count to a shared button, and TeammateSlot shows a vacancy's
 * employee or a plus sign.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

using DB.Online;

using DB.GUI;
using DB.GameModes;
using DB.Environments;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Online {
	/// <summary>
	/// The constructor binds static events and loads the online atlas and bundle. Remove releases
	/// all three, so it has to run, or the static events keep this instance alive and reacting.
	/// </summary>
	public class OnlineTB : Menu {

		private Atlas onlineAtlas;
		private Atlas sharedAtlas;

		private TopSegment topSegment;
		private LeaguesSegment leagsSegment;
		private NetworkStateSegment networkState;

		public OnlineTB (LanteTra.Environment env) : base (env) {
			BaseInit ();
			CreateBaseInterface ();

			// Events are bound before PrepareConnection, so callbacks raised from inside the
			// connection setup are not missed.
			BindEvents ();

			PrepareConnection ();
		}

		private void BaseInit () {
			// Paired with UnlockTemporary("online") in Remove. The other classes in this file
			// fetch this atlas by name with Atlas.Get.
			onlineAtlas = Atlas.LockTemporary ("texture/gui/atlas/online/", "online");
			sharedAtlas = Atlas.Get ("shared");

			BundleManager.LoadBundle ("textures/gui/bmp_online", "online");

			container.name = "OnlineTK";
		}

		private void CreateBaseInterface () {

			topSegment = new TopSegment (this);
			leagsSegment = new LeaguesSegment (this);
			networkState = new NetworkStateSegment (this);
		}

		/// <summary>
		/// Order: the connection, player, league and employee subsystems are initialised, a metric
		/// is logged, then the connection is started.
		/// </summary>
		private void PrepareConnection () {

			ServerConnection.Init ();
			NetworkPlayer.Init ();

			League.Init ();
			DB.Online.Employee.Init ();

			Metrics.LogEvent ("online", new MetricEventParam ("init"));

			ServerConnection.PrepareConenction ();
		}

		private void BindEvents () {
			ServerConnection.onConenctionSuccess += ConnectionSuccess;
			ServerConnection.onConenctionError += ConnectionError;
			ServerConnection.onClientExpired += ClientExpired;

			ServerConnection.onInitDataReady += InitDataReady;
			ServerConnection.onConenctionBroken += ConnectionBroken;

			NetworkPlayer.onClimeCreated += ClaimCreated;
		}

		private void UnbindEvents () {
			ServerConnection.onConenctionSuccess -= ConnectionSuccess;
			ServerConnection.onConenctionError -= ConnectionError;
			ServerConnection.onClientExpired -= ClientExpired;

			ServerConnection.onInitDataReady -= InitDataReady;
			ServerConnection.onConenctionBroken -= ConnectionBroken;

			NetworkPlayer.onClimeCreated -= ClaimCreated;
		}

		/// <summary>
		/// The work is deferred until after the current update and skipped if the toolkit is not
		/// active by then. In that case Activation shows the segments itself once the state is
		/// ready.
		/// </summary>
		private void InitDataReady (Dictionary<string,object> obj) {
			Debug.Log ("DataREady " + activated);
			LanteTra.Application.ExecuteAfterUpdate (() => {
				if (activated) {
					topSegment.FadeInMenu ();
					leagsSegment.FadeInMenu ();
					// Removes the connecting panel once the data is ready.
					networkState.SlideDown();
				}
			});
		}

		private void ConnectionSuccess () {
		}

		private void ConnectionError () {
		}

		private void ConnectionBroken () {
			// A broken connection closes this toolkit by popping it from the owner garage.
			GUI.Controllers.OwnerGarage.current.PopToolkit ();
		}
		
		/// <summary>
		/// With fewer than one ticket, it opens the ticket window with an empty callback and
		/// creates no claim. Otherwise the claim result arrives through ClaimCreated.
		/// </summary>
		internal void TryStartRace () {
			if (NetworkPlayer.tickets < 1) {
				TicketWindow.Open ( () => { });
				return;
			}

			NetworkPlayer.CreateRaceClaim ();
		}

		/// <summary>
		/// Only a successful claim enters the online lobby; a failed claim is ignored here.
		/// </summary>
		private void ClaimCreated (bool success) {
			if (success) {
				LanteTra.Environment.PushEnvironment (new OnlineLobby ());
			}
		}

		/// <summary>
		/// Shows the update-required popup. When it closes, it escapes the current environment
		/// after the next update finishes.
		/// </summary>
		private void ClientExpired () {
			var needUpdate = new Popup.NeedUpdateApplication ();
			needUpdate.onClosed += delegate {
				LanteTra.Application.ExecuteAfterUpdate ( () => {
					LanteTra.Environment.current.Escape (true);
				});
			};
		}

		public override bool StopRendering () {
			return true;
		}

		public override void Activation (Action onComplited) {
			new LanteTra.Timer (0.4f,onComplited,"OnlineTB.Activation");
			background.FadeIn (0.2f);
			Debug.Log ("ConenctionState " + ServerConnection.connectionState);
			// With a ready connection the segments fade in at once. In any other state the network
			// panel slides up, and InitDataReady fades the segments in later.
			switch (ServerConnection.connectionState) {
				case ConnectionState.ready:
					topSegment.FadeInMenu ();
					leagsSegment.FadeInMenu ();
					break;
				default:
					networkState.SlideUp();
					break;
			}
			// The top bar is switched only if an owner garage controller exists; Deactivation
			// mirrors this with SwitchToOffline.
			if (GUI.Controllers.OwnerGarage.current != null) GUI.Controllers.OwnerGarage.current.topBar.SwitchToOnline ();
			base.Activation (onComplited);
		}

		public override void Deactivation (Action onComplited) {
			background.FadeOut (0.1f);
			base.Deactivation (onComplited);
			if (GUI.Controllers.OwnerGarage.current != null) GUI.Controllers.OwnerGarage.current.topBar.SwitchToOffline ();
		}

		public override void Remove () {
			base.Remove();
			Atlas.UnlockTemporary ("online");
			BundleManager.UnloadBundle ("online");
			// The handlers sit on static events, so without this they would keep firing into a
			// removed toolkit.
			UnbindEvents ();
		}
    }

	/// <summary>
	/// A translucent panel centred in the toolkit that shows the connecting label. It starts
	/// hidden, 0.2sh below middle.
	/// </summary>
	public class NetworkStateSegment : LanteTra.UI.Rect {

		private readonly OnlineTB onlineTB;
		private Label stateLabel;

		public NetworkStateSegment (OnlineTB onlineTB) {
			this.onlineTB = onlineTB;
			BaseInit ();
			CreateGUI ();
			// Applies the connection state at construction.
			UpdateNetworkState (ServerConnection.connectionState);
		}

		private void BaseInit () {
			Style ("width:0.95sh;height:0.40sh;color:#fff3;middle:0.2sh;center:0.0sh;").AppendTo (onlineTB.container).Hide();
		}

		private void CreateGUI () {
			stateLabel = new Label (new ScreenHeight (0.055f),Font.TextAlign.center,Font.TextVAlign.top).SetText (Localization.GetString ("online.claimWindow.raceConnect")).Style("width:100%;height:0.06sh;color:#eee;middle:0px;").AppendTo(this).Hide() as Label;
		}

		private void UpdateNetworkState (ConnectionState state) {
			switch (state) {
				default:
					Debug.Log ("Unhandled state " + state);
					break;
			}
		}

		/// <summary>
		/// Shows the panel and its label and animates middle from 0.2sh to 0 over 0.35 s.
		/// </summary>
		public void SlideUp () {
			Show();
			stateLabel.FadeIn (0.35f);
			Animate(0.35f,CurvesPrefab.smoothStop,new Animations.Middle (0.0f));
		}

		/// <summary>
		/// Fades the panel and all its children out over 0.15 s instead of moving it back.
		/// </summary>
		public void SlideDown () {
			Show ();
			FadeOutRecursively (0.15f);
		}

		private void BindEvents () {
			ServerConnection.onConenctionStateChanged += UpdateNetworkState;
		}

		private void UnbindEvents () {
			ServerConnection.onConenctionStateChanged -= UpdateNetworkState;
		}

		/// <summary>
		/// Unbinds before the base removal so the static connection event drops this handler.
		/// </summary>
		public override void Remove () {
			UnbindEvents ();
			base.Remove ();
		}

	}

	/// <summary>
	/// A horizontal scroll zone filling the lower 0.6726sh of the toolkit. Slots are built on the
	/// first FadeInMenu rather than in the constructor, and League.leaguesList is read at that
	/// point.
	/// </summary>
	public class LeaguesSegment : ScrollingZoneHorizontal {

		/// <summary>
		/// Subscribers add timed actions to the sequence that FadeInMenu passes in; CreateSlots
		/// subscribes the staggered slide-ups.
		/// </summary>
		public event Action<ActionSequence> onFadeIn;
		public event Action<ActionSequence> onFadeOut;

		private readonly OnlineTB onlineTB;

		private LeagueSlot[] slots;
		/// <summary>
		/// Guards CreateSlots, so repeated FadeInMenu calls neither duplicate the slots nor add a
		/// second onFadeIn handler.
		/// </summary>
		bool slotsCreated = false;

		public LeaguesSegment (OnlineTB onlineTB) {
			this.onlineTB = onlineTB;
			BaseInit ();
			BindEvents ();
		}

		private void BaseInit () {
			Style("width:100%;height:0.6726sh;bottom:0.0sh;").Hide().AppendTo (onlineTB.container);
		}

		private void CreateSlots () {
			if (slotsCreated) return;
			slotsCreated = true;

			float screenHeight = LanteTra.UI.GUI.screenHeight;
			// Sizes are rounded to whole pixels: at a 720 px screen height, gap = (int)(19.872 +
			// 0.5) = 20 and itemWidth = (int)(342 + 0.5) = 342.
			int gap = (int)(screenHeight * 0.0276f + 0.5f);
			int itemWidth = (int)(screenHeight * 0.475f + 0.5f);
			List<League> leagsList = League.leaguesList;
			slots = new LeagueSlot [leagsList.Count];
			for (int id = 0; id < slots.Length;id++) {
				League leag = leagsList [id];
				LeagueSlot slot = new LeagueSlot (this, leag);
				// Slot id sits at gap + id * itemWidth, so at 720 px the first three start at 20,
				// 362 and 704.
				slot.left = new Unit ( gap + id * itemWidth );
				slots[id] = slot;
				slot.AppendTo (this);
			}
			// Content width: with 5 leagues at 720 px this gives 5 * 342 + 40 - 10.08 = 1739.92.
			scrollingZoneSize = slots.Length * itemWidth + 2 * gap - screenHeight * 0.014f;

			onFadeIn += delegate (ActionSequence s) {
				for (int i = 0; i < slots.Length; i++) {
					var slot = slots[i];
					// Each slot slides up 0.06 s after the previous one, starting at 0.2 s; slot 2
					// starts at 0.32 s.
					s.Add (0.2f + i * 0.06f, () => {
						slot.SlideUp ();
					});
				}
			};
		}

		public void FadeInMenu () {
			Show ();
			CreateSlots ();
			ActionSequence seq = new ActionSequence (50, true);
			if (onFadeIn != null) onFadeIn(seq);
			// Runs after every subscriber has added its actions to the sequence.
			seq.CalculateDeleys();
		}

		private void BindEvents () {
			NetworkPlayer.onPlayerStateChanged += NetworkPlayerStateChanged;
		}

		private void UnbindEvents () {
			NetworkPlayer.onPlayerStateChanged -= NetworkPlayerStateChanged;
		}

		/// <summary>
		/// Only a change mask with the rating bit set refreshes the slots; other player changes are
		/// ignored.
		/// </summary>
		private void NetworkPlayerStateChanged (PlayerStateChanged changeMask) {
			if ((changeMask & PlayerStateChanged.rating) != 0) {
				UpdateCurrentLeague ();
			}
		}

		private void UpdateCurrentLeague () {
			// The slots do not exist until the first FadeInMenu, so an earlier rating change is
			// ignored.
			if (slots == null) return;
			foreach (var slot in slots) slot.UpdateCurrentState ();
		}

		public override void Remove () {
			UnbindEvents ();
			base.Remove ();
		}

    }

	/// <summary>
	/// A card for one league: a bundle-loaded background, a globe icon, a title, and a holder with
	/// the league icon and starting rating. It starts transparent at top 0.2sh, and SlideUp
	/// animates it into place.
	/// </summary>
	public class LeagueSlot : TexturedRect {

		private readonly LeaguesSegment leaguesSegment;
		private readonly League league;

		private Color titleGlowColor;

		private Atlas atlasOnline;

		private TexturedRect background;
		private TexturedRect globeIcon;
		private TexturedRect leagueIcon;
		private Label titleLabel;
		private Label ratingLabel;
        private Element ratingHolder;

        public LeagueSlot (LeaguesSegment leaguesSegment,League league) {
			this.leaguesSegment = leaguesSegment;
			this.league = league;
			BaseInit ();

			CreateCommonGUI ();
			CreateLeagueGUI ();

			UpdateCurrentState ();
		}

		private void BaseInit () {
			atlasOnline = Atlas.Get ("online");
			Style ("height:0.5989sh;width:0.4605sh;color:#28323600;top:0.2sh;");
		}

		/// <summary>
		/// The current league gets the active globe, a green tint and a green glow; the others get
		/// the standard globe and a white-to-blue title. titleGlowColor is kept for the shadow
		/// animation in SlideUp.
		/// </summary>
		private void SetCurrent (bool current) {
			if (current) {
				globeIcon.SetSprite (atlasOnline ["toolkit.topbar.team.slot.globe.active"] , SpriteSetMode.textureAndSize);
				Style ("color:#acd37300;");
				titleLabel.SetColorFilling (new Color (0.76f,0.87f,0.60f), new Color (0.55f,0.78f,0.255f), Font.FontColorFilling.verticalGradient);
 				titleGlowColor = new Color (0.55f,0.78f,0.255f,0.5f);
			} else {
				globeIcon.SetSprite (atlasOnline ["toolkit.topbar.team.slot.globe"] , SpriteSetMode.textureAndSize);
				Style ("color:#28323600;");
				titleLabel.SetColorFilling (Color.white, new Color (0.55f,0.75f,0.98f), Font.FontColorFilling.verticalGradient);
				titleGlowColor = new Color ( 1.0f, 1.0f, 1.0f, 0.5f);
			}
		}

		public void UpdateCurrentState () {
			// The slot is current when the league's range, via IsContains, includes the player's
			// rating.
			SetCurrent (league.IsContains(NetworkPlayer.rating));
		}

		public void SlideUp () {
			Animate (0.35f,CurvesPrefab.smoothStop,new Animations.Top(0.0f),new Animations.Opacity(1.0f));
			background.Animate(0.35f,new Animations.Color (Color.white));
			globeIcon.Show().Animate(0.5f,CurvesPrefab.smoothStop, new Animations.Left (0.0157f), new Animations.Color (Color.white));
			// The shadow is given the glow colour with alpha 0 together with the full glow colour,
			// so the glow fades in without changing hue.
			var gc = titleGlowColor;
			gc.a = 0;
			titleLabel.Animate (0.4f, new Animations.Opacity (1.0f)
				,new Animations.Label.Shadow (gc,0.0f,1.0f,Vector2.zero, titleGlowColor,0.0f,1.0f,Vector2.zero))	;
			ratingHolder.Animate (0.5f,CurvesPrefab.smoothStop, new Animations.Top (0.08f)) ;
			leagueIcon.FadeIn (0.5f);
			ratingLabel.FadeIn (0.5f) ;
		}

		private void CreateCommonGUI () {
			float screenHeight = LanteTra.UI.GUI.screenHeight;
			// At 720 px, shadowBorder = (int)(2.8368 + 0.5) = 3 pixels, which is used as the
			// background's pixel correction on each side.
			int shadowBorder = (int)(screenHeight * 0.00394f + 0.5f);
			int titleHeight = (int)(screenHeight * 0.05526f + 0.5f);

			background = new TexturedRect () 
				.Style ("width:100%;height:100%;color:#fff0;").Hide().AppendTo(this) as TexturedRect;
			background.pixelSizeCorrect = new StyleRect (shadowBorder, shadowBorder, shadowBorder, shadowBorder, SUnit.pixel);

			// The texture arrives through a callback. The removed check skips slots removed in the
			// meantime, and a missing league_<id> texture leaves the background hidden.
			BundleManager.GetBundle ("online", bundle => {
				if (removed) return;
				Texture backTexture = bundle.GetObjectOrNull<Texture> ("league_" + league.id);
				if (backTexture == null) return;
				background
					.SetTexture (backTexture)
					.Show ();
			});

			globeIcon = new TexturedRect ()
                .Style ("left:-0.036sh;top:0.0157sh;color:#fff0;").Hide().AppendTo(background) as TexturedRect;
		}

		private void CreateLeagueGUI () {
			titleLabel = new Label (new ScreenHeight (0.0500f),Font.TextAlign.center,Font.TextVAlign.top)
				.SetText (Localization.GetString ("league_" + league.id + ".title")).Style ("width:100%;height:0.05sh;center:0.005sh;color:#fff0;").AppendTo (background) as Label;
			ratingHolder = new LanteTra.UI.Rect ()
				.Style("width:0.25sh;height:0.1118sh;center:0px;top:0.14sh;").AppendTo(background);

			leagueIcon = new TexturedRect ().SetSprite (atlasOnline ["league." + league.id + ".icon"], SpriteSetMode.textureAndSize)
				.Style ("left:0.0sh;middle:0.0px;color:#ffff;").Hide().AppendTo(ratingHolder) as TexturedRect;
			ratingLabel = new Label (new ScreenHeight (0.0750f), Font.TextAlign.right, Font.TextVAlign.top)
				.SetText (league.startRating.ToString() + "+").Style("width:100%;height:0.05sh;middle:0px;height:0.092sh;").Hide().AppendTo (ratingHolder) as Label;

			// The holder width is set per league id. Ids 5 to 9 share 0.295sh, and any other id
			// keeps the 0.25sh from the style.
			switch (league.id) {
                case 1 : ratingHolder.width = new ScreenHeight (0.18f); break;
                case 2 : ratingHolder.width = new ScreenHeight (0.23f); break;
                case 3 : ratingHolder.width = new ScreenHeight (0.235f); break;
                case 4 : ratingHolder.width = new ScreenHeight (0.265f); break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9: ratingHolder.width = new ScreenHeight (0.295f); break;
            }
		}

    }

	/// <summary>
	/// A shared blue button with a ticket icon and count. Both turn black while highlighted and
	/// white otherwise.
	/// </summary>
	public class BeginOnlineRaceButton : ButtonShared {

		TexturedRect ticketIcon;
		Label ticketLabel;

		public BeginOnlineRaceButton (string title, Action tapAction) : base (title, tapAction,TextureSprite.roundBig_Blue) {
			label
				.SetFontSize (new Unit (0.055f, SUnit.screenHeight)).Style ("top:0.017sh;width:0.36sh;");
			style = "width:0.46sh;height:0.11sh;bottom:0.013sh;right:0.09sh;z-index:20;";
			// ticketLabel is assigned only in CreateAdditionContent, so that method must already
			// have run during base construction for this call to work.
			ticketLabel.SetText ("1");
		}

		protected override void CreateAdditionContent () {
			ticketIcon = new TexturedRect ()
				.SetSprite (Atlas.Get ("shared") ["icon.ticket.32"], SpriteSetMode.textureAndSize)
				.Style ("right:0.0815sh;top:0.0328sh;z-index:5;").AppendTo(this) as TexturedRect;
			ticketLabel = new Label (new Unit (0.06f, SUnit.screenHeight)).SDF_SetThreshold (0.05f,0.5f)
				.Style ("width:0.05sh;right:0.012sh;top:0.0145sh;z-index:5;").AppendTo(this) as Label;
		}

		protected override void HiglightOn () {
			base.HiglightOn ();
			// The colour animation is stopped first, so a quick press and release does not leave
			// two colour animations competing.
			ticketIcon.StopAnimation (false).Animate (0.07f, new Animations.Color (Color.black));
			ticketLabel.StopAnimation (false).Animate (0.07f, new Animations.Color (Color.black));
		}

		protected override void HiglightOff () {
			base.HiglightOff ();
			ticketIcon.StopAnimation (false).Animate (0.07f, new Animations.Color (Color.white));
			ticketLabel.StopAnimation (false).Animate (0.07f, new Animations.Color (Color.white));
		}
	}

	/// <summary>
	/// A square panel for one team vacancy. It shows the assigned employee's small icon, or a plus
	/// sign when the vacancy is empty, and refreshes whenever the employee state changes.
	/// </summary>
	public class TeammateSlot : Panel {

		private readonly int vacancyId;

		private Atlas atlasOnline;

		private TexturedRect icon;
		private TexturedRect plus;

		public TeammateSlot (int vacancyId) : base (new ScreenHeight (0.025f)) {
			this.vacancyId = vacancyId;
			BaseInit ();
			CreateContent ();
			BindEvents ();
			UpdateState ();
		}

		private void BaseInit () {
			atlasOnline = Atlas.Get ("online");

			SetSprite (atlasOnline ["toolkit.topbar.team.slot.back"], new Unit (19))
				.Style ("width:0.1355sh;height:0.1355sh;");
		}

		private void CreateContent () {
			icon = new TexturedRect ().SetSprite (atlasOnline ["employee.1.icon.small"], SpriteSetMode.textureAndSize)
				.Style ("center:0px;middle:0px;").AppendTo (this) as TexturedRect;
			plus = new TexturedRect ().SetSprite (atlasOnline ["toolkit.topbar.team.slot.plus"], SpriteSetMode.textureAndSize)
				.Style ("center:0px;middle:0px;").AppendTo (this) as TexturedRect;
		}

		private void UpdateState () {
			EmployeeID state = DB.Online.Employee.GetVacancyState (vacancyId);
			// EmployeeID.none means the vacancy is empty. Otherwise the sprite name comes from the
			// enum's numeric value, so 3 gives employee.3.icon.small.
			if (state == EmployeeID.none) {
				plus.Show();
				icon.Hide();
			} else {
				icon.SetSprite (atlasOnline ["employee." + (int)state + ".icon.small"], SpriteSetMode.textureAndSize).Show();
				plus.Hide();
			}
		}

		private void BindEvents () {
			onTap += delegate (Element s, LanteTra.UI.Event e) {
				// Each tap opens a new TeamSelectWindow for this vacancy.
				new Employee.TeamSelectWindow (vacancyId);
			};
			DB.Online.Employee.onEmployeesStateChanged += EmployeesStateChanged;
		}

		private void UnbindEvents () {
			DB.Online.Employee.onEmployeesStateChanged -= EmployeesStateChanged;
		}

		private void EmployeesStateChanged () {
			UpdateState ();
		}

		public override void Remove () {
			// Unbinds from the static employee event so a removed slot stops updating.
			UnbindEvents ();
			base.Remove ();
		}

	}
}
