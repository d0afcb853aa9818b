/*
 * Reusable buffers and target mesh for one text; a charCount of -1 makes Font allocate the arrays
 * on first use.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Font
{
    public class TextMesh
    {
        public int charCount = -1;
        public Mesh mesh;
        public Vector3[] vert;
        public Vector2[] uv;
        public Vector3[] normal;
        public Color[] cols;
        public int[] tris;

        public Action<TextEmbed> embedProcess;
    }
}
