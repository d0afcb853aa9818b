using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// Draws a texture into a pixel rectangle (x, y, width, height) of a render target.
    /// </summary>
    public static class Blit
    {
        public static void Applay(Texture source, int x, int y, int width, int height, RenderTexture target)
        {
            var material = FilterMaterial.Get("Blit");
            float targetWidth = target.width > 0 ? target.width : 1;
            float targetHeight = target.height > 0 ? target.height : 1;
            // The rectangle in target UV space: offset (x, y), size (z, w).
            material.SetVector("_Rect", new Vector4(x / targetWidth, y / targetHeight, width / targetWidth, height / targetHeight));
            Graphics.Blit(source, target, material, 0);
        }
    }
}
