/*
 * Animates the element's height through UnitKeyFrame from its current height; an auto height
 * starts at 0 pixels.
 */
namespace LanteTra.UI.Animations {
    public class Height : UnitKeyFrame {
        public Height(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.height; }
        protected override void Set(Element element, Unit value) { element.height = value; }
    }
}
