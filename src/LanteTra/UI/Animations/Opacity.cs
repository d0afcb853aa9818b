namespace LanteTra.UI.Animations {
    /// <summary>Moves the element's opacity (the fading factor over its colour) to the end value.</summary>
    public class Opacity : KeyFrame {
        readonly float to;
        float from;

        public Opacity(float to) {
            this.to = to;
        }

        public override void Begin(Element element) {
            from = element.opacity;
        }

        public override void Apply(Element element, float t) {
            element.opacity = Interp.Lerp(from, to, t);
        }
    }
}
