/*
 * A hidden training quest that walks the player through a first car upgrade, keeping a persisted
 * phase: 1 on creation, and 10 after any upgrade-installed event. In phase 1, garage scene-ready
 * disables the main-menu buttons and plays the intro dialog. Toolkit changes then move a shared
 * hint from the upgrade button to the tuning icon. Opening the tuning tree plays a tree dialog and
 * pins a hint on the first ready upgrade. Selecting that upgrade dims the screen with explanatory
 * notes and pushes an escape action until an installation happens. In phase 10, the ending dialog
 * runs, and closing it completes the quest, which sets unlock flags and adds a 500-gold shop
 * action.
 */
using DB.Events;
using System;
using DB.Progress.Quests;
using DB.GUI;
using LanteTra.Common;
using UnityEngine;
using DB.GUI.Garage.Tuning;
using DB.GUI.Garage.Cars;
using DB.Players.Profiles;
using System.Collections.Generic;
using System.Text;
using LanteTra.UI;
using LanteTra.UI.Animations;
using DB.GUI.Tutorial;
using Environment = LanteTra.Environment;

namespace DB.Progress.Quests.Training
{
	public class Tuning : HiddenQuest
	{
		public Tuning() : base(QuestID.training_Tuning) { }

		int phase;
		/// <summary>
		/// A saved quest restores its phase from JSON here, while a new one gets phase 1 in
		/// AfterCreate.
		/// </summary>
		public override void ParceJSON(Dictionary<string, object> json) {
			base.ParceJSON(json);
			phase = json.GetInt("phase");
		}

		protected override void ToJSON(StringBuilder stream) {
			base.ToJSON(stream);
			// The phase is written after the base fields, with a leading comma, as another member
			// of the same object.
			stream.Append(",\"phase\":").Append(phase);
		}

		public override void AfterCreate() {
			base.AfterCreate();
			phase = 1;
		}

		public override void Init() {
			base.Init();

			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onGarageToolkitChanged += OnToolkitChanged;
			Manager.onCarUpgradeInstalled += OnCarUpgradeIntalled;
			Manager.onEnvironmentTransition += EnvironmantsTransaction;
		}

		void EnvironmantsTransaction(Environment_Transition evnt) {
			// The race-exit target is replaced only while the tutorial is still in phase 1.
			if(phase == 1 && evnt.from is Environments.Race)
				evnt.ReplaceTagretEnvironment(null);
		}

		void OnEnvironmentStateChanged(Environment_StateChanged evnt) {
			if(evnt.environment is Environments.OwnerGarage && evnt.state == LanteTra.Environment_State.sceneReady) {
				if(phase == 1) {
					GUI.Garage.GarageMainMenu.current.EnableButtons(false, false, false, false, false, false, false);
					InitDialogs();
				}
				// If an upgrade was installed but the quest was not completed, every garage
				// scene-ready replays the ending dialog.
				if(phase == 10)
					InitEndingDialogs();
			}
		}

		void OnToolkitChanged(Garage_ToolkitChanged evnt) {
			if(evnt.toolkit is DB.GUI.Garage.GarageMainMenu) {
				// dialogsStage is set only when the intro dialog closes and is not persisted.
				// Until then, returning to the main menu shows no hint.
				if(dialogsStage >= 1) {
					if(phase == 10)
						InitEndingDialogs();
					else ShowUpgradeInfo();
				}
				return;
			} else if(evnt.toolkit is DB.GUI.Garage.Menu_Car) {
				ShowTuningInfo();
				return;
			} else if(evnt.toolkit is DB.GUI.Garage.Tuning.MenuTuningTree) {
				// This keeps at least one tank resource available for the tutorial upgrade: a
				// count of 0 becomes 1, and a count of 3 is left unchanged.
				var resouce = Resource.GetResource(ResourceID.tank);
				if(resouce.count < 1)
					resouce.AddCount(1, ResourceSource.quest);

				var menu = evnt.toolkit as MenuTuningTree;
				tuningTree = menu.iconHolder.treeElements;
				// In phase 10 no selection handler is attached, so the dimmed overlay cannot
				// appear again.
				if(phase != 10)
					menu.onElementSelect += TuningElementSelected;
				tuningTreeToolkit = menu;
				TutingTreeOpened();
				return;
			}
		}

		DialogWindow dialogWindow;
		void InitDialogs() {
			var time = Time.realtimeSinceStartup;
			// The intro starts no sooner than 0.6 s after this call; the ending and tree dialogs
			// below use 0.2 s and 0.3 s.
			dialogWindow = new DialogWindow("training/training.tuning.intro", () => {
				var delay = 0.6f - (Time.realtimeSinceStartup - time);
				dialogWindow.BindEvents(DialogClosed);
				if(delay <= 0)
					dialogWindow.Start();
				else new LanteTra.Timer(delay, dialogWindow.Start, "Training_Tuning.dialog_N1");
			});
		}

		void InitEndingDialogs() {
			var time = Time.realtimeSinceStartup;
			dialogWindow = new DialogWindow("training/training.tuning.ending", () => {
				var delay = 0.2f - (Time.realtimeSinceStartup - time);
				dialogWindow.BindEvents(_ => {
					Complite();
				});
				if(delay <= 0)
					dialogWindow.Start();
				else new LanteTra.Timer(delay, dialogWindow.Start, "Training_Tuning.dialog_N2");
			});
		}

		int dialogsStage;
		void DialogClosed(int exitCode) {
			GUI.Garage.GarageMainMenu.current.EnableButtons(false, true, false, false, false, false, false);
			dialogsStage = 1;
			ShowUpgradeInfo();
		}

		InfoWindow infoWindow;
		void ShowUpgradeInfo() {
			// In phase 10 the hint methods return early, so only the ending dialog guides the
			// player.
			if(phase == 10) return;
			if(infoWindow != null)
				infoWindow.Animate(0.33f, new Bottom(0.23f), new Center(-0.39f));
			else {
				infoWindow = new InfoWindow();
				infoWindow.Style("bottom:0.23sh;center:-0.39sh;");
			}
			infoWindow.SetText(LanteTra.Localization.GetString("training.tuning.tapBottomIcon"), 0.7f);
			infoWindow.SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation();
		}

		void ShowTuningInfo() {
			// Screens with an aspect ratio under 1.4 use a -0.465sh offset; wider screens use
			// -0.475sh.
			float centerOffset = LanteTra.UI.GUI.aspectRation < 1.4f ? -0.465f : -0.475f;
			if(phase == 10) return;
			if(infoWindow != null)
				infoWindow.Animate(0.33f, new Bottom(0.40f), new Center(centerOffset));
			else {
				infoWindow = new InfoWindow();
				infoWindow.Style("bottom:0.40sh;center:{0}sh;".format(centerOffset));
			}
			infoWindow.SetText(LanteTra.Localization.GetString("training.tuning.tapTuningIcon"), 0.7f);
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation();
		}

		TreeElement[] tuningTree;
		MenuTuningTree tuningTreeToolkit;
		void TutingTreeOpened() {
			if(phase == 10) return;
			if(infoWindow != null) {
				// The garage hint is removed and cleared, so the next ShowUpgradeInfo or
				// ShowTuningInfo creates a new one.
				infoWindow.Remove();
				infoWindow = null;
			}
			// The tree dialog plays only once per quest instance; later openings go straight to
			// the tree hint.
			if(secondDialogInited)
				ShowTunigTreeInfo();
			else {
				var time = Time.realtimeSinceStartup;
				secondDialogInited = true;
				dialogWindow = new DialogWindow("training/training.tuning.tree", () => {
					var delay = 0.3f - (Time.realtimeSinceStartup - time);
					dialogWindow.BindEvents(DialogTreeClosed);
					if(delay <= 0)
						dialogWindow.Start();
					else new LanteTra.Timer(delay, dialogWindow.Start, "Training_Tuning.dialog_N3");
				});
			}
		}

		bool secondDialogInited;
		void DialogTreeClosed(int exitCode) {
			ShowTunigTreeInfo();
		}

		InfoWindow treeInfoWindow;
		int targetUpgradeID;
		void ShowTunigTreeInfo() {
			// The hint goes on the first non-null tree element whose upgrade passes CheckReady,
			// and that upgrade's id becomes the selection target. If no element qualifies, no hint
			// is shown and the target id is not updated.
			if(phase >= 2) return;
			for(int i = 0; i < tuningTree.Length; i++) {
				var element = tuningTree[i];
				if(element != null && element.upgrade.CheckReady()) {
					targetUpgradeID = element.upgrade.id;
					treeInfoWindow = new InfoWindow();
					// The style and outer node are set before the hint is attached to the
					// element's icon.
					treeInfoWindow.Style("bottom:-0.20sh;center:-0px;").SetOuter(LanteTra.UI.GUI.active.rootNode);
					treeInfoWindow.SetText(LanteTra.Localization.GetString("training.tuning.tapTreeElement"), 0.7f);
					treeInfoWindow.SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation();
					treeInfoWindow.AppendTo(element.icon);
					break;
				}
			}
		}

		TexturedRect blockBackground;
		void TuningElementSelected(Cars.UpgradeDesc upgrade) {
			// Selecting any other upgrade is ignored, and the handler stays attached.
			if(targetUpgradeID != upgrade.id) return;

			// Unsubscribing at this point means the overlay below is built only once.
			tuningTreeToolkit.onElementSelect -= TuningElementSelected;
			if(treeInfoWindow != null) {
				treeInfoWindow.Remove();
				treeInfoWindow = null;
			}

			// A full-screen rect at z-index 24 fades over 0.3 s to black at 0.8 alpha, and the
			// three notes are placed on it.
			blockBackground = new TexturedRect()
				.Style("width:100%;height:100%;color:#0000;z-index:24;")
				.Animate(0.3f, new LanteTra.UI.Animations.Color(0, 0, 0, 0.8f))
				.AppendToRoot() as TexturedRect;

			var info = new InfoWindow();
			info.SetText(LanteTra.Localization.GetString("training.tuning.upgradewInfo"), 0.7f);
			info.Style("top:0.26sh;center:0px;")
				.AppendTo(blockBackground);

			info = new InfoWindow();
			info.SetText(LanteTra.Localization.GetString("training.tuning.resourcesList"), 0.7f);
			info.Style("bottom:0.2sh;center:-0.4sh;").AppendTo(blockBackground);
			// On screens with an aspect ratio under 1.4, the resources note moves from -0.4sh to
			// -0.32sh.
			if(LanteTra.UI.GUI.aspectRation < 1.4f)
				info.center = new LanteTra.UI.Unit(-0.32f, LanteTra.UI.SUnit.screenHeight);

			info = new InfoWindow();
			info.SetText(LanteTra.Localization.GetString("training.tuning.button"), 0.7f);
			info.SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation()
				.Style("bottom:0.2sh;center:0.34sh;").AppendTo(blockBackground);

			// This escape action stays pushed until OnCarUpgradeIntalled pops it along with the
			// overlay.
			Environment.current.PushEscapeAction(() => false);
		}

		void OnCarUpgradeIntalled(Cars_UpgradeInstalled evnt) {
			// An upgrade-installed event pops the escape action and removes the overlay when the overlay exists.
			if(blockBackground != null) {
				Environment.current.PopEscapeAction();

				blockBackground.Remove();
				blockBackground = null;
			}

			// Any upgrade installation moves the quest to phase 10, whether or not the overlay was
			// shown.
			phase = 10;
		}

		public override void Complite() {
			// Three partition flags are set and the main-menu buttons refreshed, then the gold
			// shop action and milestone are added, all before base.Complite runs.
			GameProgress.SetFlag(ProgressFlag.partition_available_upgrade);

			GameProgress.SetFlag(ProgressFlag.partition_available_online);
			GUI.Garage.GarageMainMenu.current.EnableAvailableButton();

			GameProgress.SetFlag(ProgressFlag.partition_available_upgrade_styling);

			PremiumShop.Actions.ShopAction.AddAction(new PremiumShop.Actions.Shop.Stock.Gold_500());

			Progress.MetaData.GameMetaData.milestones.Reach("First Tuning Complited");
			base.Complite();
		}

		protected override void Remove() {
			base.Remove();

			// All four handlers subscribed in Init are removed here.
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onGarageToolkitChanged -= OnToolkitChanged;
			Manager.onCarUpgradeInstalled -= OnCarUpgradeIntalled;
			Manager.onEnvironmentTransition -= EnvironmantsTransaction;
		}
	}
}
