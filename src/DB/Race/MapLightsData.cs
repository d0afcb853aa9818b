using System.Collections.Generic;
using LanteTra.Common;
using UnityEngine;

namespace DB.Race
{
    /// <summary>
    /// The street lights along a race map ({"lights":[{"pos":[x,y,z],"color":[r,g,b],"range":r}]}).
    /// The shaders light the cars with the few lights nearest to the cars: UpdateLights picks the
    /// maxActive lights closest along the track to the given z and hands them to the shaders as
    /// db_pointLightPos_N (xyz and range) and db_pointLightColor_N; unused slots get range 0.
    /// </summary>
    public class MapLightsData
    {
        public const int maxActive = 4;

        struct PointLight
        {
            public Vector3 position;
            public Color color;
            public float range;
        }

        readonly PointLight[] lights;
        readonly int[] active = new int[maxActive];

        MapLightsData(PointLight[] lights)
        {
            this.lights = lights;
        }

        public int count
        {
            get { return lights.Length; }
        }

        public static MapLightsData ParseJSON(Dictionary<string, object> root)
        {
            List<object> list = root.GetArray("lights", 0);
            List<PointLight> lights = new List<PointLight>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> json = list.GetJSON(i, "{}");
                List<object> pos = json.GetArray("pos", 3);
                List<object> color = json.GetArray("color", 3);
                PointLight light = new PointLight();
                light.position = new Vector3(pos.GetFloat(0, 0f), pos.GetFloat(1, 0f), pos.GetFloat(2, 0f));
                light.color = color.Count >= 3 ? new Color(color.GetFloat(0, 1f), color.GetFloat(1, 1f), color.GetFloat(2, 1f)) : Color.white;
                light.range = json.GetFloat("range", 10f);
                lights.Add(light);
            }
            return new MapLightsData(lights.ToArray());
        }

        public void UpdateLights(float z)
        {
            for (int slot = 0; slot < maxActive; slot++)
                active[slot] = -1;

            // Keeps the maxActive nearest lights, sorted by distance, by insertion.
            for (int i = 0; i < lights.Length; i++)
            {
                float d = Mathf.Abs(lights[i].position.z - z);
                for (int slot = 0; slot < maxActive; slot++)
                {
                    if (active[slot] < 0 || d < Mathf.Abs(lights[active[slot]].position.z - z))
                    {
                        for (int k = maxActive - 1; k > slot; k--)
                            active[k] = active[k - 1];
                        active[slot] = i;
                        break;
                    }
                }
            }

            for (int slot = 0; slot < maxActive; slot++)
            {
                Vector4 pos = Vector4.zero;
                Color color = Color.black;
                if (active[slot] >= 0)
                {
                    PointLight light = lights[active[slot]];
                    pos = new Vector4(light.position.x, light.position.y, light.position.z, light.range);
                    color = light.color;
                }
                Shader.SetGlobalVector("db_pointLightPos_" + slot, pos);
                Shader.SetGlobalVector("db_pointLightColor_" + slot, color);
            }
        }
    }
}
