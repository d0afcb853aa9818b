/*
 * Tutorial form of the race start window for illegal races: it sets the illegal background and
 * title and adds a start button that fades in on a timed sequence. Pressing it runs the caller's
 * begin action and then closes the window; when the window disappears, the button slides down and
 * fades out.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.UI.Animations;
using System;
using UnityEngine;
using Atlas = LanteTra.UI.Atlas;

namespace DB.GUI.CityMap
{
    public class TutorialIllegalRaceWindow : BeginRaceWindow
    {
        Action beginAction;
        public TutorialIllegalRaceWindow(Activty.Region region, Activty.Activity activity,  Action beginAction) : base(region, activity)
        {
            Atlas mapAltas = Atlas.Get("cityMap");
            Atlas sharedAtlas = Atlas.Get("shared");
            this.beginAction = beginAction;

            var _RaceBG = Environments.MapViewNew.textureAsset.GetObject<Texture>("begin_race.illegal");
            SetBackPicture(_RaceBG);

            SetTitle(Localization.GetString("race.title.illegal"));

            ActionSequence sequence = new ActionSequence(20, true);

            Element startButton = new BeginRaceButton(Localization.GetString("activity.action.startRace"), 1, () => {
                // beginAction runs before Remove, so the caller acts while the window still
                // exists.
                beginAction();
                Remove();
            }).Hide().AppendTo(container);
            // The button starts hidden and fades in over 0.6 at step time 1.22 of the sequence.
            sequence.Add(1.22f, () => {
                startButton.FadeIn(0.6f);
            });

            CreateRaceDesctiprion();
            sequence.CalculateDeleys();

            onDesapear += () =>
            {
                // Button moves to bottom -0.08 and fades to transparent over 0.4, which is 80% of
                // this 0.5 base.
                float constDuration = 0.5f;
                startButton.Animate(constDuration * 0.8f, new Bottom(-0.08f), new LanteTra.UI.Animations.Color(1, 1, 1, 0)
                    ).FadeOutChildrenRecursively(constDuration * 0.8f);
            };
        }
    }

}
