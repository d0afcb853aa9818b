/*
 * Holds the settings for one car instance: the path, variant, prefab ID, drag value and stage
 * range.
 */
using LanteTra.Common;
namespace DB.Activty
{
	public struct CarInstanceInfo
	{
		public string path;

		public int variant;

		public int prefabID;

		public float drag_402;

		public int stageMin;

		public int stageMax;

		/// <summary>
		/// default(CarInstanceInfo) gives stageMax 0 and variant 0, while this constructor sets
		/// them to 1 and -1.
		/// </summary>
		public CarInstanceInfo(string path, int variant = -1, int prefabID = 0)
		{
			this.path = path;
			this.variant = variant;
			this.drag_402 = 0f;
			this.stageMin = 0;
			this.stageMax = 1;
			this.prefabID = prefabID;
		}
	}
}
