namespace LanteTra.UI.Animations {
    /// <summary>
    /// Moves the element's pixel size correction (the amount added to each side of its rectangle)
    /// to the end rectangle; a single number is the same amount on every side, in the unit the
    /// element's correction already uses.
    /// </summary>
    public class PixrlCorrection : KeyFrame {
        readonly bool single;
        readonly float toAll;
        StyleRect to;
        float fromLeft, fromTop, fromRight, fromBottom;
        SUnit type;

        public PixrlCorrection(StyleRect to) {
            this.to = to;
        }

        public PixrlCorrection(float to) {
            toAll = to;
            single = true;
        }

        public override void Begin(Element element) {
            StyleRect c = element.pixelSizeCorrect;
            fromLeft = c.left;
            fromTop = c.top;
            fromRight = c.right;
            fromBottom = c.bottom;
            type = single ? c.unitType : to.unitType;
            if (single) to = new StyleRect(toAll, toAll, toAll, toAll, type);
        }

        public override void Apply(Element element, float t) {
            element.pixelSizeCorrect = new StyleRect(
                Interp.Lerp(fromLeft, to.left, t),
                Interp.Lerp(fromTop, to.top, t),
                Interp.Lerp(fromRight, to.right, t),
                Interp.Lerp(fromBottom, to.bottom, t),
                type);
        }
    }
}
