/*
 * Tutorial drag quest in which the player's selected car races a zero-skill drag bot. On the
 * classic start the launch UI stays hidden until the intro dialog closes, and the intro is then
 * dropped so that later starts go straight to the launch help. A false start resets right away and
 * shows the retry dialog once, 2.3 seconds later. Heating is started both on entry and after every
 * processed event.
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
    public class FirstExpert : _Base
    {
        DialogWindow dialog_Init;
        DialogWindow dialog_Retry;

        public FirstExpert(DB.Race.Drag.Drag_Quest race) : base(race) {}


        /// <summary>
        /// The dialogs are built in a chain: dialog_Retry is created only in dialog_Init's
        /// callback, and compliteCB runs only from dialog_Retry's callback, after both exist.
        /// </summary>
        public override void LoadResource(System.Action compliteCB)
        {
            dialog_Init = new DialogWindow("training/firstExpertRace.intro", ()=>{

                dialog_Retry = new DialogWindow("training/firstExpertRace.falstart", ()=>{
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


        public override void ProcessEvent()
        {
            base.ProcessEvent();
            // Heating restarts after every processed event, not only on entry.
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
            opponent.car = new Cars.Car(Cars.CarDefenition.ParceInstanceDefinitionFromResource(activity.opponentCar.path, opponent, activity.opponentCar.variant), environment);
            race.RegisterMember(opponent, false);
            // Skill 0 is set before the bot is created for this member.
            opponent.botSkill = 0f;
            race.bots = new DB.Race.Bots.Bot[1]{  new Bots.Drag.Drag_Bot(opponent, drag_race) };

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
            // Only unhandled changes are acted on, and handled changes don't reach the base
            // either.
            if (!handled)
            {
                switch (newState)
                {
                    case RaceState.classicStartProcess:
                        {
                            base.RaceStateChanged(oldState, newState, handled);
                            dragInterface.HideLaunch();


                            if (dialog_Init != null)
                            {
                                // Whichever way the dialog closes, PrepareTolaunch runs; the
                                // 0.2-second timer delays only the dialog's start.
                                dialog_Init.BindEvents(code => PrepareTolaunch(), null);
                                new Timer(0.2f, dialog_Init.Start, "Quest_FirstExpert.startInitDialog");
                            } else PrepareTolaunch();

                            

                        }
                        break;
                    case RaceState.folstart:
                        {

                            if (dialog_Retry != null)
                            {
                                // Clearing dialog_Retry on close makes later false starts skip the
                                // dialog, and ResetFalstart runs at once without waiting for it.
                                dialog_Retry.BindEvents(delegate (int code) { dialog_Retry = null; }, null);
                                new Timer(2.3f, dialog_Retry.Start, "Quest_FirstExpert.startInitDialog");
                            }

                            ResetFalstart();

                        }
                        break;
                    default: base.RaceStateChanged(oldState, newState, handled); break;
                }
            }
        }


        /// <summary>
        /// Emptied so that nothing from the base runs here; this quest shows the help itself from
        /// PrepareTolaunch.
        /// </summary>
        protected override void LaunchHelpInit() {}


        void PrepareTolaunch()
        {
            dragInterface.ShowLaunch();
            if (dialog_Init != null)
            {
                // Dropping the intro means the next classicStartProcess goes straight to
                // PrepareTolaunch.
                dialog_Init = null;
            }

            ShowLaunchHelp();
        }


        public override void Update(float dT)
        {
            base.Update(dT);

            switch(race.state)
            {
                // The start and false-start states need no per-frame work; only inProgress checks
                // for a winner.
                case RaceState.classicStartProcess: { break; }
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
