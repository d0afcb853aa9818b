namespace LanteTra.UI.Animations.Label {
    /// <summary>
    /// Moves a label's glow (colour, width, edge softness) from the first set of values to the
    /// second. On an element that is not a label it does nothing.
    /// </summary>
    public class Overglow : KeyFrame {
        readonly UnityEngine.Color fromColor, toColor;
        readonly float fromWidth, toWidth, fromSmooth, toSmooth;

        public Overglow(UnityEngine.Color fromColor, float fromWidth, float fromSmooth,
                        UnityEngine.Color toColor, float toWidth, float toSmooth) {
            this.fromColor = fromColor;
            this.fromWidth = fromWidth;
            this.fromSmooth = fromSmooth;
            this.toColor = toColor;
            this.toWidth = toWidth;
            this.toSmooth = toSmooth;
        }

        public override void Begin(Element element) {
        }

        public override void Apply(Element element, float t) {
            var label = element as global::LanteTra.UI.Label;
            if (label == null) return;
            label.SDF_Effect_Overglow(
                Interp.Lerp(fromColor, toColor, t),
                Interp.Lerp(fromWidth, toWidth, t),
                Interp.Lerp(fromSmooth, toSmooth, t));
        }
    }
}
