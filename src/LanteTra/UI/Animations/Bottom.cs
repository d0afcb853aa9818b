/*
 * Animates the bottom edge through UnitKeyFrame, starting where the element stands measured from
 * the bottom, then setting bottom.
 */
namespace LanteTra.UI.Animations {
    public class Bottom : UnitKeyFrame {
        public Bottom(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.Standing(ElementAlignV.bottom); }
        protected override void Set(Element element, Unit value) { element.bottom = value; }
    }
}
