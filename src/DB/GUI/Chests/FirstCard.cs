/*
 * Card back that plays a short intro: each frame it advances a timer and scales itself about its
 * centre by a zoom curve, and once 0.75 seconds have passed it calls the completion callback and
 * removes itself.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Chests
{
    public class FirstCard : TexturedRect
    {
        private AnimationCurve zoomCurve;
        private AnimationCurve alphaCurve;
        private System.Action onComplited;
        private float fadeProgress = 0;

        public FirstCard(System.Action onComplited)
        {
            Atlas atlas = Atlas.Get("cards");

            // Keyframes are parsed from strings; the zoom curve is sampled with progress from 0 to
            // 1.
            zoomCurve = Common.CurveDeserealize("0:2:-0.1695761:-0.1695761;0.75:1:-1.723414:1.537986;0.9:1.15:-0.07044666:-0.07044666;1:1:-1.235613:-1.235613");
            alphaCurve = Common.CurveDeserealize("0:0:0.9183686:0.9183686;0.68:1:0.1206501:0.1206501");

            SetSprite(atlas["cards.shirt"].FlopU(), SpriteSetMode.textureOnly).Style("width:0.2473sh;height:0.3302sh;color:#ffff;");
            PrepareToPerspective();

            this.onComplited = onComplited;
        }

        public override void Update()
        {
            base.Update();

            fadeProgress += Time.deltaTime;
            // Progress runs from 0 to 1 over 0.75 seconds; e.g. 0.3 s elapsed gives 0.4 as the
            // curve input.
            float progress = fadeProgress / 0.75f;
            if (progress >= 1)
            {
                // Callback and removal are deferred to before the next update instead of running
                // inside this element's own Update.
                LanteTra.Application.ExecuteBeforeUpdate(() =>
                {
                    onComplited();
                    Remove();
                });
            }
            else
            {
                // Zoom is applied about the rect's centre so the card scales in place.
                Vector2 center = v2Position + (v2Size * 0.5f);
                SetPerspectiveRotation(new PerspectiveParams(center, Vector2.zero, 0, zoomCurve.Evaluate(progress)));
            }
        }
    }
}
