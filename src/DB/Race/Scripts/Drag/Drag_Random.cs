/*
 * Drag race script against a random opponent. On environment setup it creates the player, then the
 * opponent while a random state seeded from the activity is pushed, and then the bot. Entering the
 * script starts heating, and each frame in progress runs the standard drag win check.
 */
using DB.Environments;
using UnityEngine;
using DB.Race.Bots.Drag;
using DB.Race.Drag;
using DB.Race.Scripts.Drag;
using DB.Race;
using LanteTra.Tools.Unity;

namespace DB.Race.Scripts.Drag
{
    public class Drag_Random : Drag_Base
    {

        protected DB.Race.Drag.Drag_Random randomRace;

        public Drag_Random(DB.Race.Drag.Drag_Random race) : base (race)
        {
            randomRace = race;
        }

        public override void SetEnvironment(Environments.Race environment)
        {
            base.SetEnvironment(environment);

            CreateMember_Player();
            // The push and pop bracket only the opponent's creation, so the player and bot
            // creation neither use nor shift the seeded sequence.
            Common.PushRandomState(randomRace.activity.randomSeed);

            CreateMember_Opponent(activity.opponentCar.path, activity.opponentCar.variant);
            Common.PopRandomSeed();
            CreateOpponentBot();
        }



        public override void EnteryPoint()
        {
            base.EnteryPoint();
            DefaultHeatingStart();
        }


        public override void Update(float dT)
        {
            base.Update(dT);

            switch (race.state)
            {
                case RaceState.inProgress:
                    {

                        StandartDragWinCheck(StandartDragWinAction);

                    }
                    break;
            }
        }
    }
}
