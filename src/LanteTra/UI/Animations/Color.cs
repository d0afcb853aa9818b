namespace LanteTra.UI.Animations {
    /// <summary>
    /// Moves the element's colour (tint and alpha) to the end colour; with two colours the step
    /// starts from the first instead of the current one.
    /// </summary>
    public class Color : KeyFrame {
        readonly bool fromGiven;
        UnityEngine.Color from;
        readonly UnityEngine.Color to;

        public Color(UnityEngine.Color to) {
            this.to = to;
        }

        public Color(UnityEngine.Color from, UnityEngine.Color to) {
            this.from = from;
            this.to = to;
            fromGiven = true;
        }

        public Color(float r, float g, float b) : this(new UnityEngine.Color(r, g, b, 1f)) {
        }

        public Color(float r, float g, float b, float a) : this(new UnityEngine.Color(r, g, b, a)) {
        }

        public override void Begin(Element element) {
            if (!fromGiven) from = element.color;
        }

        public override void Apply(Element element, float t) {
            element.color = new UnityEngine.Color(
                Interp.Lerp(from.r, to.r, t),
                Interp.Lerp(from.g, to.g, t),
                Interp.Lerp(from.b, to.b, t),
                Interp.Lerp(from.a, to.a, t));
        }
    }
}
