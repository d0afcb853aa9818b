namespace LanteTra.UI.Animations {
    /// <summary>Horizontal offset of the element's centre from its parent's centre.</summary>
    public class Center : UnitKeyFrame {
        public Center(float to) : base(to) { }
        protected override Unit Get(Element element) { return element.Standing(ElementAlignH.center); }
        protected override void Set(Element element, Unit value) { element.center = value; }
    }
}
