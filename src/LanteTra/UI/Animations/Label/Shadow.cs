using UnityEngine;

namespace LanteTra.UI.Animations.Label {
    /// <summary>
    /// Moves a label's drop shadow (colour, width, edge softness, offset in texture pixels) from the
    /// first set of values to the second. On an element that is not a label it does nothing.
    /// </summary>
    public class Shadow : KeyFrame {
        readonly UnityEngine.Color fromColor, toColor;
        readonly float fromWidth, toWidth, fromSmooth, toSmooth;
        readonly Vector2 fromOffset, toOffset;

        public Shadow(UnityEngine.Color fromColor, float fromWidth, float fromSmooth, Vector2 fromOffset,
                      UnityEngine.Color toColor, float toWidth, float toSmooth, Vector2 toOffset) {
            this.fromColor = fromColor;
            this.fromWidth = fromWidth;
            this.fromSmooth = fromSmooth;
            this.fromOffset = fromOffset;
            this.toColor = toColor;
            this.toWidth = toWidth;
            this.toSmooth = toSmooth;
            this.toOffset = toOffset;
        }

        public override void Begin(Element element) {
        }

        public override void Apply(Element element, float t) {
            var label = element as global::LanteTra.UI.Label;
            if (label == null) return;
            label.SDF_Effect_DropShadow(
                Interp.Lerp(fromColor, toColor, t),
                Interp.Lerp(fromWidth, toWidth, t),
                Interp.Lerp(fromSmooth, toSmooth, t),
                Interp.Lerp(fromOffset, toOffset, t));
        }
    }
}
