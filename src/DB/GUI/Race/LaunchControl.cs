/*
 * Launch button for drag races. Pressing it starts an expert or roll-on launch on the race's drag
 * script, chosen by race mode at construction, and lifting the finger ends it. Other modes attach
 * no handler.
 */
using UnityEngine;

using DB.Race.Drag;
// using DB.Assets; (no such namespace in this version)
using DB.GUI.Cameras;
using DB.GUI.Publics;

using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Race
{
	public class LaunchControl : Rect
	{
		#region variables

		TexturedRect botton;

		Drag_Base race;

		/// <summary>
		/// buisy blocks a second touch while one is held; reseted, set by Reset, makes the next
		/// release skip the End call.
		/// </summary>
		bool buisy, reseted;

		#endregion

		#region constructor

		public LaunchControl(Physic.Car.CarPhysic targetCar, Drag_Base race, Element parent)
		{
			Style("width:0.275sh;height:0.275sh;bottom:0.205sh;left:0.11sh;").SetName("LaunchControl").AppendTo(parent);

			Atlas atlas = Atlas.Get("race");

			botton = new TexturedRect()
				.SetSprite(atlas["controller.launch.base"], SpriteSetMode.textureAndSize)
				.AppendTo(this) as TexturedRect;


			this.race = race;
			switch (this.race.mode)
			{
				case DragRaceMode.expert: botton.OnFingerDown(FingerDownExpert); break;
				case DragRaceMode.rollon: botton.OnFingerDown(FingerDownRollon); break;
			}
		}

		void FingerDownExpert(Element sender, Event evnt)
		{
			if (buisy) return;
			// If the script refuses to begin, no state changes and no release handler is attached.
			if (!race.dragScript.BeginExpertLaunch()) return;

			buisy = true;
			reseted = false;
			// Subscribed per accepted touch, so each press gets its own release callback that
			// clears buisy.
			evnt.touchState.onEnded += delegate (FingerTouchState f)
			{
				buisy = false;
				if (!reseted)
					race.dragScript.EndExpertLaunch();
			};
		}

		void FingerDownRollon(Element sender, Event evnt)
		{
			if (buisy) return;
			if (!race.dragScript.BeginRollonLaunch()) return;

			buisy = true;
			reseted = false;
			evnt.touchState.onEnded += delegate (FingerTouchState f)
			{
				buisy = false;
				if (!reseted)
					race.dragScript.EndRollonLaunch();
			};
		}

		public LaunchControl Reset()
		{
			reseted = true;
			return this;
		}

		public override void Update()
		{
			base.Update();
		}

		#endregion

	}
}
