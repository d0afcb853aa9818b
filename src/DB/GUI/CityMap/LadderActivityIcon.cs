/*
 * Draws the city-map marker for a region's ladder activity, with a title, an icon on a background,
 * and a progress bar for the current step out of the ladder's total length. When a step-completed
 * event arrives for this region, the handler stores the new activity and the bar geometry but does
 * not animate. The animation runs later, when the map view is activated again: the step delta and
 * glows fade in, the bar widens, and then they fade out. If that step finished the ladder, Update
 * then runs a timed routine that tilts and fades the marker away and scales in a localized
 * "completed" label. An icon built for an already completed ladder shows only the title and that
 * label.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.Database;
using LanteTra.UI;
using LanteTra.UI.Animations;
using DB.Activty;
using DB.Database;
using DB.Environments;
using DB.Events;
using MapView = DB.Environments.MapViewNew;
using Font = LanteTra.UI.Font;

namespace DB.GUI.CityMap
{
    public class LadderActivityIcon : ActivitiIcon
    {
        #region STATIC_CURVES

        /// <summary>
        /// Each curve is sampled by Update with routineProgress running from 0 to 1 while the
        /// completion routine plays.
        /// </summary>
        static UnityEngine.AnimationCurve complitedLabelScale = Common.CurveDeserealize("0.003156403:1.910411:-1.27056:-1.27056;0.821882:1.002011:0.6101797:0.6101797;1:1:-0.7987335:-0.7987335");
        static UnityEngine.AnimationCurve complitedAngle = Common.CurveDeserealize("0.4:0:1.217267:1.217267;1:1.55:3.542591:3.542591");
        static UnityEngine.AnimationCurve complitedAlpha = Common.CurveDeserealize("0.65:1:-0.02745144:-0.02745144;1:0:-8.086101:-8.086101");

        #endregion

        #region ANIMATION_FIELDS

        /// <summary>
        /// Update steps the completion fade only while the routine is fadeComplited; idle does
        /// nothing per frame.
        /// </summary>
        enum Routine
        {
            idle,
            fadeComplited
        }
        float routineProgress;
        Routine currentRoutine;

        #endregion

        TexturedRect pin;
        TexturedRect icon;
        TexturedRect background;
        TexturedRect backgroundGlow;
        TexturedRect progressBack;
        TexturedRect progressBar;
        TexturedRect iconGlow;
        Rect progressFront;
        Label label;
        StretchHorizontal delta;

        Region region;
        Activity_Ladder ladderActivity;

        bool complited;
        Rect complitedLabel;
        /// <summary>
        /// Tracks which tint mode the progress bar is in, so SetIconAlpha switches mode only when
        /// alpha crosses 1 and not on every call.
        /// </summary>
        bool progressAlphaMode;


        /// <summary>
        /// Bar width, in percent, to apply when the deferred animation runs; set by
        /// LadderStepComplited and read by UpdateIconAnimation.
        /// </summary>
        float newProressWidth;
        /// <summary>
        /// Set when a step completes for this region, so the animation plays on the next activation
        /// of the map view rather than straight away.
        /// </summary>
        bool needPlayAnimation;

        public LadderActivityIcon(Region region, Activity_Ladder activity) : base(activity)
        {
            iconPerspectiveSenterOffset = new UnityEngine.Vector2(0.5f, 0.9f);
            iconPerspectiveAnglesKoef = new UnityEngine.Vector2(0.35f, 0.6f);

            Style("width:0.2368sh;height:0.294sh;top:0.08sh;right:0px;");

            ladderActivity = activity;

            this.region = region;

            Atlas a = MapView.mapAtlas;

            label = new Label(new ScreenHeight(0.047f), Font.TextAlign.center, Font.TextVAlign.top, null).
                SDF_Effect_DropShadow(new UnityEngine.Color(0.7137f, 0.9764f, 1f, 0.31f)).
                SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient).
                Style("width:100%;height:0.045sh;bottom:0.253sh;").AppendTo(this) as Label;
            SetRaceName(Localization.GetString("activity.raceType.ladder"));

            if(activity.complited)
            {
                // An already completed ladder gets only the completed label; the early return
                // means no progress parts are built and no manager events are subscribed, so this
                // icon never reacts to later step or environment events.
                complitedLabel = new Rect().Style("center:0px;bottom:0.17sh;z-index:15;").AppendTo(this).Append(new TexturedRect().
                    SetSprite(GetComplitedSprite()).Style("middle:0px;center:0px;").DesableCroping())  as Rect;

                complited = true;
                blockStandartBehavior = true;

                return;
            }

            pin = new TexturedRect().SetSprite(a["activity.pin"]).Style("center:0px;bottom:0px;").AppendTo(this) as TexturedRect;

            background = new TexturedRect().SetSprite(a["activity.background"]).Style("center:0px;bottom:0.08sh;").AppendTo(this) as TexturedRect;
            backgroundGlow = new TexturedRect().SetSprite(a["activity.background.glow"]).Style("center:0px;bottom:0.08sh;z-index:5;").Hide().AppendTo(this) as TexturedRect;
          
            progressBack = new TexturedRect().SetSprite(a["ladder.progress.back"]).Style("center:0px;bottom:0.23sh;").AppendTo(this) as TexturedRect;
            progressFront = new Rect().Style("height:100%;").AppendTo(progressBack) as Rect; 
            // The bar starts with a transparent white overlay tint; UpdateIconAnimation briefly
            // animates it to opaque white to flash the new progress.
            progressBar = new TexturedRect().SetSprite(a["ladder.progress.front"]).Style("color:#fff0;tint:overlay;").AppendTo(progressFront) as TexturedRect;

            SetIcon("activity.icon.ladder");
            iconGlow = new TexturedRect().SetSprite(a["activity.icon.ladder.glow"]).Style("center:0px;middle:0px;z-index:10;").Hide().AppendTo(background) as TexturedRect;

            // The delta strip marks the segment of the step just completed and stays hidden until
            // UpdateIconAnimation fades it in.
            delta = new StretchHorizontal(0.0144f.ScreenHeight()).SetSprite(a["ladder.progress.delta"], new Unit(11f)).Style("middle:0px;z-index:10;width:20px;pixel-correction:0,-0.0118,0,-0.0118#sh;").SetOuter(true).AppendTo(progressBack).Hide() as StretchHorizontal;


            PrepareToPerspective();


            Manager.onLadderStepComplited += LadderStepComplited;

            // Width shows the steps already done, for example currentStep 3 of totalLength 5 gives
            // 100 * 2 / 5 = 40%.
            progressFront.width = (100f * ((float)(ladderActivity.currentStep - 1) / (float)ladderActivity.totalLength)).Percent();

            Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
        }

        public override void SetIconAlpha(float alpha)
        {
            if (removed)
                return;

            base.SetIconAlpha(alpha);

            UnityEngine.Color c = new UnityEngine.Color(1,1, 1, alpha);
           
            label.color = c;
            label.SDF_Effect_DropShadow(new UnityEngine.Color(0.7137f, 0.9764f, 1f, 0.31f * alpha));

          
            // A completed icon has only the title and this label, so the remaining parts are
            // skipped.
            if (complitedLabel != null)
            {
                complitedLabel.color = c;
            
                return;
            }

            background.color = c;
            pin.color = c;
            icon.color = c;
            progressBack.color = c;

            // Below full alpha the bar switches to the plain tint so its colour alpha can fade it;
            // at full alpha it goes back to the overlay tint with a zero-alpha colour, as the
            // constructor set it up.
            if (alpha < 1)
            {
                if (!progressAlphaMode)
                {
                    progressAlphaMode = true;
                    progressBar.Render_Tint();
                }
                progressBar.color = new UnityEngine.Color(1, 1, 1, alpha);
            }
            else
            {
                if (progressAlphaMode)
                {
                    progressAlphaMode = false;
                    progressBar.Render_Tint(RMode_TintColor.overlay);
                }
                progressBar.color = new UnityEngine.Color(1, 1, 1, 0);
            }
        }

        public override void SetHighlightMark()
        {
            base.SetHighlightMark();

            Atlas a = MapView.mapAtlas;

            highlightingRect = new TexturedRect().SetSprite(a["activity.background.glow"]).Style("center:0px;bottom:0.08sh;z-index:5;").AppendTo(this) as TexturedRect;
        }

        void Manager_onEnvironmentStateChanged(Environment_StateChanged evnt)
        {
            // Only the map view becoming active starts the pending animation, so it plays when the
            // player returns to the map.
            if(evnt.environment is MapViewNew && evnt.state == Environment_StateChanged.State.activation && needPlayAnimation)
            {
                UpdateIconAnimation();
            }
        }

        void UpdateIconAnimation()
        {
            // Cleared first so a second activation does not start the animation again.
            needPlayAnimation = false;

            new Timer(1.2f, () => 
            {
                // The timers can fire after the icon is removed, so each callback checks removed
                // before touching its parts.
                if (removed)
                    return;
                delta.FadeIn(0.3f, () => 
                    {
                        // The bar widens only once the delta strip has finished fading in, so the
                        // delta shows the new segment before the bar covers it.
                        progressFront.width = newProressWidth.Percent();
                    });
                iconGlow.FadeIn(0.3f);
                backgroundGlow.FadeIn(0.3f);

                // The bar flashes to opaque white over 0.4 s and then back to transparent over 0.3
                // s; the callback passed with the first step fades the delta and glows out.
                progressBar.Animate(0.4f, () => 
                {
                    delta.FadeOut(0.3f);
                    iconGlow.FadeOut(0.3f);
                    backgroundGlow.FadeOut(0.3f);
                }, new LanteTra.UI.Animations.Color(1, 1, 1, 1)).Animate(0.3f, new LanteTra.UI.Animations.Color(1, 1, 1, 0));
        
                if (complited)
                {
                    new Timer(1.1f, () => 
                    {
                        if (removed)
                            return;
   
                        // Starts the per-frame fade in Update from progress 0; the label created
                        // below is needed there, since Update scales and fades it.
                        currentRoutine = Routine.fadeComplited;
                        routineProgress = 0;

                        label.RemoveParspective();

                        complitedLabel = new Rect().Style("center:0px;bottom:0.17sh;z-index:15;").AppendTo(this).Append(new TexturedRect().
                                       SetSprite(GetComplitedSprite()).Style("middle:0px;center:0px;").DesableCroping()) as Rect;

                        // Sets the bar to the plain tint with white colour so Update's alpha fade
                        // affects it directly.
                        progressBar.Render_Tint().color = UnityEngine.Color.white;
                    }, "LadderActivityIcon.UpdateIconAnimation_N2");
                }
            }, "LadderActivityIcon.UpdateIconAnimation_N1");
        }

        AtlasSprite GetComplitedSprite()
        {
            // Uses the sprite for the current language prefix if the atlas has one, and otherwise
            // falls back to the English sprite.
            if (MapView.mapAtlas.ContainsSprite("activity.complited." + Localization.prefix))
                return MapView.mapAtlas["activity.complited." + Localization.prefix];
            else
                return MapView.mapAtlas["activity.complited.en"];
        }

        void LadderStepComplited(Region_LadderStep_Complited evnt)
        {
            if (complited)
                return;


            if (evnt.region == region)
            {
                needPlayAnimation = true;

                // Both the base activity and the typed copy move to the next activity, so a later
                // tap opens that one.
                activity = evnt.next;
                ladderActivity = evnt.next;

                if (ladderActivity.complited)
                {
                    complited = true;
                    blockStandartBehavior = true;
                }

                // Geometry comes from the step just finished, not the next one; for example
                // finished step 3 of 5 gives a new width of 60%, with the delta 20% wide placed at
                // 40%.
                newProressWidth = 100 * ((float)evnt.complited.currentStep / (float)evnt.complited.totalLength);


                delta.width = (100f / evnt.complited.totalLength).Percent();
                delta.left = (100f * ((float)(evnt.complited.currentStep - 1) / (float)evnt.complited.totalLength)).Percent();
            }

        }

        public override void TapAction()
        {
            base.TapAction();

            // A completed ladder opens no start window.
            if (complited || ladderActivity==null)
                return;

            new GUI.CityMap.BeginLadderRaceWindow(region, ladderActivity);
        }

        protected void SetRaceName(string name)
        {
            label.SetText(name, false);
        }
        protected void SetIcon(string iconName)
        {
            Atlas a = MapView.mapAtlas;

            icon = new TexturedRect().SetSprite(a[iconName]).Style("center:0px;middle:0px;").AppendTo(background) as TexturedRect;
        }

        public override void Update()
        {
            base.Update();
            switch (currentRoutine)
            {
                case Routine.fadeComplited:

                    // At a rate of 1.2 per second the routine takes about 0.83 s to reach 1.
                    routineProgress += UnityEngine.Time.deltaTime * 1.2f;

                    // At the end the progress is clamped to 1 and the parts are hidden, but the
                    // rest of this case still runs once more to apply the final frame.
                    if(routineProgress>=1)
                    {
                        routineProgress = 1;
                        currentRoutine = Routine.idle;

                        pin.Hide();
                        background.Hide();
                        progressBack.Hide();
                        progressBar.Hide();
                        icon.Hide();
                    }

                    // The tilt pivot lies inside the icon at the perspective offset, for example
                    // half its width and 90% of its height.
                    UnityEngine.Vector2 c = v2Position;
                    c.x += v2Size.x * iconPerspectiveSenterOffset.x;
                    c.y += v2Size.y * iconPerspectiveSenterOffset.y;

                    UnityEngine.Vector2 a = new UnityEngine.Vector2(complitedAngle.Evaluate(routineProgress), 0);
                    SetPerspectiveRotation(new PerspectiveParams(
                            position:c,
                            angle: a,
                            kAngle: 1,
                            kShift: 1));

                    float scale = complitedLabelScale.Evaluate(routineProgress);
                    complitedLabel.scale = new UnityEngine.Vector2(scale, scale);
                    // Alpha is the inverse of scale, so a scale of 2 gives alpha 0.5.
                    complitedLabel.color = new UnityEngine.Color(1, 1, 1, 1 / scale);

                    float alpha = complitedAlpha.Evaluate(routineProgress);

                    UnityEngine.Color co = new UnityEngine.Color(1, 1, 1, alpha);

                    pin.color = co;
                    background.color = co;
                    progressBack.color = co;
                    progressBar.color = co;

                    icon.color = co;
                    break;

            }
            
        }

        public override void Remove()
        {
            base.Remove();

            // Both handlers are unsubscribed so the manager does not keep calling a removed icon.
            Manager.onLadderStepComplited -= LadderStepComplited;
            Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;

        }
    }
}
