// Stand-in for Unity's Graphics, GL, RenderSettings, LightmapSettings and LightProbes: settings are held; Blit copies pixels, drawing does nothing.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>Copies the source's pixels (nearest sample, scaled) into the destination (or the screen: dropped); the material is not applied.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null || source == null) return;
            Color[] dst = dest.EnsurePixels();
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dst[y * dest.width + x] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Blit(source, dest); }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public static class GL
    {
        /// <summary>Clears the active render texture's pixels to the colour when clearColor is set.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { Clear(clearDepth, clearColor, backgroundColor, 1f); }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
            RenderTexture rt = RenderTexture.active;
            if (!clearColor || rt == null) return;
            Color[] px = rt.EnsurePixels();
            for (int i = 0; i < px.Length; i++) px[i] = backgroundColor;
        }
    }

    public static class RenderSettings
    {
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox { get; set; }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
        public Texture2D lightmapDir { get; set; }
    }

    public sealed class LightProbes : Object
    {
        public SphericalHarmonicsL2[] bakedProbes { get; set; } = new SphericalHarmonicsL2[0];
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
        // The loaded scenes' baked probes are art: a scene here (blank art, no baked data) brings
        // blank probes, none, as a blank placeholder rather than nothing.
        static LightProbes s_LightProbes;
        public static LightProbes lightProbes { get { return s_LightProbes ?? (s_LightProbes = new LightProbes()); } set { s_LightProbes = value; } }
    }
}
