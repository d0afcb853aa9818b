/*
 * A Panel draws a nine-slice rectangle: a 4×4 grid of 16 vertices forms 9 cells (18 triangles), so
 * the corners keep the border size while the edges and centre stretch. SetSize places the vertex
 * grid in pixels from the size and border width. SetTexture places the matching UV grid from a
 * texture region and a border width. Both fill static arrays shared by all panels and then assign
 * them to this panel's mesh. PrepareMesh writes the triangles once, on whichever of the two is
 * called first.
 */
using UnityEngine;

namespace LanteTra.UI {
    public class Panel : MeshRendererElement {
        bool meshInited = false;

        /// <summary>
        /// Scratch buffers shared by every Panel. Each call refills them completely and assigns
        /// them to its own mesh before returning.
        /// </summary>
        static Vector3[] sVertex = new Vector3[16];
        static Vector2[] sUV = new Vector2[16];

        /// <summary>
        /// Indices into the 4×4 vertex grid, numbered row by row: row r, column c is index 4r+c.
        /// Each pair of triangles covers one cell. For example, 4,0,1 and 4,1,5 form the top-left
        /// corner cell.
        /// </summary>
        static int[] sTris = new[]
        {
            //0 
            4, 0, 1,
            4, 1, 5,
            //1
            5, 1, 2,
            5, 2, 6,
            //2
            6, 2, 3,
            6, 3, 7,
            //3
            8, 4, 5,
            8, 5, 9,
            //4
            10, 6, 7,
            10, 7, 11,
            //5
            12, 8, 9,
            12, 9, 13,
            //6
            13, 9, 10,
            13, 10, 14,
            //7
            14, 10, 11,
            14, 11, 15,
            //8
            9, 5, 6,
            9, 6, 10
        };


        public Texture texture;

        /// <summary>
        /// Border thickness on screen, in pixels or as a fraction of screen height. SetSize reads
        /// it.
        /// </summary>
        Unit borderSize;

        public Panel(Unit borderSize) {
            cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
            RenderMode_Reset();
            this.borderSize = borderSize;
        }

        /// <summary>
        /// Assigns the vertex, triangle and UV buffers to the mesh in one go. Vertices go in before
        /// triangles so the indices refer to existing vertices. Both SetSize and SetTexture call it
        /// on first use.
        /// </summary>
        void PrepareMesh() {
            var m = cashedObject.mesh;
            m.vertices = sVertex;
            m.triangles = sTris;
            m.uv = sUV;
            meshInited = true;
        }

        /// <summary>
        /// Изменяет размер бордюра.
        /// </summary>
        protected Panel SetBordrSize(Unit borderSize)
        {
            // Stores the new width only. The vertices keep the old border until the next SetSize
            // with a different size.
            this.borderSize = borderSize;
            return this;
        }


        /// <summary>
        /// Делает меши панели динамическими
        /// Если панель будет часто менять размер, то для ускорения нужно записать этот класс в память по особому,
        /// что и делает эта функция.
        /// </summary>
        public Panel MakeDynamic() {
            cashedObject.mesh.MarkDynamic();
            return this;
        }

        /// <summary>
        /// Устанавливает текстуру панели. Параметры width задают ширину бордюра на текстуре. Width может быть в пикселях.
        /// </summary>
        public Panel SetSprite(AtlasSprite sprite, Unit width) {
            SetTexture(sprite.texture, sprite.uv, width);
            return this;
        }

        /// <summary>
        /// Splits the rect into a top-left corner (left, top) and a bottom-right corner (right,
        /// bottom), and keeps the rect's unit.
        /// </summary>
        public Panel SetTexture(Texture pTex, StyleRect rect, Unit width)
        {
            return SetTexture(pTex, new Vector2(rect.left, rect.top), new Vector2(rect.right, rect.bottom), rect.unitType, width);
        }

        public Panel SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit width)
        {
            if (pTex != null)
            {
                material.SetTexture("_MainTex", pTex);
            }
            else
            {
                // With no texture given, the one already on the material is reused. If there is
                // none and the region is in pixels, nothing can be converted and the call returns
                // without changes.
                pTex = material.GetTexture("_MainTex") as Texture2D;
                if (pTex == null && unit == SUnit.pixel) return this;
            }

            this.texture = pTex;

            Vector2 v2Border = new Vector2(width.value, width.value);

            // A pixel border becomes a UV fraction per axis. For example, an 8-pixel border on a
            // 256×128 texture becomes (0.03125, 0.0625).
            if (width.type == SUnit.pixel)
            {
                v2Border.x /= pTex.width;
                v2Border.y /= pTex.height;
            }

            // Pixel coordinates (top-left origin) are divided by the texture size into UV units,
            // as the border is, with v counted from the bottom.
            if (unit == SUnit.pixel)
            {
                v2P0 = new Vector2(v2P0.x / pTex.width, 1f - v2P0.y / pTex.height);
                v2P1 = new Vector2(v2P1.x / pTex.width, 1f - v2P1.y / pTex.height);
                unit = SUnit.uv;
            }

            // UVs are filled only for the uv unit (pixel units are converted above); for other
            // units the mesh gets whatever the shared array last held.
            if (unit == SUnit.uv)
            {
                // UV rows mirror the vertex rows. Row 0 takes v2P0.y, rows 1 and 2 are one border
                // in from each end, and row 3 takes v2P1.y. For a full 256-pixel texture with an
                // 8-pixel border the u columns are 0, 0.03125, 0.96875 and 1.
                sUV[0] = new Vector2(v2P0.x, v2P0.y);
                sUV[1] = new Vector2(v2P0.x + v2Border.x, v2P0.y);
                sUV[2] = new Vector2(v2P1.x - v2Border.x, v2P0.y);
                sUV[3] = new Vector2(v2P1.x, v2P0.y);

                sUV[4] = new Vector2(v2P0.x, v2P0.y - v2Border.y);
                sUV[5] = new Vector2(v2P0.x + v2Border.x, v2P0.y - v2Border.y);
                sUV[6] = new Vector2(v2P1.x - v2Border.x, v2P0.y - v2Border.y);
                sUV[7] = new Vector2(v2P1.x, v2P0.y - v2Border.y);

                sUV[8] = new Vector2(v2P0.x, v2P1.y + v2Border.y);
                sUV[9] = new Vector2(v2P0.x + v2Border.x, v2P1.y + v2Border.y);
                sUV[10] = new Vector2(v2P1.x - v2Border.x, v2P1.y + v2Border.y);
                sUV[11] = new Vector2(v2P1.x, v2P1.y + v2Border.y);

                sUV[12] = new Vector2(v2P0.x, v2P1.y);
                sUV[13] = new Vector2(v2P0.x + v2Border.x, v2P1.y);
                sUV[14] = new Vector2(v2P1.x - v2Border.x, v2P1.y);
                sUV[15] = new Vector2(v2P1.x, v2P1.y);
            }

            if (!meshInited) PrepareMesh();

            var m = cashedObject.mesh;

            m.uv = sUV;

            return this;
        }

        /// <summary>
        /// Returns early for removed panels and unchanged sizes, so the vertex grid is rebuilt only
        /// when the size really changes.
        /// </summary>
        public override Element SetSize(Vector2 v2NS) {
            if (removed) return this;
            if (v2NS == v2Size) return this;

            base.SetSize(v2NS);

            // The border is turned into pixels. A screenHeight unit is multiplied by
            // GUI.screenHeight: for example, 0.02 on a 720-pixel screen gives 14.4.
            var wB = borderSize.value;
            switch (borderSize.type) {
                case SUnit.pixel:
                    break;
                case SUnit.screenHeight:
                    wB *= GUI.screenHeight;
                    break;
            }

            // Columns sit at 0, wB, width−wB and width, and rows at 0, wB, height−wB and height.
            // For example, a 100×40 size with wB 10 gives x 0/10/90/100 and y 0/10/30/40.
            sVertex[0] = new Vector3(0f, 0f);
            sVertex[1] = new Vector3(wB, 0f);
            sVertex[2] = new Vector3(v2NS.x - wB, 0f);
            sVertex[3] = new Vector3(v2NS.x, 0f);

            sVertex[4] = new Vector3(0f, wB);
            sVertex[5] = new Vector3(wB, wB);
            sVertex[6] = new Vector3(v2NS.x - wB, wB);
            sVertex[7] = new Vector3(v2NS.x, wB);

            sVertex[8] = new Vector3(0f, v2NS.y - wB);
            sVertex[9] = new Vector3(wB, v2NS.y - wB);
            sVertex[10] = new Vector3(v2NS.x - wB, v2NS.y - wB);
            sVertex[11] = new Vector3(v2NS.x, v2NS.y - wB);

            sVertex[12] = new Vector3(0f, v2NS.y);
            sVertex[13] = new Vector3(wB, v2NS.y);
            sVertex[14] = new Vector3(v2NS.x - wB, v2NS.y);
            sVertex[15] = new Vector3(v2NS.x, v2NS.y);

            if (!meshInited) PrepareMesh();


            var m = cashedObject.mesh;

            m.vertices = sVertex;

            // Bounds are recalculated because the vertices moved. Without this, the renderer could
            // cull the panel using the old extents.
            m.RecalculateBounds();
            m.RecalculateNormals();

            return this;
        }
    }
}
