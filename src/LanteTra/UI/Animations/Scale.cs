using UnityEngine;

namespace LanteTra.UI.Animations {
    /// <summary>
    /// Moves the element's scale to the end scale; with two scales the step starts from the first.
    /// </summary>
    public class Scale : KeyFrame {
        readonly bool fromGiven;
        Vector2 from;
        readonly Vector2 to;

        public Scale(Vector2 to) {
            this.to = to;
        }

        public Scale(Vector2 from, Vector2 to) {
            this.from = from;
            this.to = to;
            fromGiven = true;
        }

        public override void Begin(Element element) {
            if (!fromGiven) from = element.scale;
        }

        public override void Apply(Element element, float t) {
            element.scale = new Vector2(Interp.Lerp(from.x, to.x, t), Interp.Lerp(from.y, to.y, t));
        }
    }
}
