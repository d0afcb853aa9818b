using System.Collections.Generic;
using DB.Cars;

namespace DB.GUI
{
	/// <summary>
	/// Model ids of the cars the store sells, read from the car instances those products grant
	/// (carsInstance/dealer/...), so a product's ownership check and the car it adds agree.
	/// </summary>
	public static class ModelID
	{
		static readonly Dictionary<string, int> models = new Dictionary<string, int>();

		public static int Honda_S2000
		{
			get { return ModelOf("carsInstance/dealer/b.s2000"); }
		}

		public static int Honda_Evo9
		{
			get { return ModelOf("carsInstance/dealer/c.evo9"); }
		}

		/// <summary>The model of a car instance file, read once.</summary>
		static int ModelOf(string instancePath)
		{
			int model;
			if (!models.TryGetValue(instancePath, out model))
			{
				model = CarDefenition.ParceInstanceDefinitionFromResource(instancePath).model;
				models[instancePath] = model;
			}
			return model;
		}
	}
}
