namespace DB.Cars
{
    /// <summary>
    /// Integer figures of a car shown in the garage and the dealer (see Car.GetCarScores).
    /// </summary>
    public class CarScores
    {
        public int rating;
        public int power;
        public int speed;
        public int acceleration;
        public int grip;
        public int transmissionTime;
    }
}
