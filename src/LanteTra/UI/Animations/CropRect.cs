namespace LanteTra.UI.Animations {
    /// <summary>
    /// Crops the element to a rectangle that moves from the first to the second (both in the first
    /// one's unit), e.g. a reveal that opens from the middle.
    /// </summary>
    public class CropRect : KeyFrame {
        readonly StyleRect from;
        readonly StyleRect to;

        public CropRect(StyleRect from, StyleRect to) {
            this.from = from;
            this.to = to;
        }

        public override void Begin(Element element) {
        }

        public override void Apply(Element element, float t) {
            element.Crop(new StyleRect(
                Interp.Lerp(from.left, to.left, t),
                Interp.Lerp(from.top, to.top, t),
                Interp.Lerp(from.right, to.right, t),
                Interp.Lerp(from.bottom, to.bottom, t),
                from.unitType));
        }
    }
}
