/*
 * A quest step won by finishing a drag race as the winner in an owned car, where progress is the
 * speed reported at the end of the race. It stores the length filter and uses it to pick the name
 * text.
 */
using System;

namespace DB.Progress.Quests.Steps.Race{
	public class DragSpeed : Timing{
		private QuestStep.RaceLengthFilter lengthFilter;

		public DragSpeed(Quest quest, float startSpeed, float targetSpeed, QuestStep.RaceLengthFilter lengthFilter, int skipPrice) : base(quest, startSpeed, targetSpeed, skipPrice){
			className = "DragSpeed";

			this.lengthFilter = lengthFilter;

			// Scaled by 3.6 and rounded to the nearest integer; for example, 25 becomes 90.5,
			// which truncates to 90.
			int value = (int) (targetSpeed * 3.6 + 0.5);
			if(lengthFilter == QuestStep.RaceLengthFilter.half){
				name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragSpeedHalf", value);
			}else{
				name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragSpeed", value);
			}
		}

		public override string prorgessString{
			get{
				// Best speed shown with the same scaling and rounding as the name.
				return GetProgressString_Current((int) (bestTime * 3.6f + 0.5f));
			}
		}

		public override int realSkipPrice{
			get{
				return skipPrice;
			}
		}

		public override void BindEvents(){
			base.BindEvents();
			DB.Events.Manager.onRaceEnded += RaceEnded;
		}

		void RaceEnded(DB.Events.Race_Ending evnt){
			if(DB.Cars.Car.IsOwned(evnt.race.playerControllMember.car.prefab.model) == false)
				return;
			if(evnt.race is DB.Race.Drag.Drag_Base && evnt.state.winner){
				SetTime(evnt.state.speed);
			}
		}

		public override void UnbindEvents(){
			base.UnbindEvents();
			DB.Events.Manager.onRaceEnded -= RaceEnded;
		}
	}
}
