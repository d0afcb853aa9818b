/*
 * Animates the top edge through UnitKeyFrame, starting where the element stands measured from the
 * top, then setting top.
 */
namespace LanteTra.UI.Animations {
    public class Top : UnitKeyFrame {
        public Top(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.Standing(ElementAlignV.top); }
        protected override void Set(Element element, Unit value) { element.top = value; }
    }
}
