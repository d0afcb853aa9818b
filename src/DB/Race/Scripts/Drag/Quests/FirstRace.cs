/*
 * Scripted first drag race with fixed player and opponent cars from resources, a handled script
 * camera and a power multiplier on the opponent. Entry sets script_1 and, two seconds later,
 * starts the intro dialog, whose close starts both cars' effect systems and the heating. At the
 * finish a player with a lower raceTime wins; otherwise the opponent's bonus shrinks by 20%, the
 * state moves to script_2 and the race restarts, the first loss through the retry dialog and later
 * ones behind a fade.
 */
using DB.GUI;
using DB.Physic.Car.Modificators;
using DB.Race.Scripts.Drag.Quests.RaceEndings;
using LanteTra.UI;
using LanteTra.UWF;
using UnityEngine;

using Timer = LanteTra.Timer;
using CarDefenition = DB.Cars.CarDefenition;
using Car = DB.Cars.Car;

namespace DB.Race.Scripts.Drag.Quests
{
    public class FirstRace : _Base
    {
        private enum TestingVariant
        {
            ToyotaGT86,
            Charger,
        }

        /// <summary>
        /// Chooses the car resources: Charger uses the _v2 player and opponent definitions.
        /// </summary>
        TestingVariant testingVariant = TestingVariant.Charger;

        DialogWindow dialog_Init;
        DialogWindow dialog_Retry;
        DB.GUI.Cameras.Handled scriptCamera;

        PowerMultyplicator opponentPowerBonus;

        /// <summary>
        /// Losses so far; a win reports tryCount + 1 as its attempt number.
        /// </summary>
        int tryCount;
        public FirstRace(DB.Race.Drag.Drag_Quest race) : base(race){}



        public override void LoadResource(System.Action compliteCB)
        {
            // The retry dialog is created inside the intro dialog's callback, and compliteCB runs
            // only from the retry dialog's callback.
            dialog_Init = new DialogWindow("training/firstRace.BeginRace", ()=>{
                dialog_Retry = new DialogWindow("training/firstRace.Retry", ()=>{
                    compliteCB();
                });
            });
        }


        public override void SetEnvironment(Environments.Race environment)
        {
            base.SetEnvironment(environment);
            player = new RaceMember(0);
            player.car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.player"), environment);
            switch (testingVariant)
            {
                case TestingVariant.ToyotaGT86: player.car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.player"), environment); break;
                case TestingVariant.Charger: player.car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.player_v2"), environment); break;
            }
            race.RegisterMember(player, true);

            switch (testingVariant)
            {
                case TestingVariant.ToyotaGT86: player.car.physic.position = new Vector3(3.22f, 0.74f, 225.5f); break;
                case TestingVariant.Charger: player.car.physic.position = new Vector3(3.22f, 0.74f, 225.5f); break;
            }

            //Create Opponent member
            opponent = new RaceMember(1);
            switch (testingVariant)
            {
                case TestingVariant.ToyotaGT86: opponent.car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/first.race.opponent"), environment); break;
                case TestingVariant.Charger: opponent.car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/first.race.opponent_v2"), environment); break;
            }
            race.RegisterMember(opponent, false);
            race.bots = new DB.Race.Bots.Bot[1]{ new Bots.Drag.Quest.FirstRace(opponent, race)};

            // The modifier is attached after registration, and opponent.physic is read only after
            // RegisterMember(opponent).
            opponentPowerBonus = new PowerMultyplicator(0.98f);
            opponent.physic.AddModificator(opponentPowerBonus);

            scriptCamera = new DB.GUI.Cameras.Handled("quest.firstRace");
            // The handled camera replaces the environment's camera controller, with a fixed
            // position and rotation.
            this.environment.cameraController = scriptCamera;
            scriptCamera.cameraPosition = new Vector3(5.92f, 0.42f, 223.86f);
            scriptCamera.cameraRotation = Quaternion.Euler(357.5f, 297.3f, 0f);
        }

       

        public override void EnteryPoint()
        {
            // The race sits in script_1, and heating begins only when the intro dialog closes, not
            // when the timer fires.
            race.SetState(RaceState.script_1);
            new Timer(2, () =>
            {
                dialog_Init.BindEvents(code =>
                {
                    race.playerControllMember.car.effectSystem.Start(environment);
                    race.opponentMember.car.effectSystem.Start(environment);

                    drag_race.StartHeating(0);
                }, null).Start();
            }, "Quest_FirstRace.EnteryPoint");
        }


        /// <summary>
        /// Runs after a loss: it resets both members, begins the start process again and sets the
        /// player's heating progress to 1.
        /// </summary>
        void RestartRace()
        {
            race.ResetmembersState();
            BeginStartProcess();
            player.physic.SetHeatingProgress(1);
        }


        public override void RaceStateChanged(RaceState oldState, RaceState newState, bool handled)
        {
            base.RaceStateChanged(oldState, newState, handled);
        }


        public override void Update(float dT)
        {
            base.Update(dT);

            switch (race.state)
            {
                // script_2 covers the time between a loss and the restart; no win check runs then,
                // so the finish is not evaluated a second time.
                case RaceState.script_2: { break; }
                case RaceState.inProgress:
                    {
                        StandartDragWinCheck(PlayerRaceEnding);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only raceTime is compared, so a tie counts as a loss.
        /// </summary>
        protected void PlayerRaceEnding()
        {
            if (race.playerControllMember.progress.raceTime < race.opponentMember.progress.raceTime )
            {
                SoundManager.PlayIntarface("race.race_win", 0.7f);
                race.playerControllMember.progress.winner = true;
                race.EndRace(race.playerControllMember.progress.winner);
                MusicManager.Disable(true);
                // The tries_ value is the attempt number; for example, a win after two losses logs
                // tries_3.
                Metrics.LogEvent("quests",
                    new MetricEventParam("training",
                        new MetricEventParam("firstRace", new MetricEventParam("win", "tries_" + (tryCount + 1))))
                );

            } else
            {
                tryCount++;
                // The lose metric is logged only once, on the third loss; further losses log
                // nothing.
                if (tryCount == 3)
                {
                    Metrics.LogEvent("quests",
                        new MetricEventParam("training", new MetricEventParam("firstRace", "lose"))
                    );
                }

                // The bonus is multiplied by 0.8 on each loss; for example, 0.98 becomes 0.784 and
                // then 0.6272.
                opponentPowerBonus.bonus *= 0.8f;
                race.SetState(RaceState.script_2);

                
                // dialog_Retry is nulled after its first use, so only the first loss shows it and
                // later losses use the fade.
                if (dialog_Retry != null)
                {
                    new Timer(0.7f, () =>
                    {
                        dialog_Retry.BindEvents(delegate (int code)
                        {
                            RestartRace();
                        }, null);
                        dialog_Retry.Start();
                        dialog_Retry = null;
                        dragInterface.ResetControllers();
                    }, "Quest_FirstRace.dialog_N1");
                } else
                {
                    new Timer(0.5f, () => {
                        // A full-screen rect fades in over 0.8 seconds, RestartRace runs when that
                        // fade completes, and FadeRemove(0.2f) follows.
                        new TexturedRect()
                        .Style("color:#0000;width:100%;height:100%;z-index:200;")
                        .AppendToRoot()
                        .FadeIn(0.8f, () => {
                            RestartRace();
                        }).FadeRemove(0.2f);
                    }, "Quest_FirstRace.dialog_n2");
                }
            }
        }
    }
}
