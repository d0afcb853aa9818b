namespace DB.Cars
{
    /// <summary>
    /// A random money reward: baseValue plus or minus up to spread, e.g. 350 and 100 give 250..450.
    /// </summary>
    public struct RandomRewardData
    {
        public readonly double baseValue;
        public readonly double spread;

        public RandomRewardData(double baseValue, double spread)
        {
            this.baseValue = baseValue;
            this.spread = spread;
        }

        public double min { get { return baseValue - spread; } }
        public double max { get { return baseValue + spread; } }

        /// <summary>
        /// Draws one reward from the range with UnityEngine.Random, rounded to a whole number.
        /// </summary>
        public int GetRandom()
        {
            double value = baseValue + spread * (UnityEngine.Random.value * 2.0 - 1.0);
            return (int)System.Math.Round(value);
        }
    }
}
