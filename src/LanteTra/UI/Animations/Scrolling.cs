/*
 * Scrolls an element to a fixed offset: Begin records the current scroll position, and each Apply
 * sets both axes between it and the end offset.
 */
using UnityEngine;

namespace LanteTra.UI.Animations {
    /// <summary>Moves the element's scroll offset (scrollX, scrollY) to the end offset.</summary>
    public class Scrolling : KeyFrame {
        readonly Vector2 to;
        Vector2 from;

        public Scrolling(Vector2 to) {
            this.to = to;
        }

        public override void Begin(Element element) {
            // Read when the step begins, so the start is the scroll position at that moment, not
            // at construction.
            from = new Vector2(element.scrollX, element.scrollY);
        }

        public override void Apply(Element element, float t) {
            element.scrollX = Interp.Lerp(from.x, to.x, t);
            element.scrollY = Interp.Lerp(from.y, to.y, t);
        }
    }
}
