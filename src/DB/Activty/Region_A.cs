/*
 * Sets up the first region (base index 0), which is for class A cars. It sets reward money, two
 * random-activity slots, icon and slot screen positions, and loads "regions/region.1". It also
 * gives the base Region class the pools of race types and maps it uses for random activities. The
 * ladder start builds a drag race and pushes it on top of the current environment. A random expert
 * drag can instead be turned into a scripted quest race, which replaces the current environment
 * while the expert-mode feature still needs a reference.
 */
namespace DB.Activty
{
    using DB.Cars;
    using DB.Race;
    using System;
    using UnityEngine;

    public class Region_A : Region
    {
        /// <summary>
        /// Pool used while the ladder level is 2 or lower. It holds only quarter-mile drag.
        /// </summary>
        private RaceDefinition[] randomTypes_l3;
        /// <summary>
        /// Pool used from ladder level 3 up. Repeated entries are separate slots, so drag fills
        /// three of the five and expert fills two.
        /// </summary>
        private RaceDefinition[] randomTypes_ge3;
        /// <summary>
        /// Map pool for random activities. region_1_Illegal is listed twice, so it fills two of the
        /// three slots.
        /// </summary>
        private MapID[] randomMaps;

        public Region_A() : base(0)
        {
            this.randomRewardMoney = new RandomRewardData(350.0, 100.0);
            // Two random slots; the writes below fill positions 0 and 1.
            this.SetRandomActivityLength(2);
            base.ladderIconPosition = new Vector2(5.6f, 9.08f);
            base.bossIconPosition = new Vector2(9.76f, 18.1f);
            base.eventIconPosition = new Vector2(-3.66f, 18.33f);
            base.onlineIconPosition = new Vector2(-1f, 12.18f);
            base.randomActivityPositions[0] = new Vector2(-8.57f, 9.79f);
            base.randomActivityPositions[1] = new Vector2(3.77f, 17.56f);
            base.ParseDifiniction("regions/region.1");
            this.randomTypes_l3 = new RaceDefinition[] { RaceDefinition.drag_402};
            this.randomTypes_ge3 = new RaceDefinition[] { RaceDefinition.drag_402, RaceDefinition.drag_402, RaceDefinition.drag_402, RaceDefinition.expert_402, RaceDefinition.expert_402 };
            this.randomMaps = new MapID[] { MapID.region_1_Illegal, MapID.region_1_Illegal, MapID.region_1_Docks };
        }

        public override bool CheckCarAvailable(Car car, Activity targetActivity)
        {
            if (car.prefab.carClass == CarClass.A)
            {
                return true;
            }
            // Besides every class A car, the boss activity also accepts the car whose prefab model
            // is 4, whatever its class.
            if ((targetActivity is Activity_Boss) && (car.prefab.model == 4))
            {
                return true;
            }
            return false;
        }

        protected override MapID[] GetRandomActivityAvailableMap(Activity_Random activity)
        {
            return this.randomMaps;
        }

        protected override RaceDefinition[] RandomRaceTypes()
        {
            // For example, level 2 returns the drag-only pool, and level 3 returns the mixed pool.
            if (base.currentLadderLevel <= 2)
            {
                return this.randomTypes_l3;
            }
            return this.randomTypes_ge3;
        }

        public override void StartBossActivity(Activity_Boss activity, DB.Boosters.Booster[] boosters)
        {
            base.StartBossActivity(activity, boosters);
        }

        public override void StartLadderAcivity(Activity_Ladder activty, DB.Boosters.Booster[] boosters)
        {
            // Base setup runs first. Then a ladder race is built from the activity's map, ladder
            // drag script and chosen boosters, and pushed on top of the current environment.
            base.StartLadderAcivity(activty, boosters);
            DB.Race.Drag.Drag_Ladder ladder = new DB.Race.Drag.Drag_Ladder(activty, this);
            ladder.raceMap = Map.Create(activty.map);
            ladder.dragScript = new DB.Race.Scripts.Drag.Drag_Ladder(ladder);
            ladder.boosters = boosters;
            Environments.Race race = Environments.Race.Create(ladder);
            LanteTra.Environment.PushEnvironment(race);
        }

        public override void StartRandomAcivity(Activity_Random activty, DB.Boosters.Booster[] boosters)
        {
            RaceType type = activty.raceDefinition.type;
            if (type == RaceType.expert_drag)
            {
                // The quest branch is taken only for expert drag, and only while the expert-mode
                // feature still needs a reference. Otherwise control falls to the base start
                // below.
                if (DB.Progress.MetaData.GameMetaData.featureReference.NeedReference(DB.Progress.MetaData.GameFeature.race_expert_mode))
                {
                    // The quest uses a new Activity. It copies the opponent, opponent car, rewards
                    // and card randomness, but always races a quarter-mile expert drag on
                    // region_1_Illegal with the FirstExpert script. The boosters argument is not
                    // attached to this race.
                    Activity a = new Activity();

                    a.raceDefinition = new RaceDefinition(RaceType.expert_drag, RaceLength.quarter);
                    a.opponent = activty.opponent;
                    a.opponentCar = activty.opponentCar;
                    a.rewards = activty.rewards;
                    a.cardsAreRandom = activty.cardsAreRandom;

                    DB.Race.Drag.Drag_Quest questActivity = new DB.Race.Drag.Drag_Quest(a);
                    questActivity.raceMap = Map.Create(MapID.region_1_Illegal);
                    questActivity.dragScript = new DB.Race.Scripts.Drag.Quests.FirstExpert(questActivity);

                    // When the race ends, the expert-mode feature is marked referenced, whatever
                    // the win flag w is.
                    a.onRaceEnded += delegate (bool w)
                    {
                        DB.Progress.MetaData.GameMetaData.featureReference.SetRefereced(DB.Progress.MetaData.GameFeature.race_expert_mode);
                    };

                    // Fixed quest payout of 1000 money and 50 experience.
                    a.winMoney = 1000;
                    a.winExpa = 50;

                    DB.Environments.Race race = DB.Environments.Race.Create(questActivity);
                    // The race replaces the current environment instead of being pushed. The
                    // return skips the base random start.
                    LanteTra.Environment.ReplaceEnvironment(race);
                    return;
                }
            }
            base.StartRandomAcivity(activty, boosters);
        }
    }
}
