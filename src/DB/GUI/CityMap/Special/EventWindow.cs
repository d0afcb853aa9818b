/*
 * Extends the race start window for an event activity by adding a race description, boosters for
 * the selected car, and an expiry countdown in the header. It subscribes to the activity's
 * completion and reroll events, and Remove unsubscribes from both. Completion closes the window
 * after two seconds, and a reroll refreshes the description and clears the boosters. Update polls
 * the remaining time every frame and rewrites the countdown only when the value changes.
 */
using LanteTra;
using LanteTra.UI;
using DB.Activty;
using DB.Activty.Result;
using DB.Activty.Events;
using Font = LanteTra.UI.Font;

namespace DB.GUI.CityMap.Special
{
    public class EventWindow : BeginRaceWindow
    {
        protected readonly EventActivity eventActivity;

        int expireTime;

        #region Components

        Element timerHolder;
        Label eventExpireLabel;

        #endregion

        public EventWindow(Region region, EventActivity activity) : base(region, activity)
        {
            eventActivity = activity;

            this.expireTime = activity.timeToExpire;

            eventActivity.onEventComplited += EventComplited;

            eventActivity.onRaceRorolled += RaceRerolled;
        }

        void EventComplited(EventActivity activity)
        {
            // Closes the window after a 2 s delay rather than at once.
            new Timer(2, Close, "EventWindow.EventComplited");
        }

        void RaceRerolled(EventActivity actviity)
        {
            EventRaceRerolled();        
        }

        protected override void CreateContent()
        {
            base.CreateContent();

            CreateRaceDesctiprion();
            CreateBoosterHolder(Cars.Car.selected, activity);
            CreateTimer();
        }

        /// <summary>
        /// Virtual so subclasses can extend what happens when the event race is rerolled.
        /// </summary>
        protected virtual void EventRaceRerolled()
        {
            UpdateRaceDesctiprion();
            ClearBoosters();
        }

        void CreateTimer()
        {
            // The timer sits in the header's right part, above other header content through its
            // z-index.
            timerHolder = new Rect().Style("width:0.368sh;height:100%;right:0px;z-index:10;").AppendTo(header);

            Element icon = new TexturedRect().SetSprite(atlasMap["window.event.timer.icon"]).Style("left:0px;top:0.0sh;").AppendTo(timerHolder);

            // The label starts with the unformatted timer string; Update fills in the hours,
            // minutes and seconds on its first frame.
            eventExpireLabel = new Label(new ScreenHeight(0.038f), Font.TextAlign.center, Font.TextVAlign.top, null).
                SetText(Localization.GetString("raceWindow.event.expireTimer"), false).
                                SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient).SetLineHeight(0.85f).
                                Style("width:0.3sh;height:0.05sh;top:0.003sh;right:0.0sh;").AppendTo(timerHolder) as Label;
        }

        protected void RemoveExpireTimer()
        {
            timerHolder.Remove();
            // Clearing the label reference stops Update from writing to the removed timer.
            timerHolder = null;
            eventExpireLabel = null;
        }
        /// <summary>
        /// Last positive countdown shown; starting at -1 makes the first frame always write the
        /// label.
        /// </summary>
        int lastCD = -1;
        public override void Update()
        {
            base.Update();

            if(eventExpireLabel!=null)
            {
                int time = eventActivity.timeToExpire;

                if (time != lastCD)
                {
                    // At zero or below the label shows the expired text and moves down in the
                    // header.
                    if (time <= 0)
                    {
                        eventExpireLabel.SetText(Localization.GetString("raceWindow.event.expired"), false);
                        eventExpireLabel.top = 0.025f.ScreenHeight();
                    }
                    else
                    {
                        lastCD = time;

                        // Splits seconds into hours, minutes and seconds, for example 3725 gives 1
                        // h, 125 s left over, then 2 min and 5 s.
                        int h = time / 3600;
                        int cleaned = time % 3600;
                        int m = cleaned / 60;
                        int s = cleaned % 60;

                        eventExpireLabel.SetText(Localization.GetFormatetString("raceWindow.event.expireTimer", h, m, s), false);
                    }
                }
            }
        }

        public override void Remove()
        {
            base.Remove();
            // Unsubscribing keeps the activity from calling a window that has already been
            // removed.
            eventActivity.onEventComplited -= EventComplited;
            eventActivity.onRaceRorolled -= RaceRerolled;

        }
    }
}
