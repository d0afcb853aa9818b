using UnityEngine;

namespace DB.Environments
{
    /// <summary>
    /// The city map's scene object: one child per region, named "region_0", "region_1", …; only
    /// the regions in the visibility mask are shown (the map hides the others while it stands on
    /// one region, and shows two during the slide between them).
    /// </summary>
    public class CityMapScene
    {
        readonly GameObject root;

        public CityMapScene(GameObject root)
        {
            this.root = root;
        }

        /// <summary>
        /// Bit i of the mask shows region i (1 &lt;&lt; id).
        /// </summary>
        public void SetRegionVisibility(int mask)
        {
            if (root == null)
                return;
            Transform transform = root.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                int id;
                if (!child.name.StartsWith("region_") || !int.TryParse(child.name.Substring(7), out id))
                    continue;
                child.gameObject.SetActive((mask & (1 << id)) != 0);
            }
        }
    }
}
