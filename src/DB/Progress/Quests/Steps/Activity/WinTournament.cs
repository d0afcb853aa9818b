/*
 * Completes the step when an activity-completion event carries a TournamentActivity, and ignores
 * other activity kinds. BindEvents and UnbindEvents add and remove the
 * Manager.onEventActivityComplited subscription, each after the base call.
 */
using DB.Activty.Events;
using DB.Events;
using LanteTra;
using LanteTra.Common;
using System;
using UnityEngine;
namespace DB.Progress.Quests.Steps.Activity
{
    public class WinTournament : SingleStep
    {
        public WinTournament(Quest quest,int skipPrice):base(quest, skipPrice)
        {
            className = "WinTournament";
            name = Localization.GetFormatetString("quest.step.name.winTournamentActivity");
        }

        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onEventActivityComplited += EventActivityComplited;
        }
        void EventActivityComplited(Region_Event_Complited evnt)
        {
            // The `as` cast gives null for activities that are not tournaments, so only tournament
            // completions reach Complited.
            var activity = evnt.complitedEvent as TournamentActivity;
            if (activity != null)
            {
                Complited(false);
            }
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onEventActivityComplited -= EventActivityComplited;
        }

    }
}
