using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// Writes into target the colour of one texture with the alpha of another.
    /// </summary>
    public static class ColorAlphaMerge
    {
        public static void Applay(Texture color, Texture alpha, RenderTexture target)
        {
            var material = FilterMaterial.Get("ColorAlphaMerge");
            material.SetTexture("_AlphaTex", alpha);
            Graphics.Blit(color, target, material, 0);
        }
    }
}
