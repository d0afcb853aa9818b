using UnityEngine.Purchasing;
namespace DB.IAP.Products.Packs
{
	/// <summary>
	/// Разблокирует второй регион
	/// </summary>
	public class Region_2 : ConsumableProduct
	{
		/// <summary>
		/// Registered under the store id, the unified name and the value 9, which RecordPurchase
		/// adds to lifetime value.
		/// </summary>
		public Region_2()
			: base("packege_region_2", "Package.Region.2", 9)
		{
		}
	}
}
