using DB.Environments;

namespace DB.Cars
{
    /// <summary>
    /// One car offered by the dealer: its model, class, rating (from Car.GetCarScores) and price.
    /// </summary>
    public class DealerInstanceData
    {
        public readonly int model;
        public readonly CarClass carClass;
        public readonly int rating;
        public readonly CarPrice carPrice;

        public DealerInstanceData(int model, CarClass carClass, int rating, CarPrice carPrice)
        {
            this.model = model;
            this.carClass = carClass;
            this.rating = rating;
            this.carPrice = carPrice;
        }
    }
}
