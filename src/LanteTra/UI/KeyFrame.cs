namespace LanteTra.UI
{
    /// <summary>
    /// One animated property of a step of Element.Animate (the classes of LanteTra.UI.Animations
    /// derive from it). Begin is called once when the step starts, to read the start values from
    /// the element; Apply each frame with the progress t (0..1, shaped by the step's curve, exactly
    /// 1 on the step's last frame).
    /// </summary>
    public abstract class KeyFrame
    {
        public virtual void Begin(Element element)
        {
        }

        public abstract void Apply(Element element, float t);
    }
}
