using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// Adds a texture onto a render target (target = target + source), e.g. a blurred bloom layer
    /// onto the rendered frame.
    /// </summary>
    public static class AdditiveBlend
    {
        public static void Applay(Texture source, RenderTexture target)
        {
            Graphics.Blit(source, target, FilterMaterial.Get("AdditiveBlend"), 0);
        }
    }
}
