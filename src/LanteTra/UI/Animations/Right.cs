/*
 * Animates the right edge through UnitKeyFrame, starting where the element stands measured from
 * the right, then setting right.
 */
namespace LanteTra.UI.Animations {
    public class Right : UnitKeyFrame {
        public Right(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.Standing(ElementAlignH.right); }
        protected override void Set(Element element, Unit value) { element.right = value; }
    }
}
