using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// The materials of the image filters, one per filter shader ("Hidden/LanteTra/Filter/&lt;name&gt;"),
    /// made on first use and kept.
    /// </summary>
    internal static class FilterMaterial
    {
        static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>(8);

        public static Material Get(string filterName)
        {
            Material material;
            if (materials.TryGetValue(filterName, out material) && material != null)
            {
                return material;
            }
            material = new Material(Shader.Find("Hidden/LanteTra/Filter/" + filterName));
            material.name = "Filter." + filterName;
            materials[filterName] = material;
            return material;
        }
    }
}
