namespace LanteTra.UI.Animations {
    /// <summary>Changes nothing: a step of only a Delay waits its time before the next step.</summary>
    public class Delay : KeyFrame {
        public Delay() {
        }

        public override void Begin(Element element) {
        }

        public override void Apply(Element element, float t) {
        }
    }
}
