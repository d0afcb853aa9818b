namespace LanteTra.UI
{
    /// <summary>
    /// A length in screen heights: new ScreenHeight(0.05f) is 5% of the screen height. Stands
    /// wherever a Unit is taken.
    /// </summary>
    public struct ScreenHeight
    {
        public float value;

        public ScreenHeight(float value)
        {
            this.value = value;
        }

        public static implicit operator Unit(ScreenHeight sh)
        {
            return new Unit(sh.value, SUnit.screenHeight);
        }

        public static ScreenHeight operator +(ScreenHeight sh, float add)
        {
            return new ScreenHeight(sh.value + add);
        }

        public static ScreenHeight operator *(ScreenHeight sh, float multiplier)
        {
            return new ScreenHeight(sh.value * multiplier);
        }
    }
}
