namespace LanteTra.UI
{
    /// <summary>
    /// A length in percent of the parent: new Percent(100) is the whole parent. Stands wherever
    /// a Unit is taken.
    /// </summary>
    public struct Percent
    {
        public float value;

        public Percent(float value)
        {
            this.value = value;
        }

        public static implicit operator Unit(Percent p)
        {
            return new Unit(p.value, SUnit.percent);
        }
    }
}
