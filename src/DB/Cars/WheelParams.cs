namespace DB.Cars
{
    /// <summary>
    /// Wheel of one axle from the prefab data: disk radius, tyre height and width in metres, and the
    /// base tyre pressure.
    /// </summary>
    public struct WheelParams
    {
        public float radius;
        public float tyreHeight;
        public float width;
        public float pressure;
    }
}
