namespace DB
{
    /// <summary>
    /// A span of floats from min to max (min is not forced below max).
    /// </summary>
    public struct Range
    {
        public float min;
        public float max;

        public Range(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// The value at the position t of the span: min at 0, max at 1 (t is not clamped).
        /// </summary>
        public float GetLerpPosition(float t)
        {
            return min + (max - min) * t;
        }

        public override string ToString()
        {
            return min + ".." + max;
        }
    }
}
