/*
 * Builds the window for a phased event: a reward panel with a progress bar that fills in thirds
 * across three phases, one reward slot per phase, and a completed banner once the event is over.
 * The constructor subscribes to the activity's progress and phase events, and Remove detaches
 * them. CreateContent builds the panel after the base content. Later, ProgressChanged re-animates
 * the bar and PhaseChanged swaps the start controls for the banner. Appear and close animations go
 * through the inherited oppeningSequence and onDesapear hooks.
 */
using System.Collections.Generic;
using LanteTra;
// using LanteTra.Animations; (no such namespace in this version)
using LanteTra.UI;
using UnityEngine;
using EventManager = LanteTra.Utils.EventManager;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.CityMap.Special
{
    public class PhasedEventWindow : EventWindow
    {
        /// <summary>
        /// Same activity the base class holds, typed as PhasedEvent so that phase, progress and
        /// phases can be read.
        /// </summary>
        protected readonly Activty.Events.PhasedEvent phasedEventActivity;

        private Element phaseProgress;

        public PhasedEventWindow(Activty.Region region, Activty.Events.PhasedEvent activity)
            : base(region, activity)
        {
            phasedEventActivity = activity;
            phasedEventActivity.onProgressChanged += ProgressChanged;
            phasedEventActivity.onPhaseChanged += PhaseChanged;
        }

        protected override void CreateContent()
        {
            base.CreateContent();
            CreatePhasedReward();
            // An event that is already finished or expired when the window opens gets the
            // completed banner, with its appear animation, in place of boosters and the expiry
            // timer.
            if (phasedEventActivity.complitedOrExpired)
            {
                boosterHolder.Remove();
                CreateEventComplitedGUI(needAppearAnimation: true);
                RemoveExpireTimer();
            }
        }

        #region Phased reward

        private void CreatePhasedReward()
        {
            var rewardPanel = new Rect().Style("width:.868sh;height:.30sh;color:#fff1;").AppendTo(container);
            CreatePhaseProgress(rewardPanel);
            CreatePhasedRewardsContainers(rewardPanel);
        }

        private void CreatePhaseProgress(Element parent)
        {
            // Screens with an aspect ratio below 1.4 get a shorter bar; the front sprite reuses
            // this factor so both layers stay the same length.
            float koeff = LanteTra.UI.GUI.aspectRation < 1.4f ? .6421f : .7421f;
            var progress_back = new StretchHorizontal(new ScreenHeight(.0092f))
               .SetSprite(atlasMap["window.phased.progress.back"], 7)
               .Style($"width:{koeff.ToString(System.Globalization.CultureInfo.InvariantCulture)}sh;bottom:.0289sh;left:.0276sh;color:#fff0;")
                .AppendTo(parent)
                .Animate(.2f)
                .Animate(.3f, new Animations.Color(Color.white));

            // Fill rect that starts at 0% width; the front sprite is its child, so widening this
            // rect shows more of the filled bar.
            phaseProgress = new Rect()
                .Style($"height:100%;width:0%;")
                .AppendTo(progress_back);




            new StretchHorizontal(new ScreenHeight(.0092f))
                .SetSprite(atlasMap["window.phased.progress.front"], 7)
                .Style($"width:{koeff.ToString(System.Globalization.CultureInfo.InvariantCulture)}sh;color:#fff0;")
                .AppendTo(phaseProgress)
                .Animate(.3f)
                .Animate(.3f, new Animations.Color(Color.white));


            phaseProgress
                .Animate(.3f)
                .Animate(.4f, new Animations.Width(GetProgressWidth(phasedEventActivity)));

            onDesapear += () => progress_back.FadeOutRecursively(.2f);
        }

        private void CreatePhasedRewardsContainers(Element parent)
        {
            float koeff = LanteTra.UI.GUI.aspectRation < 1.4f ? .198f : .248f;
            int i = 0;
            foreach (var phase in phasedEventActivity.phases)
            {
                var slot = Reward._PhaseReward.CreateElement(phase);
                slot.AppendTo(parent);
                // Slots start .1sh left of their final place: with koeff .248, the third slot (i =
                // 2) starts at .581sh and slides to .681sh.
                slot.left = new ScreenHeight(.085f + i * koeff);
                // Per-iteration copy for the lambda; capturing i would read its value after later
                // increments.
                var slot_i = i;
                // The start time drops with the index (.4, .33, .26 for the first three slots), so
                // later slots appear first.
                oppeningSequence.Add((.4f - i * 0.07f), () =>
                {
                    slot.Appear();
                    slot.Animate(.2f, new Animations.Left(.185f + slot_i * koeff));
                });

                onDesapear += () => slot.FadeOutRecursively(.2f);

                i++;
            }
        }

        private void ProgressChanged(Activty.Events.PhasedEvent activity)
        {
            // Progress events can still arrive after removal, and events from any other activity
            // are ignored.
            if (removed) return;

            if (phasedEventActivity != activity) return;
            phaseProgress
                .Animate(.5f)
                .Animate(.4f, new Animations.Width(GetProgressWidth(activity)));
        }

        /// <summary>
        /// Maps phase and in-phase progress onto a 0 to 100 fill, one third per phase: phase_2 with
        /// currentPhaseProgress .5 gives .5 * 33.33 + 33.33 = 49.995. Any other phase, such as
        /// complited, gives a full 100.
        /// </summary>
        float GetProgressWidth(Activty.Events.PhasedEvent activity)
        {
            switch (activity.phase)
            {
                case Activty.Events.EventPhase.phase_1: return activity.currentPhaseProgress * 33.33f;
                case Activty.Events.EventPhase.phase_2: return activity.currentPhaseProgress * 33.33f + 33.33f;
                case Activty.Events.EventPhase.phase_3: return activity.currentPhaseProgress * 33.33f + 66.66f;
                default: return 100;
            }
        }


        /// <summary>
        /// Adds the completed label and icon to container. With needAppearAnimation, both start
        /// transparent and offset and are slid in by the opening sequence; without it, they show at
        /// once, as when the event completes while the window is open.
        /// </summary>
        private void CreateEventComplitedGUI(bool needAppearAnimation)
        {
            var holder = new Rect().Style("width:.4315sh;height:.38sh;top:.02sh;right:.105sh;color:#fff1;").AppendTo(container);
            var complitedLabel = new Label(new ScreenHeight(.05f), Font.TextAlign.center, Font.TextVAlign.top)
                    .SetText(Localization.GetString("raceWindow.phased.completed"))
                    .SetColorFilling(Color.white, new Color(.55f, .75f, .98f), Font.FontColorFilling.verticalGradient)
                    .Style($"width:100%;height:.05sh;top:.04sh;right:0sh;")
                    .AppendTo(holder) as Label;

            var icon = new TexturedRect()
               .SetSprite(atlasMap["window.event.complited"], SpriteSetMode.textureAndSize)
               .Style($"center:0px;bottom:.05sh;")
               .AppendTo(holder);

            if (needAppearAnimation)
            {
                complitedLabel.color = new Color(1, 1, 1, 0);
                complitedLabel.right = new ScreenHeight(-.1f);

                // The label slides from -.1sh to 0 and fades in at .2s; the callback given to
                // Animate adds the drop shadow.
                oppeningSequence.Add(.2f, () =>
                {
                    complitedLabel
                       .Animate(.2f, () =>
                       {
                           complitedLabel.SDF_Effect_DropShadow(new Color(182f / 255f, 249f / 255f, 1, .31f), .1f, .33f, Vector2.zero);
                       }
                       , new Animations.Color(Color.white)
                       , new Animations.Right(0));
                });


                icon.color = new Color(1, 1, 1, 0);
                icon.center = new ScreenHeight(-.1f);

                oppeningSequence.Add(.32f, () =>
                {
                    icon
                       .Animate(.2f
                       , new Animations.Color(Color.white)
                       , new Animations.Center(0));
                });
            }


            // On close, the label's SDF effect is cleared before it slides out and fades, and the
            // icon slides and fades the same way.
            onDesapear += () =>
                {
                    complitedLabel.SDF_Effect_None();

                    complitedLabel.Animate(.2f,
                          new Animations.Right(.1f),
                          new Animations.Color(new Color(1, 1, 1, 0))
                          );


                    icon.Animate(.2f
                       , new Animations.Center(.1f)
                       , new Animations.Color(new Color(1, 1, 1, 0)));
                };

        }

        /// <summary>
        /// Only the complited phase changes the window: it shows the banner without animation and
        /// removes the expiry timer, boosters and start button.
        /// </summary>
        private void PhaseChanged(Activty.Events.PhasedEvent activity, Activty.Events.EventPhase newPhase)
        {
            Debug.Log("Phase changed! " + newPhase);
            if (newPhase == Activty.Events.EventPhase.complited)
            {
                Debug.Log("Событие завершено!");
                CreateEventComplitedGUI(needAppearAnimation: false);
                RemoveExpireTimer();
                boosterHolder.Remove();
                RemoveStartButton();
            }
        }

        #endregion

        public override void Remove()
        {
            base.Remove();
            phasedEventActivity.onProgressChanged -= ProgressChanged;
            phasedEventActivity.onPhaseChanged -= PhaseChanged;
        }
    }
}
