namespace DB.Cars
{
    /// <summary>
    /// Suspension of one axle from the prefab data. A configurable variant holds ranges (the Min and
    /// Max fields) that the player's settings pick from; a fixed one holds the plain values.
    /// </summary>
    public struct SuspensionParams
    {
        public bool configurable;

        public float fixedHeight;
        public float stroke;
        public float stiffness;
        public float damping;

        public float fixedHeightMin;
        public float fixedHeightMax;
        public float strokeMin;
        public float strokeMax;
        public float stiffnessMin;
        public float stiffnessMax;
        public float dampingMin;
        public float dampingMax;
    }
}
