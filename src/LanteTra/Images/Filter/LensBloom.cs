using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// Lens bloom: the bloom layer, modulated by the lens dirt texture, is added onto the target.
    /// </summary>
    public static class LensBloom
    {
        public static void Applay(Texture2D dirt, RenderTexture bloom, RenderTexture target)
        {
            var material = FilterMaterial.Get("LensBloom");
            material.SetTexture("_DirtTex", dirt);
            Graphics.Blit(bloom, target, material, 0);
        }
    }
}
