/*
 * A hidden training quest that leads the player through learning a first character perk in the
 * owner garage. Progress is held only in memory: skillLerned is derived from spent perk points on
 * Init, and two flags record which dialogs were shown. On garage scene-ready, the quest either
 * prepares the ending dialog or builds the intro dialog chain. Toolkit changes then move one
 * shared InfoWindow hint from the character button to the skills icon and on to the skill-up spot.
 * Learning a perk removes the hint and, after one second, runs the ending dialog. Closing that
 * dialog unlocks the character partition, completes the quest and records a milestone.
 */
using DB.Events;
using DB.Activty;
using System;
using DB.Progress.Quests;
using DB.PremiumShop.Actions;
using DB.Events.BossDialogueSystem;
using DB.Events.Parts;
using DB.GUI;
// using DB.Localization; (no such namespace in this version)
using DB.View.Parse;
// using DB.GUI.Scripts; (no such namespace in this version)
using LanteTra.Common;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using DB.GUI.Garage.Tuning;
using DB.Cars.Tunings;
using DB.GUI.Garage.Perks;
using DB.Cars.Upgrades;
using DB.GUI.Garage.Cars;
using DB.Players.Profiles;
using System.Collections.Generic;
using System.Text;
using DB.GUI.Tutorial;
// using DB.GUI.Configuration.Graphics; (no such namespace in this version)
using DB.GUI.Startup;
using DB.GUI.Servers;
using DB.GUI.Shortcuts;
using DB.View;
using LanteTra.Communication;
using DB.GUI.Negotiation;
using Environment = LanteTra.Environment;

namespace DB.Progress.Quests.Training
{
	public class LevelUp : HiddenQuest
	{

		public LevelUp() : base(QuestID.training_LevelUp) {
		}

		bool skillLerned;
		GUI.Garage.Perks.MenuPerks perkTool;

		public override void Init() {
			base.Init();

			// Any perk point already spent counts as learned. In that case the next garage
			// scene-ready only prepares the ending dialog and skips the hints.
			skillLerned = Perk.GetUsedPoints() > 0;
			Events.Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Events.Manager.onGarageToolkitChanged += OnToolkitChanged;
			Events.Manager.onCharacterPerkLerned += OnPerkLerned;
			Events.Manager.onEnvironmentTransition += EnvironmantsTransaction;
		}

		void OnPerkLerned(Character_Perk_Lerned evnt) {
			skillLerned = true;
			infoWindow.RemoveInfo();
			// ShowRevardWindow uses dialog_Ending, which is created either by the InitDialogs
			// chain or by the learned branch on garage ready.
			new LanteTra.Timer(1, ShowRevardWindow, "Training_LevelUp.OnPerkLerned");
		}

		void OnToolkitChanged(Garage_ToolkitChanged evnt) {
			// Once a perk is learned, toolkit changes no longer move the hint.
			if(skillLerned)
				return;

			if(evnt.toolkit is GUI.Garage.GarageMainMenu) {
				// Back on the main menu, the hint is only reshown after the intro has closed;
				// before that, Dialog_Intro_Closed shows it.
				if(dialogShowed_Intro) {
					ShowCharacterHelp();
				}
				return;
			}

			if(evnt.toolkit is GUI.Garage.Menu_Character) {
				var garage = evnt.toolkit as GUI.Garage.Menu_Character;
				garage.TrainBlockCharacter();
				ShowSkillMenuHelp();
				return;
			}
			if(evnt.toolkit is GUI.Garage.Perks.MenuPerks) {
				// On the first visit to the perks menu, the hint is hidden while the skill dialog
				// plays, and Dialog_Skill_Closed then shows it at the skill-up spot. Later visits
				// move the hint there directly.
				if(!dialogShowed_Skill) {
					infoWindow.Hide();
					dialog_Skill.BindEvents(Dialog_Skill_Closed);
					dialog_Skill.Start();
					dialogShowed_Skill = true;
				} else ShowSkillDescriptionHelp();
				// The perks menu is kept so ShowRevardWindow can unblock it after the reward.
				perkTool = evnt.toolkit as GUI.Garage.Perks.MenuPerks;
				perkTool.BlockForTraining();
				return;
			}
		}

		DialogWindow dialog_Intro, dialog_Skill, dialog_Ending;
		bool dialogShowed_Intro, dialogShowed_Skill;
		bool dialogsInited;
		void OnEnvironmentStateChanged(Environment_StateChanged evnt) {
			if(evnt.environment is Environments.OwnerGarage && evnt.state == LanteTra.Environment_State.sceneReady) {
				if(skillLerned)
					dialog_Ending = new DialogWindow("training/firstLevelUp.End", () => {
						new LanteTra.Timer(1, ShowRevardWindow, "Training_LevelUp.OnEnvironmentStateChanged");
					});
				else {
					// All seven main-menu buttons are disabled. The help methods later re-enable
					// only the first one.
					GUI.Garage.GarageMainMenu.current.EnableButtons(false, false, false, false, false, false, false);
					// The dialogs are built once per quest instance. Later garage returns only
					// reshow the character hint.
					if(!dialogsInited) {
						InitDialogs();
					} else ShowCharacterHelp();
				}
			}
		}

		void EnvironmantsTransaction(Environment_Transition evnt) {
			if(evnt.from is Environments.Race)
				evnt.ReplaceTagretEnvironment(null);
		}


		void ShowRevardWindow() {
			dialog_Ending.BindEvents(_ => {
				GameProgress.SetFlag(ProgressFlag.partition_available_character);
				GUI.Garage.GarageMainMenu.current.EnableAvailableButton();

				Complite();
				Progress.MetaData.GameMetaData.milestones.Reach("First Skill Learned");
				// perkTool stays null if the perks menu was never opened in this session, for
				// example when the perk was learned before Init.
				if(perkTool != null)
					perkTool.Unblock();
			});
			dialog_Ending.Start();
		}

		/// <summary>
		/// Each DialogWindow callback constructs the next one, and the intro is bound and started
		/// only from the innermost callback. This means all three dialogs exist before any plays.
		/// The intro starts no sooner than 0.6 s after this call: if loading took 0.25 s, a timer
		/// waits the remaining 0.35 s; if it took 0.8 s, the intro starts at once.
		/// </summary>
		void InitDialogs() {
			dialogsInited = true;

			var time = Time.realtimeSinceStartup;
			dialog_Intro = new DialogWindow("training/firstLevelUp.intro", () => {
				dialog_Skill = new DialogWindow("training/firstLevelUp.LernSkill", () => {
					dialog_Ending = new DialogWindow("training/firstLevelUp.End", () => {
						var delay = 0.6f - (Time.realtimeSinceStartup - time);
						dialog_Intro.BindEvents(Dialog_Intro_Closed);
						if(delay <= 0)
							dialog_Intro.Start();
						else new LanteTra.Timer(delay, dialog_Intro.Start, "Training_LevelUp.InitDialogs");
					});
				});
			});
		}

		InfoWindow infoWindow;
		void ShowCharacterHelp() {
			// Screens with an aspect ratio under 1.4 place the hint at -0.475sh with the arrow at
			// its beginning; wider screens use -0.565sh with the arrow in the middle.
			float centerOffset = LanteTra.UI.GUI.aspectRation < 1.4f ? -0.475f : -0.565f;
			ArrowPosition arrowPos = LanteTra.UI.GUI.aspectRation < 1.4f ? ArrowPosition.begin : ArrowPosition.middle;
			// An existing hint is animated to its new place over 0.33 s rather than created again; one
			// removed with an earlier garage's screen is created again.
			if(infoWindow != null && !infoWindow.removed)
				infoWindow.Animate(0.33f, new Bottom(0.25f), new Center(centerOffset));
			else infoWindow = new InfoWindow();
			infoWindow.SetText(LanteTra.Localization.GetString("training.levelup.tapBottomIcon"), 0.7f);
			infoWindow.Style("bottom:0.25sh;center:{0}sh;".format(centerOffset));
			infoWindow.SetArrow(ArrowSide.bottom, arrowPos).StartArrawAnimation();

			// Only the first main-menu button stays enabled, so the hint's target is the only way
			// forward.
			GUI.Garage.GarageMainMenu.current.EnableButtons(true, false, false, false, false, false, false);
		}

		void ShowSkillMenuHelp() {
			float centerOffset = LanteTra.UI.GUI.aspectRation < 1.4f ? -0.43f : -0.57f;
			ArrowPosition arrowPos = LanteTra.UI.GUI.aspectRation < 1.4f ? ArrowPosition.begin : ArrowPosition.middle;
			if(infoWindow != null)
				infoWindow.Animate(0.33f, new Top(0.5f), new Center(centerOffset));
			else {
				infoWindow = new InfoWindow();
				infoWindow.Style("top:0.50sh;center:{0}sh;".format(centerOffset));
			}
			infoWindow.SetText(LanteTra.Localization.GetString("training.levelup.tapSkillsIcon"), 0.7f);
			infoWindow.SetArrow(ArrowSide.top, arrowPos).StartArrawAnimation();

			GUI.Garage.GarageMainMenu.current.EnableButtons(true, false, false, false, false, false, false);
		}

		/// <summary>
		/// This relies on infoWindow having been created by an earlier help step in the garage.
		/// </summary>
		void ShowSkillDescriptionHelp() {
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.end);
			infoWindow.SetText(LanteTra.Localization.GetString("training.levelup.tapSkillsUp"), 0.7f);
			infoWindow.Animate(0.33f, new Top(0.38f), new Right(0.06f));
		}

		void Dialog_Intro_Closed(int exitCode) {
			dialogShowed_Intro = true;
			ShowCharacterHelp();
		}

		void Dialog_Skill_Closed(int exitCode) {
			infoWindow.SetText(LanteTra.Localization.GetString("training.levelup.tapSkillsUp"), 0.7f).Show();
			// The position is set directly rather than animated, because the hint was hidden while
			// the skill dialog played.
			infoWindow.style = "right:0.06sh;top:0.38sh;";
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.end);
		}

		protected override void Remove() {
			base.Remove();

			Events.Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Events.Manager.onGarageToolkitChanged -= OnToolkitChanged;
			Events.Manager.onCharacterPerkLerned -= OnPerkLerned;
			Events.Manager.onEnvironmentTransition -= EnvironmantsTransaction;
		}
	}
}
