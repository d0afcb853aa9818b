/*
 * Fills a box with copies of one UV rectangle of a texture. SetTexture stores the texture, UV
 * rectangle, tile size and offset and puts the texture into the element's own material. SetTexture
 * and SetSize then rebuild the mesh as one quad per visible tile. Tiles at the edges are clipped
 * to the box, and their UVs are cut in the same proportion, so a partly visible tile shows only
 * its matching part of the picture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A rectangle filled with a repeated picture: tiles of tileSize pixels, each showing the UV
    /// rectangle, laid from the top-left of the box moved by offset; the tiles at the right and
    /// bottom edges are cut (with their UVs) to the box.
    /// </summary>
    public class TileTextureRect : MeshRendererElement
    {
        /// <summary>
        /// More tiles than this on one side are not built (a too small tile for the box).
        /// </summary>
        const int maxTilesPerSide = 128;

        public Texture texture { get; private set; }
        public StyleRect uv { get; private set; }
        public Vector2 tileSize { get; private set; }
        public Vector2 tileOffset { get; private set; }

        public TileTextureRect()
        {
            material = GetMaterial(shaderNormal);
            // Marking the material as not shared lets SetTexture set its _MainTex.
            materialIsShared = false;
            cashedObject.meshRenderer.sharedMaterial = material;
            uv = new StyleRect(0f, 1f, 1f, 0f, SUnit.uv);
            RenderMode_Reset();
        }

        public TileTextureRect SetTexture(Texture texture, StyleRect uv, Vector2 tileSize)
        {
            return SetTexture(texture, uv, tileSize, Vector2.zero);
        }

        public TileTextureRect SetTexture(Texture texture, StyleRect uv, Vector2 tileSize, Vector2 offset)
        {
            if (removed)
                return this;
            this.texture = texture;
            this.uv = uv;
            this.tileSize = tileSize;
            this.tileOffset = offset;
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
            if (cashedObject == null || cashedObject.mesh == null)
                return;
            var mesh = cashedObject.mesh;
            var size = v2Size;
            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();

            // A zero or negative size leaves all three lists empty, so the mesh is cleared to
            // nothing below.
            if (size.x > 0 && size.y > 0)
            {
                // A tile size of zero or less on a side falls back to the box size, so one tile
                // fills that side.
                float tw = tileSize.x > 0 ? tileSize.x : size.x;
                float th = tileSize.y > 0 ? tileSize.y : size.y;
                // The offset moves the pattern; tiles start at or before the box's left/top edge.
                float ox = tileOffset.x % tw, oy = tileOffset.y % th;
                // C# % keeps the sign of the dividend, so a positive remainder is pulled back one
                // tile. An offset of 30 with tile 100 gives ox -70, while -30 stays -30. Either
                // way, the first tile starts at or before 0.
                if (ox > 0) ox -= tw;
                if (oy > 0) oy -= th;

                // This counts the tiles needed to reach the far edge from ox, with a cap on the
                // number. For box 250, ox -70 and tile 100, ceil(320 / 100) = 4 tiles cover -70 to
                // 330.
                int nx = Mathf.Min(maxTilesPerSide, Mathf.CeilToInt((size.x - ox) / tw));
                int ny = Mathf.Min(maxTilesPerSide, Mathf.CeilToInt((size.y - oy) / th));
                for (int j = 0; j < ny; j++)
                {
                    for (int i = 0; i < nx; i++)
                    {
                        float x0 = ox + i * tw, y0 = oy + j * th;
                        float x1 = x0 + tw, y1 = y0 + th;
                        // Each tile is clipped to the box. A tile with nothing left inside is
                        // skipped and adds no vertices.
                        float cx0 = Mathf.Max(0f, x0), cy0 = Mathf.Max(0f, y0);
                        float cx1 = Mathf.Min(size.x, x1), cy1 = Mathf.Min(size.y, y1);
                        if (cx1 <= cx0 || cy1 <= cy0)
                            continue;

                        // The UVs follow the clipped fraction of the tile. In the example above,
                        // the first tile runs -70 to 30 and is clipped to 0 to 30, so u runs from
                        // 70% to 100% of the way from uv.left to uv.right.
                        float u0 = Mathf.Lerp(uv.left, uv.right, (cx0 - x0) / tw);
                        float u1 = Mathf.Lerp(uv.left, uv.right, (cx1 - x0) / tw);
                        // v goes from uv.top at the tile's y0 toward uv.bottom as y grows.
                        float v0 = Mathf.Lerp(uv.top, uv.bottom, (cy0 - y0) / th);
                        float v1 = Mathf.Lerp(uv.top, uv.bottom, (cy1 - y0) / th);

                        int b = vertices.Count;
                        vertices.Add(new Vector3(cx0, cy0, 0f));
                        vertices.Add(new Vector3(cx1, cy0, 0f));
                        vertices.Add(new Vector3(cx0, cy1, 0f));
                        vertices.Add(new Vector3(cx1, cy1, 0f));
                        uvs.Add(new Vector2(u0, v0));
                        uvs.Add(new Vector2(u1, v0));
                        uvs.Add(new Vector2(u0, v1));
                        uvs.Add(new Vector2(u1, v1));
                        // The vertices b and b+1 lie on the cy0 edge and b+2 and b+3 on the cy1
                        // edge, wound in the same order as StretchVertical's bands.
                        triangles.Add(b); triangles.Add(b + 1); triangles.Add(b + 2);
                        triangles.Add(b + 2); triangles.Add(b + 1); triangles.Add(b + 3);
                    }
                }
            }

            // Clear comes first so the old triangle list never indexes past a new, shorter vertex
            // array while the arrays are replaced.
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateBounds();
        }
    }
}
