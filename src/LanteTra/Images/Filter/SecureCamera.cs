using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// The post-processing of the secure camera: copies the rendered frame to the destination
    /// through the secure-camera shader.
    /// </summary>
    public static class SecureCamera
    {
        public static void Applay(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, FilterMaterial.Get("SecureCamera"), 0);
        }
    }
}
