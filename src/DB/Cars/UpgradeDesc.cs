using System.Collections.Generic;
using DB.Physic.Car;
using DB.Progress;
using LanteTra.Common;

namespace DB.Cars
{
    /// <summary>
    /// One upgrade of a car prefab's tuning tree (prefab "upgrades.list"). Stored in a sparse array
    /// indexed by id, so a slot with no upgrade is a default value with initialiazed false.
    /// JSON: {"id":3,"name":"intake","icon":"intake","price":1500,"res":[packed,...],"links":[0],"x":1,"y":0,
    /// "affect":4}; a packed resource holds the resource id in its low 8 bits and the count above
    /// (see ResourceNeed), and affect is a ParamsChangedMask.
    /// </summary>
    public struct UpgradeDesc
    {
        public bool initialiazed;
        public int id;
        public string name;
        /// <summary>
        /// Sprite of the upgrade in the tuning icons atlas ("icon", by default the name).
        /// </summary>
        public string icon;
        public int price;

        public ResourceNeed resource_0;
        public ResourceNeed resource_1;
        public ResourceNeed resource_2;
        public ResourceNeed resource_3;

        /// <summary>
        /// Upgrades that open this one: it becomes available once any of them is installed; id 0
        /// means "available from the start".
        /// </summary>
        public int[] links;

        /// <summary>
        /// Cell of the icon in the tuning tree.
        /// </summary>
        public float positionX;
        public float positionY;

        /// <summary>
        /// Parameters of the car that change when this upgrade is installed.
        /// </summary>
        public ParamsChangedMask affectMask;

        public static UpgradeDesc ParseJSON(Dictionary<string, object> json)
        {
            var result = new UpgradeDesc();
            result.initialiazed = true;
            result.id = json.GetInt("id", 0);
            result.name = json.ContainsKey("name") ? json.GetString("name") : result.id.ToString();
            result.icon = json.ContainsKey("icon") ? json.GetString("icon") : result.name;
            result.price = json.GetInt("price", 0);

            var res = json.GetArray("res", 4);
            result.resource_0 = new ResourceNeed(res.Count > 0 ? res.GetInt(0, 0) : 0);
            result.resource_1 = new ResourceNeed(res.Count > 1 ? res.GetInt(1, 0) : 0);
            result.resource_2 = new ResourceNeed(res.Count > 2 ? res.GetInt(2, 0) : 0);
            result.resource_3 = new ResourceNeed(res.Count > 3 ? res.GetInt(3, 0) : 0);

            var links = json.GetArray("links", 1);
            result.links = new int[links.Count];
            for (int i = 0; i < links.Count; i++)
                result.links[i] = links.GetInt(i, 0);

            result.positionX = json.GetFloat("x", 0);
            result.positionY = json.GetFloat("y", 0);
            result.affectMask = (ParamsChangedMask)json.GetInt("affect", 0);

            return result;
        }

        /// <summary>
        /// True when the player can install it now: every resource is in stock or can be crafted,
        /// and there is enough silver for the price.
        /// </summary>
        public bool CheckReady()
        {
            if (!initialiazed)
                return false;

            if (!Resource.CheckResourcesWithCraft(resource_0, resource_1, resource_2, resource_3))
                return false;

            return PlayerState.silver >= price;
        }

        public override string ToString()
        {
            return "upgrade " + id + " " + name;
        }
    }
}
