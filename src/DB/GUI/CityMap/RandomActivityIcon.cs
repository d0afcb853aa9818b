/*
 * Draws the city-map marker for a region's random race, with its icon and title picked by race
 * type. When the manager reports that this region's random activity was completed and replaced,
 * the marker switches to the new activity, hides, and redraws its icon and title. The next time
 * the map view is activated it fades back in after a short delay. Tapping opens the race start
 * window for the current activity.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.Database;
using LanteTra.UI;
using DB.Activty;
using DB.Database;
using DB.Environments;
using DB.Events;
using MapView = DB.Environments.MapViewNew;
using Font = LanteTra.UI.Font;

namespace DB.GUI.CityMap
{
    public class RandomActivityIcon : ActivitiIcon
    {
        TexturedRect pin;
        TexturedRect icon;
        TexturedRect background;
        Label label;
        Region region;
        Activity_Random _activity_random;
        /// <summary>
        /// Setting this property also sets the base class activity, so both always refer to the
        /// same random activity.
        /// </summary>
        Activity_Random activity_random
        {
            get
            {
                return _activity_random;
            }
            set
            {
                _activity_random = value;
                activity = value;
            }
        }

        /// <summary>
        /// Set when the activity is replaced, so the icon fades back in on the next map activation.
        /// </summary>
        bool needBlink;
        public RandomActivityIcon(Region region, Activity_Random activity) : base(activity)
        {
            Style("width:0.2368sh;height:0.28sh;top:0.08sh;right:0px;");

            this.region = region;

            activity_random = activity;

            Atlas a = MapView.mapAtlas;

            label = new Label(new ScreenHeight(0.047f), Font.TextAlign.center, Font.TextVAlign.top, null).
                SDF_Effect_DropShadow(new UnityEngine.Color(0.7137f, 0.9764f, 1f, 0.31f)).
                SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient).
                Style("width:100%;height:0.045sh;bottom:0.24sh;").AppendTo(this) as Label;

            pin = new TexturedRect().SetSprite(a["activity.pin"]).Style("center:0px;bottom:0px;").AppendTo(this) as TexturedRect;

            background = new TexturedRect().SetSprite(a["activity.background"]).Style("center:0px;bottom:0.08sh;").AppendTo(this) as TexturedRect;

            UpdateActivitiInfo();

            PrepareToPerspective();

            iconPerspectiveSenterOffset = new UnityEngine.Vector2(0.5f, 0.9f);
            iconPerspectiveAnglesKoef = new UnityEngine.Vector2(0.35f, 0.6f);

            Manager.onRandomActivityComplited += RandomActivityChanged;
            Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
        }


        void UpdateActivitiInfo()
        {
           

            // The drag variants put the race length into their title via a key built from the
            // integer length value, for example "activity.length." plus that number; breakout uses
            // a plain title, and any other race type leaves the icon and title as they were.
            switch (activity_random.raceDefinition.type)
            {
                case RaceType.drag:
                    SetIcon("activity.icon.drag");
                    SetRaceName(Localization.GetFormatetString("activity.raceType.drag", Localization.GetString("activity.length." + (int)activity_random.raceDefinition.length)));
                    break;
                case RaceType.expert_drag:
                    SetIcon("activity.icon.drag_expert");
                    SetRaceName(Localization.GetFormatetString("activity.raceType.drag_expert", Localization.GetString("activity.length." + (int)activity_random.raceDefinition.length)));
                    break;
                case RaceType.rollon_drag:
                    SetIcon("activity.icon.drag_rollon");
                    SetRaceName(Localization.GetFormatetString("activity.raceType.drag_rollon", Localization.GetString("activity.length." + (int)activity_random.raceDefinition.length)));
                    break;
                case RaceType.breakout:
                    SetIcon("activity.icon.breakout");
                    SetRaceName(Localization.GetString("activity.raceType.breakout"));
                    break;
            }
        }

        protected void SetRaceName(string name)
        {
            label.SetText(name, false);
        }

        protected void SetIcon(string iconName)
        {
            Atlas a = MapView.mapAtlas;

            // The icon is created on the first call only; later calls swap its sprite, which lets
            // UpdateActivitiInfo run again after the activity changes.
            if(icon == null)
                icon = new TexturedRect().Style("center:0px;middle:0px;").AppendTo(background) as TexturedRect;

            icon.SetSprite(a[iconName]);
        }

        public override void SetIconAlpha(float alpha)
        {
            if (removed)
                return;

            base.SetIconAlpha(alpha);

            UnityEngine.Color c = new UnityEngine.Color(1, 1, 1, alpha);
            background.color = c;
            pin.color = c;
            icon.color = c;

            label.color = c;
            // Shadow alpha scales with the icon alpha from its base of 0.31.
            label.SDF_Effect_DropShadow(new UnityEngine.Color(0.7137f, 0.9764f, 1f, 0.31f * alpha));
        }

        public override void SetHighlightMark()
        {
            base.SetHighlightMark();

            Atlas a = MapView.mapAtlas;

            highlightingRect = new TexturedRect().SetSprite(a["activity.background.glow"]).Style("center:0px;bottom:0.08sh;z-index:5;").AppendTo(this) as TexturedRect;
        }

        void Manager_onEnvironmentStateChanged(Environment_StateChanged evnt)
        {
            // needBlink is cleared before the 0.5 s delay so repeated activations start only one
            // fade-in.
            if (evnt.environment is MapViewNew && evnt.state == Environment_StateChanged.State.activation && needBlink)
            {
                needBlink = false;

                new Timer(0.5f, () => 
                {
                    FadeInRecursively(0.3f);
                }, "RandomActivityIcon.Environment_State.activation");
            }
        }

        void RandomActivityChanged(Region_RandomActivity_Complited evnt)
        {
            // Reacts only when the completed activity is the one this icon shows in this region.
            if (evnt.region == region && evnt.prew == activity_random)
            {
                needBlink = true;

                activity_random = evnt.next;

                // The icon stays hidden until the map view is next activated, when
                // Manager_onEnvironmentStateChanged fades it back in.
                Hide();

                UpdateActivitiInfo();
            }
        }
        public override void TapAction()
        {
            base.TapAction();

            // Opens the start window for whichever activity is current, including one that
            // replaced the original.
            new GUI.CityMap.BeginRandomRaceWindows(region, activity_random);
        }
        public override void Update()
        {
            base.Update();
        }

        public override void Remove()
        {
            base.Remove();
            // Unsubscribing keeps the manager from calling a removed icon.
            Manager.onRandomActivityComplited -= RandomActivityChanged;
            Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;

        }
    }
}
