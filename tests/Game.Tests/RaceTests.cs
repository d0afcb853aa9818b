using System.Collections.Generic;
using DB.Progress;
using DB.Race;
using UnityEngine;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class RaceTests
	{
		/// <summary>
		/// A new profile's career race played by taps on the race screen, as a person plays it: the
		/// dialogs' buttons, the pedal following the heating gauge, the pedal held in the classic start,
		/// the gear lever and the nitro button when the coaching slows time; the race runs to its end
		/// scenes and the garage follows.
		/// </summary>
		[Fact]
		public void CareerRaceRunsOnTheTapsToTheGarage()
		{
			var host = GameRun.AtProfileSelect();
			GameRun.ForgetLocalProfile();
			GameRun.Tap(GameRun.Find("LocalSaveButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Race, 60));

			var seen = new HashSet<RaceState>();
			// The pedal of the start stands where the heating's stood (the same control).
			Vector2 pedalAt = Vector2.zero;
			for (int i = 0; i < 9000 && !(Environment.current is DB.Environments.OwnerGarage); i++)
			{
				var race = DB.Race.Race.currentRace as DB.Race.Drag.Drag_Base;
				if (race != null)
					seen.Add(race.state);
				GameObject button = GameRun.Find("ActionButton");
				GameObject pedal = GameRun.Find("ThrottleControl ThrottleControl");
				GameObject lever = GameRun.Find("GearboxController_big_2 gearbox_controller_big");
				GameObject nitro = GameRun.Find("NitroController Nitro controller");
				var heatingGUI = DB.GUI.Race.Heating.TireHeating.current;
				if (heatingGUI != null)
					pedalAt = Center(heatingGUI.throttle);
				float timeScale = Environment.current.timeScale;
				if (button != null)
					GameRun.Tap(button);
				else if (race != null && race.state == RaceState.tireHeating && pedal != null && heatingGUI != null)
				{
					bool pressed = heatingGUI.throttle.throttle > 0.5f;
					if (pressed != (race.heating.currentRatio < race.heating.optimalRation))
						host.Tap(pedalAt.x, pedalAt.y);
					else
						host.Frame();
				}
				else if (race != null && race.state == RaceState.classicStartProcess && pedal != null && race.playerControllMember.physic.control.throttle < 0.5f)
					host.Tap(pedalAt.x, pedalAt.y);
				else if (race != null && race.state == RaceState.inProgress && nitro != null && timeScale < 0.1f)
					GameRun.Tap(nitro.transform.GetChild(0).gameObject);
				else if (race != null && race.state == RaceState.inProgress && lever != null && timeScale < 0.5f)
				{
					// The lever's box is the screen's height, as wide as its handle; tapped low, below
					// the coaching's window.
					Rect handle = Player.Host.ScreenRect(lever.transform.GetChild(0).gameObject).Value;
					host.Tap(handle.center.x, Player.Host.ScreenHeight / 5);
				}
				else
					host.Frame();
			}

			Assert.IsType<DB.Environments.OwnerGarage>(Environment.current);
			Assert.Superset(new HashSet<RaceState> { RaceState.tireHeating, RaceState.classicStartProcess, RaceState.inProgress, RaceState.script_2, RaceState.script_3 }, seen);
			// The quest completes on the race's end: the career is begun.
			Assert.True(GameProgress.GetFlag(ProgressFlag.careerStarted));
		}

		/// <summary>The middle of a laid out element in screen pixels (origin bottom-left).</summary>
		static Vector2 Center(LanteTra.UI.Element element)
		{
			return new Vector2(element.v2Position.x + element.v2Size.x / 2, Player.Host.ScreenHeight - (element.v2Position.y + element.v2Size.y / 2));
		}
	}
}
