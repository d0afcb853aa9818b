namespace LanteTra.UI.Animations {
    /// <summary>Vertical offset of the element's middle from its parent's middle.</summary>
    public class Middle : UnitKeyFrame {
        public Middle(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.Standing(ElementAlignV.middle); }
        protected override void Set(Element element, Unit value) { element.middle = value; }
    }
}
