namespace DB.Cars
{
    /// <summary>
    /// Gear ratios from the prefab data ("gbx"): gear_0 is first gear, gearsCount of them are used,
    /// and every ratio is multiplied by finalGear at the wheels.
    /// </summary>
    public struct TransmissionParams
    {
        public int gearsCount;
        public float finalGear;
        public float gear_0;
        public float gear_1;
        public float gear_2;
        public float gear_3;
        public float gear_4;
        public float gear_5;

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return gear_0;
                    case 1: return gear_1;
                    case 2: return gear_2;
                    case 3: return gear_3;
                    case 4: return gear_4;
                    case 5: return gear_5;
                }
                throw new System.Exception("Gear index overflow " + index);
            }
        }
    }
}
