using UnityEngine;

namespace LanteTra.UI.Animations {
    /// <summary>
    /// Scale given by a curve over the step's progress (the same factor on both axes), e.g. a
    /// bounce that overshoots and settles.
    /// </summary>
    public class ScaleCustom : KeyFrame {
        readonly AnimationCurve curve;

        public ScaleCustom(AnimationCurve curve) {
            this.curve = curve;
        }

        public override void Begin(Element element) {
        }

        public override void Apply(Element element, float t) {
            float s = curve != null ? curve.Evaluate(t) : t;
            element.scale = new Vector2(s, s);
        }
    }
}
