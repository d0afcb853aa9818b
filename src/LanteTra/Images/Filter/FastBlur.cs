using UnityEngine;

namespace LanteTra.Images.Filter
{
    /// <summary>
    /// Separable blur: each iteration blurs horizontally (pass 0) into a temporary target and
    /// vertically (pass 1) back. With a null target the source is blurred in place.
    /// </summary>
    public static class FastBlur
    {
        public static void Applay(RenderTexture source, RenderTexture target, float sizeX, float sizeY, int iterations)
        {
            if (target == null)
            {
                target = source;
            }
            var material = FilterMaterial.Get("FastBlur");
            RenderTexture tmp = RenderTexture.GetTemporary(source.width, source.height, 0);
            Texture current = source;
            for (int i = 0; i < iterations; i++)
            {
                // The spread grows with each iteration, as in a Kawase blur.
                float spread = 1f + i;
                material.SetVector("_BlurSize", new Vector4(sizeX * spread / Mathf.Max(1, source.width), sizeY * spread / Mathf.Max(1, source.height), 0, 0));
                Graphics.Blit(current, tmp, material, 0);
                Graphics.Blit(tmp, target, material, 1);
                current = target;
            }
            if (iterations <= 0 && target != source)
            {
                Graphics.Blit(source, target);
            }
            RenderTexture.ReleaseTemporary(tmp);
        }
    }
}
