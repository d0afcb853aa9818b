/*
 * Builds a bar mesh of three stacked quads that stretches only along y. The constructor fixes the
 * on-screen cap height. SetSprite turns the sprite's border into a height in UV units and gives
 * the texture to the material. SetSprite and SetSize then both rebuild the eight-vertex mesh from
 * the current size, UV rectangle and border.
 */
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A three-slice bar along y: the top and bottom caps keep their height (capSize, from the
    /// constructor) and show the sprite's outer borderWidth; the middle stretches.
    /// </summary>
    public class StretchVertical : MeshRendererElement
    {
        /// <summary>
        /// There are two triangles per band. The vertices come in left/right pairs, one pair per
        /// row (0-1 at y 0, 2-3 at cap, 4-5 at h - cap, 6-7 at h), so band i uses rows i and i+1.
        /// </summary>
        static readonly int[] triangles = { 0, 1, 2, 2, 1, 3, 2, 3, 4, 4, 3, 5, 4, 5, 6, 6, 5, 7 };

        Unit capSize;
        public Texture texture { get; private set; }
        StyleRect uv = new StyleRect(0f, 1f, 1f, 0f, SUnit.uv);
        /// <summary>
        /// This is the cap height on the texture in UV units, set by SetSprite. It stays 0 until a
        /// sprite is set, which makes the caps show no texture height.
        /// </summary>
        float uvBorder;

        public StretchVertical(Unit capSize)
        {
            this.capSize = capSize;
            material = GetMaterial(shaderNormal);
            cashedObject.meshRenderer.sharedMaterial = material;
            RenderMode_Reset();
        }

        /// <summary>
        /// The sprite, with the height of its caps on the texture (pixels, or uv).
        /// </summary>
        public StretchVertical SetSprite(AtlasSprite sprite, Unit borderWidth)
        {
            if (removed || sprite == null)
                return this;
            texture = sprite.texture;
            uv = sprite.uv;
            // A pixel border is scaled by the sprite's own UV height. For example, a 10 px border
            // on a 40 px high sprite that spans 0.5 in v gives 10 / 40 * 0.5 = 0.125.
            float spriteUVHeight = Mathf.Abs(uv.top - uv.bottom);
            if (borderWidth.type == SUnit.uv)
                uvBorder = borderWidth.value;
            else if (sprite.pixelSize.y > 0)
                uvBorder = borderWidth.value / sprite.pixelSize.y * spriteUVHeight;
            else if (texture != null && texture.height > 0)
                uvBorder = borderWidth.value / texture.height;
            else
                uvBorder = 0f;
            if (material != null && !materialIsShared)
                material.SetTexture("_MainTex", texture);
            RebuildMesh();
            return this;
        }

        public override Element SetSize(Vector2 v2NS)
        {
            base.SetSize(v2NS);
            RebuildMesh();
            return this;
        }

        void RebuildMesh()
        {
            // Without the cached mesh there is nothing to write into, so the mesh stays as it was.
            if (cashedObject == null || cashedObject.mesh == null)
                return;
            float w = v2Size.x, h = v2Size.y;
            // The cap Unit is resolved against the width and limited to half the height so the
            // caps never cross. With a 20 px cap and h 30, cap is 15 and the middle band is empty.
            float cap = Mathf.Min(capSize.ToPixels(w), h * 0.5f);
            // dir moves the border inward from both ends whichever way v runs. With top 0.9,
            // bottom 0.5 and uvBorder 0.1, v1 is 0.8 and v2 is 0.6.
            float dir = uv.top >= uv.bottom ? -1f : 1f;
            float v0 = uv.top, v1 = uv.top + uvBorder * dir, v2 = uv.bottom - uvBorder * dir, v3 = uv.bottom;

            var mesh = cashedObject.mesh;
            mesh.vertices = new[]
            {
                new Vector3(0, 0), new Vector3(w, 0),
                new Vector3(0, cap), new Vector3(w, cap),
                new Vector3(0, h - cap), new Vector3(w, h - cap),
                new Vector3(0, h), new Vector3(w, h)
            };
            mesh.uv = new[]
            {
                new Vector2(uv.left, v0), new Vector2(uv.right, v0),
                new Vector2(uv.left, v1), new Vector2(uv.right, v1),
                new Vector2(uv.left, v2), new Vector2(uv.right, v2),
                new Vector2(uv.left, v3), new Vector2(uv.right, v3)
            };
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }
    }
}
