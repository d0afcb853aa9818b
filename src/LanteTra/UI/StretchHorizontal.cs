/*
 * Draws a three-slice horizontal bar as an eight-vertex mesh: the vertex columns split the width
 * at the cap edges, and the UV columns split the sprite uvBorder in from each side. SetSprite
 * turns the border width into uv, and both SetSprite and SetSize rebuild the mesh, so the caps
 * follow size changes.
 */
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A three-slice bar along x: the left and right caps keep their width (capSize, from the
    /// constructor) and show the sprite's outer borderWidth; the middle stretches.
    /// </summary>
    public class StretchHorizontal : MeshRendererElement
    {
        /// <summary>
        /// Vertices 0-3 are the row at y 0 and 4-7 the row at y h; each pair of triangles fills the
        /// quad between two neighbouring columns.
        /// </summary>
        static readonly int[] triangles = { 0, 1, 4, 4, 1, 5, 1, 2, 5, 5, 2, 6, 2, 3, 6, 6, 3, 7 };

        Unit capSize;
        public Texture texture { get; private set; }
        StyleRect uv = new StyleRect(0f, 1f, 1f, 0f, SUnit.uv);
        float uvBorder;

        public StretchHorizontal(Unit capSize)
        {
            this.capSize = capSize;
            material = GetMaterial(shaderNormal);
            cashedObject.meshRenderer.sharedMaterial = material;
            RenderMode_Reset();
        }

        /// <summary>
        /// The sprite, with the width of its caps on the texture (pixels, or uv).
        /// </summary>
        public StretchHorizontal SetSprite(AtlasSprite sprite, Unit borderWidth)
        {
            if (removed || sprite == null)
                return this;
            texture = sprite.texture;
            uv = sprite.uv;
            float spriteUVWidth = Mathf.Abs(uv.right - uv.left);
            // A pixel border is scaled by the sprite's uv per pixel: a 10-pixel border on a
            // 100-pixel sprite spanning 0.2 uv gives uvBorder 0.02. Without a pixel size, the
            // texture width is used instead.
            if (borderWidth.type == SUnit.uv)
                uvBorder = borderWidth.value;
            else if (sprite.pixelSize.x > 0)
                uvBorder = borderWidth.value / sprite.pixelSize.x * spriteUVWidth;
            else if (texture != null && texture.width > 0)
                uvBorder = borderWidth.value / texture.width;
            else
                uvBorder = 0f;
            if (material != null && !materialIsShared)
                material.SetTexture("_MainTex", texture);
            RebuildMesh();
            return this;
        }

        public StretchHorizontal MakeDynamic()
        {
            cashedObject.mesh.MarkDynamic();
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
            // SetSize can run before the mesh exists, so the rebuild is skipped then.
            if (cashedObject == null || cashedObject.mesh == null)
                return;
            float w = v2Size.x, h = v2Size.y;
            // The cap is limited to half the width so the two caps don't overlap: a 40-pixel cap
            // on a 60-pixel bar becomes 30, which leaves no middle.
            float cap = Mathf.Min(capSize.ToPixels(h), w * 0.5f);
            // dir keeps the inner UV columns moving inward when the sprite's uv is mirrored (right
            // < left).
            float dir = uv.right >= uv.left ? 1f : -1f;
            float u0 = uv.left, u1 = uv.left + uvBorder * dir, u2 = uv.right - uvBorder * dir, u3 = uv.right;

            var mesh = cashedObject.mesh;
            mesh.vertices = new[]
            {
                new Vector3(0, 0), new Vector3(cap, 0), new Vector3(w - cap, 0), new Vector3(w, 0),
                new Vector3(0, h), new Vector3(cap, h), new Vector3(w - cap, h), new Vector3(w, h)
            };
            mesh.uv = new[]
            {
                new Vector2(u0, uv.top), new Vector2(u1, uv.top), new Vector2(u2, uv.top), new Vector2(u3, uv.top),
                new Vector2(u0, uv.bottom), new Vector2(u1, uv.bottom), new Vector2(u2, uv.bottom), new Vector2(u3, uv.bottom)
            };
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }
    }
}
