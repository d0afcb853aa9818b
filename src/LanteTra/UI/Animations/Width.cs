/*
 * Animates the element's width through UnitKeyFrame from its current width; an auto width starts
 * at 0 pixels.
 */
namespace LanteTra.UI.Animations {
    public class Width : UnitKeyFrame {
        public Width(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.width; }
        protected override void Set(Element element, Unit value) { element.width = value; }
    }
}
