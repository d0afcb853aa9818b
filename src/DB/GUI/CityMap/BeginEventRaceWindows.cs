/*
 * Shows the pre-race window for an event activity and starts the race from it. The constructor
 * builds a stencil-masked picture, a hidden start button, and a title with card and booster
 * holders chosen by event type, then schedules the button's fade-in. Update animates the picture
 * in, and the button's action spends fuel, launches the event through the region and removes the
 * window.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using DB.Activty;
using DB.Activty.Events;
using DB.Boosters;
using DB.Cars;
using DB.Environments;
using DB.Progress;
using UnityEngine;

namespace DB.GUI.CityMap
{
    public class BeginEventRaceWindows : BeginRaceWindow
    {

        public BeginEventRaceWindows(Region region, EventActivity activity) : base(region, activity)
        {
            Atlas GUIatlas = Atlas.Get("cityMap");
            Atlas SharedAtlas = Atlas.Get("shared");
            // Its single entry below fades the start button in.
            ActionSequence __ = new ActionSequence(20, true);

            eventActivity = activity;
            this.region = region;

            windowPicture = (new TexturedRect()
                .SetTexture(MapViewNew.textureAsset.GetObject<Texture>("begin_race.speed"))
                .Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
                .AppendTo(container)
            ) as TexturedRect;

            AtlasSprite fadeTexture = SharedAtlas["window.container.fade"];
            // The stencil starts covering the full screen, and Update later narrows and slides it.
            windowPicture
                .Render_Mask(RMode_Mask.stensil)
                .SetStencilTexture(fadeTexture.texture)
                .SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
                .SetStencilSegments(fadeTexture.uv)
                .SetStencilFade(0, 1)
            ;

            Element startButton = new BeginRaceButton(Localization.GetString("activity.action.startRace"), 1, StartRaceAction).Hide().AppendTo(container);

            // Swap and tournament differ only in title, and other event types get no title or
            // holders here.
            switch (activity.eventType)
            {
                case EventActivityType.swap:
                    SetTitle(Localization.GetString("activity.mode.event") + " " + Localization.GetString("activity.raceType.swap"));
                    CreateCardHolder(activity);
                    CreateBoosterHolder_Legacy(Car.selected, activity);
                    break;
                case EventActivityType.tournament:
                    SetTitle(Localization.GetString("activity.mode.event") + " " + Localization.GetString("activity.raceType.tournament"));
                    CreateCardHolder(activity);
                    CreateBoosterHolder_Legacy(Car.selected, activity);
                    break;
			}

            __.Add(1.22f, () => {
                startButton.FadeIn(0.6f);
            });
            __.CalculateDeleys();

            // The button slides and fades over 0.45 and the picture fades over 0.375, both
            // fractions of 0.5.
            onDesapear += () => {
                const float t = 0.5f;
                startButton
                    .Animate(t * .9f, new Right(-0.3f), new LanteTra.UI.Animations.Color(1, 1, 1, 0));
                startButton
                    .FadeOutChildrenRecursively(t * 0.9f);
                windowPicture.FadeOut(t * 0.75f);
            };
        }


        void StartRaceAction()
        {
            // Fuel cost is one unit, or zero when the personal booster is the economy sponsor.
            int amout = 1;
            if (booster_pers.currentBooster != null && booster_pers.currentBooster.id == BoosterId.economy_sponsor)
            {
                Debug.Log("Это спонсор не списываем бензин!");
                amout = 0;
            }

            if (amout <= PlayerState.fuel)
            {
                SoundManager.PlayIntarface("shared.race_start");
                PlayerState.DecrementFuel(amout, eventActivity);
                // The boosters go car first and personal second.
                region.StartEventActivity(eventActivity, new Booster [2]
                {
                    booster_car.currentBooster,
                    booster_pers.currentBooster
                });


                Remove();
            }
            else
            {
                // The window stays hidden while the fuel window is open, and that window's
                // callback shows it again.
                FuelWindow.Open(() => { Show(); });
                Hide();
            }
        }


        /// <summary>
        /// routine defaults to fadeIn, its first member, so the intro runs from the first Update.
        /// </summary>
        enum Routine { fadeIn, fadeOut, idle }
        Routine routine;
        float routineProgress;

        public override void Update()
        {
            base.Update();

            switch(routine)
            {
                case Routine.fadeIn:
                    // Advancing by frame time makes the fade-in last about one second before it
                    // settles at idle.
                    routineProgress += Time.deltaTime * 1;
                    if(routineProgress >= 1)
                    {
                        routineProgress = 1;
                        routine = Routine.idle;
                    }

                    float s = windowPicture.v2Size.y;
                    Vector2 position = windowPicture.v2Position;
                    // The stencil is 2s wide and slides from -(W+2s)/2 to +(W+2s)/2 as progress
                    // goes from 0 to 1, so for W = 1000 and s = 200 it runs from -700 to 700.
                    position.x = (Screen.width + s * 2) * (routineProgress - 0.5f);
                    windowPicture.SetStencilProjection(new Vector4(position.x, position.y, s * 2, s));
                    // Alpha rises linearly from 0.2 to 1.
                    windowPicture.color = new UnityEngine.Color(1, 1, 1, 0.2f + 0.8f * routineProgress);
                    break;
            }
        }

        
        private TexturedRect windowPicture;

        private EventActivity eventActivity;

        private Region region;
    }
}
