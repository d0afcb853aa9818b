/*
 * Base screen for car-settings panels. It locks the carSettings atlas for its lifetime and opens
 * an editing session on the selected car's settings. It also keeps a full-screen shade that is
 * shown on activation and hidden on deactivation. Leaving is refused while settings have unsaved
 * changes; instead a notification offers to reset them and escape. It can also start a drag test
 * drive with the selected car, keeping the result from the end of one run for the next.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Activty;
using DB.Race;
using DB.Race.Drag;
using DB.Race.Scripts.Drag.Quests;
using DB.Progress;
using DB.GUI.Controllers;
using DB.GUI.Garage.Settings;
using DB.Environments;

using Font = LanteTra.UI.Font;
using OwnerGarage = DB.GUI.Controllers.OwnerGarage;

namespace DB.GUI.Garage.Settings
{
	using Cars = DB.Cars;
	public class SettingsTB : Toolkit
	{
		Atlas sharedAtlas;
		Atlas settingsAtlas;
		public TileTextureRect background;


        public Cars.CarSettings activeSettings { private set; get; }

		public SettingsTB()
		{
			sharedAtlas = Atlas.Get("shared");
			// Locked here and unlocked in Remove; these two calls must stay paired.
			settingsAtlas = Atlas.LockTemporary("texture/gui/atlas/carSettings/", "carSettings");

            activeSettings = Cars.Car.selected.Setting_StartEdit();
		}

		/// <summary>
		/// Must run before Activation or Deactivation, because both call Show or Hide on
		/// background.
		/// </summary>
		protected void CreateShadeContent()
		{
			var background = sharedAtlas["screen.shader"];
			this.background = new TileTextureRect()
				.SetTexture(background.texture, background.uv, new Vector2(100, 70), Vector2.zero)
				.Style("width:100%;height:100%;z-index:10;color:#fffe;")
				.IgnoreEvents(true)
				.AppendToRoot()
				.SetName("Menu")
				.Hide() as TileTextureRect;

			// Puts the panel content above the shade, whose z-index is 10.
			container.zIndex = 20;
		}

		protected void CreateTitleLabel(string title)
		{
			new Label(new Unit(0.055f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(title, false)
				.Style("top:0.01sh;center:0px;width:0.7sh;")
				.AppendTo(container);
		}

		public override bool TryDeactivate()
		{
			// Returning false blocks leaving. The notification's action resets the settings and
			// then forces the escape.
			if(DB.Cars.Car.selected.settingsChanged)
			{
				new EscapeNotification(() => 
				{
					DB.Cars.Car.selected.Settings_Reset();
					LanteTra.Environment.current.Escape(true);
				});
				return false;
			}
			else
				return true;
		}

		public override void Activation(System.Action onComplited)
		{
			background.Show();
			if (OwnerGarage.current != null)
			{
				OwnerGarage.current.topBar.HideMiddle();
			}
			base.Activation(onComplited);
			// The callback is invoked here directly, right after the base call.
			onComplited();
		}

		public override void Deactivation(System.Action onComplited)
		{
			background.Hide();
			if (OwnerGarage.current != null)
			{
				OwnerGarage.current.topBar.ShowMiddle();
			}
			base.Deactivation(onComplited);
			onComplited();
		}

		public override bool StopRendering()
		{
			return true;
		}

		//Test Drive---------------------------------'
		const int TestDriveMaxMoney = int.MinValue;
        DB.Race.Scripts.Drag.Quests.TestDriveSpirit bestSpirit;

		protected void StartTestDrive()
		{
			Activity activity = new Activity();
			activity.raceDefinition = RaceDefinition.drag_402;
			activity.map = MapID.region_1_Docks;
			activity.winMoney = TestDriveMaxMoney;
			activity.onRaceEnded += RaceEnded;

			StartTestDrive(activity);
		}

		void StartTestDrive(Activity activity)
		{
			Drag_Quest quest = new Drag_Quest(activity);
			quest.raceMap = Map.Create(activity.map);

			TestDrive mode = new TestDrive(quest, true).SetTestinCar(Cars.Car.selected);
            // A result stored by TestDriveEnded in an earlier run is passed to SetSpirit for this
            // car.
            if (bestSpirit != null)
            {
                mode.SetSpirit(Cars.Car.selected, bestSpirit);
            }
			quest.dragScript = mode;
			DB.Environments.Race race = DB.Environments.Race.Create(quest);
			LanteTra.Environment.PushEnvironment(race);
            // Subscribed after the race environment is pushed. Each reported result replaces the
            // one kept before.
            mode.onEnding += TestDriveEnded;
        }

        void TestDriveEnded(TestDriveSpirit spirit)
        {
            bestSpirit = spirit;
        }

		void RaceEnded(bool win)
		{

		}

		public override void Remove()
		{
			base.Remove();
			Atlas.UnlockTemporary("carSettings");
		}
	}
}
