/*
 * Animates the left edge through UnitKeyFrame, starting where the element stands measured from the
 * left, then setting left.
 */
namespace LanteTra.UI.Animations {
    public class Left : UnitKeyFrame {
        public Left(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.Standing(ElementAlignH.left); }
        protected override void Set(Element element, Unit value) { element.left = value; }
    }
}
