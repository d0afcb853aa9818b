/*
 * Tutorial rolling-start drag quest in which the player's selected car races a zero-skill drag
 * bot. On rollonStartProcess the launch UI is hidden until the intro dialog closes, after which
 * the intro is discarded so that later rolling starts go straight to the launch help. A false
 * start resets at once and shows the retry dialog only the first time, 2.3 seconds later. Heating
 * starts on entry, and the standard win check runs while the race is in progress.
 */
using DB.GUI;
using DB.Physic.Car.Modificators;
using DB.Race.Scripts.Drag.Quests.RaceEndings;
using LanteTra.UI;
using LanteTra.UWF;
using UnityEngine;

using Timer = LanteTra.Timer;

namespace DB.Race.Scripts.Drag.Quests
{
    public class FirstRollon : _Base
    {
        DialogWindow dialog_Init;
        DialogWindow dialog_Retry;

        public FirstRollon(DB.Race.Drag.Drag_Quest race) : base(race)
        {
            Debug.Log("Это первый рулон!");
        }


        /// <summary>
        /// dialog_Retry exists only after dialog_Init's callback has run, and compliteCB runs from
        /// dialog_Retry's callback, so loading finishes only after both dialogs.
        /// </summary>
        public override void LoadResource(System.Action compliteCB)
        {
            dialog_Init = new DialogWindow("training/firstRollonRace.intro", () => {

                dialog_Retry = new DialogWindow("training/firstRollonRace.falstart", () => {
                    compliteCB();
                });

            });
        }


        #region override


        public override void EnteryPoint()
        {
            base.EnteryPoint();
            DefaultHeatingStart();
        }


        public override void SetEnvironment(Environments.Race environment)
        {
            base.SetEnvironment(environment);
            //Create Player member
            player = new RaceMember(0);
            player.car = Cars.Car.selected.Clone(true);
            race.RegisterMember(player, true);

            //Create Opponent member
            opponent = new RaceMember(1);
            opponent.car = new Cars.Car(
                Cars.CarDefenition.ParceInstanceDefinitionFromResource(activity.opponentCar.path, opponent, activity.opponentCar.variant),
                environment
                );
            race.RegisterMember(opponent, false);
            // Skill 0 is assigned before the Drag_Bot is built for this member.
            opponent.botSkill = 0f;
            race.bots = new DB.Race.Bots.Bot[1] { new Bots.Drag.Drag_Bot(opponent, drag_race) };

        }


        void RestartRace()
        {
            race.ResetmembersState();
            BeginStartProcess();
            player.physic.SetHeatingProgress(1);
        }


        public override void RaceStateChanged(RaceState oldState, RaceState newState, bool handled)
        {
            RaceMember[] m = race.members;
            // Handled state changes are ignored entirely, including the base handling.
            if (!handled)
            {
                switch (newState)
                {
                    case RaceState.rollonStartProcess:
                        {
                            base.RaceStateChanged(oldState, newState, handled);

                            dragInterface.HideLaunch();

                            if (dialog_Init != null)
                            {
                                // Any close code of the intro leads to PrepareTolaunch; the timer
                                // only delays the dialog by 0.2 seconds.
                                dialog_Init.BindEvents(code => PrepareTolaunch(), null);
                                new Timer(0.2f, dialog_Init.Start, "Quest_FirstRollon.startInitDialog");
                            }
                            else PrepareTolaunch();

                            
                        }
                        break;
                    case RaceState.folstart:
                        {

                            if (dialog_Retry != null)
                            {
                                // The dialog clears its own reference on close, so it appears
                                // once; ResetFalstart below does not wait for it.
                                dialog_Retry.BindEvents(delegate (int code) { dialog_Retry = null; }, null);
                                new Timer(2.3f, dialog_Retry.Start, "Quest_FirstRollon.startFalstartDialog");
                            }
                            ResetFalstart();

                        }
                        break;
                    default: base.RaceStateChanged(oldState, newState, handled); break;
                }
            }
        }


        /// <summary>
        /// Left empty so nothing from the base runs here; the help is shown from PrepareTolaunch
        /// instead.
        /// </summary>
        protected override void LaunchHelpInit() { }


        void PrepareTolaunch()
        {
            dragInterface.ShowLaunch();
            if (dialog_Init != null)
            {
                // With the intro gone, any later rollonStartProcess calls PrepareTolaunch
                // directly.
                dialog_Init = null;
            }

            ShowLaunchHelp();
        }


        public override void Update(float dT)
        {
            base.Update(dT);

            switch (race.state)
            {
                // The start and false-start states do nothing per frame; the winner is checked
                // only in inProgress.
                case RaceState.rollonStartProcess: { break; }
                case RaceState.folstart: { break; }
                case RaceState.inProgress:
                    {
                        StandartDragWinCheck(StandartDragWinAction);
                    }
                    break;
            }
        }
        #endregion override
    }
}
