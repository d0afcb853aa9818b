/*
 * A quest step won by finishing a drag race as the winner in an owned car, tracking the race time.
 * It seeds the time on creation and updates it when a matching race ends.
 */
using System;

namespace DB.Progress.Quests.Steps.Race{
	public class DragWinTime : Timing{
		private QuestStep.RaceLengthFilter lengthFilter;

		public DragWinTime(Quest quest, float startTime, float targetTime, QuestStep.RaceLengthFilter lengthFilter, int skipPrice) : base(quest, startTime, targetTime, skipPrice){
			className = "DragWinTime";

			this.lengthFilter = lengthFilter;
			if (lengthFilter == QuestStep.RaceLengthFilter.half){
				// The target time is formatted as given, without scaling.
				name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragTimeHalf", targetTime);
			}else{
				name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragTime", targetTime);
			}
		}

		public override int realSkipPrice{
			get{
				return skipPrice;
			}
		}

		public override void AfterCreate(){
			base.AfterCreate();
			// Seed time: slot 5 of the selected car's drag time history, or 16.6 when no car is
			// selected.
			float refTime = 16.6f;
			if(Cars.Car.selected != null)
				refTime = Cars.Car.selected.historyDragTime[5];
			SetTime(refTime);
		}

		public override void BindEvents(){
			base.BindEvents();
			DB.Events.Manager.onRaceEnded += RaceEnded;
		}

		void RaceEnded(DB.Events.Race_Ending evnt){
			// Races in cars the player does not own are ignored, and only won drag races record a
			// time.
			if(DB.Cars.Car.IsOwned(evnt.race.playerControllMember.car.prefab.model) == false)
				return;
			if(evnt.race is DB.Race.Drag.Drag_Base && evnt.state.winner){
				SetTime(evnt.state.raceTime);
			}
		}

		public override void UnbindEvents(){
			base.UnbindEvents();
			DB.Events.Manager.onRaceEnded -= RaceEnded;
		}
	}
}
