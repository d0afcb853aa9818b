/*
 * A concrete drag race environment that adds no per-frame behaviour to Race, plus a helper that
 * launches a test drive of a given car.
 */
using DB.Activty;
using DB.Race;
using DB.Race.Drag;
using DB.Race.Scripts.Drag.Quests;
using System;

namespace DB.Environments.Races
{
    public class Drag : Race
    {
        public Drag(DB.Race.Race race) : base(race)
        {
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Builds a drag_402 activity on the docks map and wraps it in a quest race whose drag
        /// script is a TestDrive of the car. It then pushes the resulting environment. onEnded runs
        /// whenever the activity reports the race ended, whatever the result.
        /// </summary>
        public static void StartTestdrive(Cars.Car testingCar, Action onEnded)
        {
            Activity instance = new Activity();
            instance.raceDefinition = RaceDefinition.drag_402;
            instance.map = MapID.region_1_Docks;
            instance.winMoney = int.MinValue;
            instance.onRaceEnded += (bool r) =>
            {
                if (onEnded != null)
                    onEnded();
            };

            Drag_Quest race = new Drag_Quest(instance);
            race.raceMap = Map.Create(instance.map);
            race.dragScript = new TestDrive(race, false).SetTestinCar(testingCar);
            Race env = Race.Create(race);
            PushEnvironment(env);
        }
    }
}
