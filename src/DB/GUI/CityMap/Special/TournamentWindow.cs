/*
 * Builds the window for a tournament, adding the phased progress bar and reward slots from
 * PhasedEventWindow to the base event window. The constructor sets the localized title and back
 * picture. CreateContent adds a start button only while the event is neither completed nor
 * expired, and the button's action starts the event in the region with the current booster_car and
 * booster_pers boosters.
 */
using System;
// using DB.Activty.Cars; (no such namespace in this version)
using DB.Activty.Sessions;
using DB.Activty.Sessions.Paces;
using DB.Recourses;
// using LanteTra.Animations; (no such namespace in this version)
using LanteTra.OtherWeb;
using LanteTra.UI;
using UnityEngine;
using Random = UnityEngine.Random;
using EventHandler = LanteTra.UI.EventHandler;
// using Object = LanteTra.Object; (no such type in this version)
using DB.Progress;
using DB.Progress.Rewards;
using DB.Boosters;
// using DB.Analytics; (no such namespace in this version)
using LanteTra;
using DB.Progress.Experience;

namespace DB.GUI.CityMap.Special
{
    public class TournamentWindow : PhasedEventWindow
    {
        Activty.Events.TournamentActivity tournamentActivity;

        public TournamentWindow(Activty.Region region, Activty.Events.TournamentActivity tournamentActivity) : base(region, tournamentActivity)
        {
            this.tournamentActivity = tournamentActivity;
            SetTitle(Localization.GetString("activity.mode.event") + " " + Localization.GetString("activity.raceType.tournament"));
            SetBackPicture("begin_race.speed");
        }

        protected override void CreateContent()
        {
            base.CreateContent();

            // A finished event shows the base class's completed banner instead; if the event
            // completes while the window is open, PhaseChanged removes the button.
            if (!phasedEventActivity.complitedOrExpired)
            {
                CreateStartButton(
                       tournamentActivity,
                       1,
                       DefaultStartChecking,
                       () =>
                       {
                           region.StartEventActivity(eventActivity, new Boosters.Booster[]
                           {
                        booster_car.currentBooster,
                        booster_pers.currentBooster
                           }
                           );
                       });
            }
        }
    }
}
