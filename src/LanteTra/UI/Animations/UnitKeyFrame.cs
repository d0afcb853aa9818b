namespace LanteTra.UI.Animations {
    /// <summary>
    /// Base of the position and size animations (Left, Top, Width, ...): the value moves from the
    /// element's current one to the given end value, in the unit the element already uses for it
    /// (Left(100) on a percent left ends at 100%, on a screen-height left at 100sh). A side that
    /// does not place the element starts where the element stands, in the unit of what places it
    /// on that axis (Top(0.5f) on a box placed by bottom:0.25sh ends at 0.5sh: Element.Standing).
    /// </summary>
    public abstract class UnitKeyFrame : KeyFrame {
        readonly float to;
        float from;
        SUnit type;

        protected UnitKeyFrame(float to) {
            this.to = to;
        }

        protected abstract Unit Get(Element element);
        protected abstract void Set(Element element, Unit value);

        public override void Begin(Element element) {
            Unit u = Get(element);
            from = u.value;
            type = u.type;
            // A length set auto starts at 0 pixels.
            if (type == SUnit.auto || type == SUnit.invalid) {
                from = 0;
                type = SUnit.pixel;
            }
        }

        public override void Apply(Element element, float t) {
            Set(element, new Unit(Interp.Lerp(from, to, t), type));
        }
    }
}
