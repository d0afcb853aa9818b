/*
 * Sets up the fourth region (base index 3), which takes only class D cars. Several icon and slot
 * positions switch between two coordinate sets depending on whether the GUI aspect ratio is below
 * 1.4. The region has three random-activity slots. The base class draws race types from one
 * six-entry pool and asks GetRandomActivityAvailableMap for maps, which chooses by race type first
 * and then by length. Starting a ladder builds a drag ladder race and pushes it as a new
 * environment.
 */
namespace DB.Activty
{
    using DB.Cars;
    using DB.Race;
    using System;
    using UnityEngine;

    public class Region_D : Region
    {
        private RaceDefinition[] randomTypes;
        /// <summary>
        /// Maps for quarter-mile races, and the fallback for any length that has no case.
        /// </summary>
        private MapID[] quarterMaps;
        /// <summary>
        /// Maps for half-length races; only the mountain road.
        /// </summary>
        private MapID[] halfMaps;
        /// <summary>
        /// Maps for roll-on races of any length.
        /// </summary>
        private MapID[] rollonMaps;

        public Region_D() : base(3)
        {
            this.randomRewardMoney = new RandomRewardData(560.0, 160.0);
            // For example, an aspect ratio of 1.33 puts the ladder icon at x -254.9, while 1.78
            // puts it at -259.9. The y value stays at 19.
            this.ladderIconPosition = new Vector2(((LanteTra.UI.GUI.aspectRation < 1.4f) ? -254.9f : -259.9f), 19f);
            this.bossIconPosition = new Vector2(((LanteTra.UI.GUI.aspectRation < 1.4f) ? -248.31f : -250.31f), (LanteTra.UI.GUI.aspectRation < 1.4f) ? 15f : 17f);
            this.eventIconPosition = new Vector2(-237.5f, 9.5f);
            this.onlineIconPosition = new Vector2(-253.9f, 24f);
            // Three slots, filled at indices 0 to 2 below.
            this.SetRandomActivityLength(3);
            base.randomActivityPositions[0] = new Vector2(-245.5f, 22.8f);
            base.randomActivityPositions[1] = new Vector2(((LanteTra.UI.GUI.aspectRation < 1.4f) ? -261.2f : -266.2f), 19.9f);
            base.randomActivityPositions[2] = new Vector2(((LanteTra.UI.GUI.aspectRation < 1.4f) ? -236.6f : -233.6f), (LanteTra.UI.GUI.aspectRation < 1.4f) ? 18.4f : 16.4f);
            base.ParseDifiniction("regions/region.4");
            // rollon_402 is listed twice, so it fills two of the six slots.
            this.randomTypes = new RaceDefinition[] { RaceDefinition.drag_402, RaceDefinition.drag_804, RaceDefinition.expert_402, RaceDefinition.expert_804, RaceDefinition.rollon_402, RaceDefinition.rollon_402 };
            this.quarterMaps = new MapID[] { MapID.region_1_Illegal, MapID.region_1_Docks, MapID.region_2_MountinRoad };
            this.halfMaps = new MapID[] { MapID.region_2_MountinRoad };
            this.rollonMaps = new MapID[] { MapID.region_1_Illegal };
        }

        public override bool CheckCarAvailable(Car car, Activity targetActivity)
        {
            // No boss exception here: class D cars only, for every activity.
            return (car.prefab.carClass == CarClass.D);
        }

        protected override MapID[] GetRandomActivityAvailableMap(Activity_Random activity)
        {
            // Race type is checked before length, so a roll-on race always gets rollonMaps
            // whatever its length.
            if (activity.raceDefinition.type == RaceType.rollon_drag)
            {
                return this.rollonMaps;
            }
            switch (activity.raceDefinition.length)
            {
                case RaceLength.quarter:
                    return this.quarterMaps;

                case RaceLength.half:
                    return this.halfMaps;
            }
            // Any length other than quarter or half falls back to the quarter maps.
            return this.quarterMaps;
        }

        protected override RaceDefinition[] RandomRaceTypes()
        {
            return this.randomTypes;
        }

        public override void StartBossActivity(Activity_Boss activity, DB.Boosters.Booster[] boosters)
        {
            base.StartBossActivity(activity, boosters);
        }

        public override void StartLadderAcivity(Activity_Ladder activty, DB.Boosters.Booster[] boosters)
        {
            // Same sequence as the ladder start in Region_A: base setup, then a drag ladder race
            // pushed over the current environment.
            base.StartLadderAcivity(activty, boosters);
            DB.Race.Drag.Drag_Ladder ladder = new DB.Race.Drag.Drag_Ladder(activty, this);
            ladder.raceMap = Map.Create(activty.map);
            ladder.dragScript = new DB.Race.Scripts.Drag.Drag_Ladder(ladder);
            ladder.boosters = boosters;
            Environments.Race race = Environments.Race.Create(ladder);
            LanteTra.Environment.PushEnvironment(race);
        }
    }
}
