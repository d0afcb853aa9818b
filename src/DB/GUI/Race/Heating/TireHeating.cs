/*
 * Runs the GUI side of the tire-heating phase. The constructor creates the dial, throttle control,
 * per-frame updater and skip button, and subscribes to the heating state's completion. Update
 * raises a ProgressNotification at each new 25% step of maximumProgress. On completion these are
 * torn down, the race gets the result and a result notification appears. Then, unless
 * blockAutomateEnding is set, the car is detached and the screen faded before the race ends
 * heating.
 */
using System.Collections.Generic;

using UnityEngine;
using DB.Physic.Car;
using DB.Race.Drag;
using LanteTra.UI;
using DB.GUI.Race.Notification;
using DB.GUI.Cameras;
// using DB.GUI.Race.Statistic; (no such namespace in this version)
using LanteTra;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.Heating
{
	public class TireHeating
	{
		#region variables

		Physic.Car.TireHeating heatState;

		public ThrottleControl throttle { get; private set; }

		readonly Drag_Base race;

		int progress;

		Indicator indicator;

		UpdatableObject updater;

		BurnOut camera;

		public static TireHeating current { get; private set; }

		bool removed;

		SkipButton skipButton;

		public LanteTra.UI.Element fadeRect;

		/// <summary>
		/// When set, HeatingComplited doesn't start DetachCarAndFadeScreen, and that sequence's
		/// last step skips Remove while still calling race.EndHeating.
		/// </summary>
		public bool blockAutomateEnding;

		#endregion

		#region Constructors

		public TireHeating(Drag_Base race, Physic.Car.TireHeating heatState, BurnOut camera)
		{
			this.heatState = heatState;
			this.race = race;
			this.camera = camera;

			indicator = new Indicator(this.heatState);

			heatState.onComplited += HeatingComplited;
			throttle = new ThrottleControl(ThrottleChanged, race.environment.gui.rootNode);

			(updater = new UpdatableObject(Update)).Enable();
			skipButton = new SkipButton(heatState);


			current = this;
		}

		#endregion

		#region public methods

		public void HideSkipButton()
		{
			skipButton.Hide();
		}

		#endregion

		#region private methods

		void ThrottleChanged(float throttle)
		{
			heatState.throttle = throttle;
		}

		void HeatingComplited(float progress)
		{
			ProgressNotification.RemoveCorrent();
			throttle.Remove();
			indicator.Remove();
			updater.Disable();
			skipButton.Remove();

			race.HeatingComplited(progress);

			new Notification.ProgressResult(progress);

			if (blockAutomateEnding) return;
			DetachCarAndFadeScreen();
		}

		public void DetachCarAndFadeScreen()
		{
			// Three steps run in order: detach the car and fix the camera, fade in a black
			// full-screen rect unless already removed, then end heating.
			new ActionSequence(15)
				.Add(1.0f, () => { heatState.DetachCar(); camera.cametaFixed = true; })
				.Add(0.8f, delegate { if (!removed) fadeRect = new TexturedRect().Style("width:100%;height:100%;color:#0000;z-index:50;").Animate(0.9f, new Animations.Color(Color.black)).AppendToRoot(); })
				.Add(0.9f, delegate { if (!blockAutomateEnding) Remove();  race.EndHeating(); });
		}

		void Update(float dT)
		{
			// Counts quarter steps: maximumProgress 0.6 gives 2, so a notification reading 50
			// fires once the count passes the last shown value; a jump over several steps shows
			// only the newest.
			int progressPercent = (int)(heatState.maximumProgress / 0.25f);
			if (progressPercent > progress)
			{
				progress = progressPercent;
				new ProgressNotification(progress * 25);
			}
		}

		#endregion

		public void Remove()
		{
			removed = true;
			current = null;

			if(fadeRect != null)
			{
				fadeRect.Remove();
				fadeRect = null;
			}
		}
	}
}
