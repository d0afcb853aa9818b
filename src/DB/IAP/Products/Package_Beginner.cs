namespace DB.IAP.Products
{
	/// <summary>
	/// The beginner package as the store sells it (the registered Packs.Beginner is one); the
	/// old beginner offer asks the store for it by this type.
	/// </summary>
	public abstract class Package_Beginner : ConsumableProduct
	{
		public Package_Beginner(string storeId, string unifyName, float value) : base(storeId, unifyName, value)
		{
		}
	}
}
