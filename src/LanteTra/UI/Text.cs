/*
 * Types that describe text for meshing: TextEmbed marks an embedded item with a name, a position,
 * a width and a callback, TextMesh holds the mesh and its vertex arrays, and TextParam carries
 * layout and color settings.
 */
using System;
using LanteTra.Common.BlockCharacters;
using UnityEngine;

namespace LanteTra.UI {
    public class TextEmbed
    {
        public string name;

        /// <summary>
        /// Позиция в пространстве
        /// </summary>
        public Vector2 position;
        public Action<TextEmbed> finalProcessing;

        public Unit width;
    }

    public class TextMesh
    {
        public Mesh mesh;
        public Vector3[] vert;
        public Vector2[] uv;
        public Vector3[] normal;
        public Color[] cols;
        public int[] tris;

        /// <summary>
        /// Starts at -1, a value no real character count can take.
        /// </summary>
        public int charCount = -1;
        public Action<TextEmbed> embedProcess;
    }
    public struct TextParam
    {
        public bool needRebuild;
        internal Unit _charSize;

        /// <summary>
        /// Assigning a new size through this property flags needRebuild, while writing _charSize
        /// directly, as internal code can, does not.
        /// </summary>
        public Unit charSize {
            get { return _charSize; }
            set { 
                _charSize = value;
                needRebuild = true;
            }
        }

        public bool generatePositionMap;
        public Vector2[] charPosition;
        public int charCount;

        public Vector2 areaSize;
        public TextAlign align;
        public TextVAlign valign;
        public Vector2 calculatedSize;

        public float kerning;
        public float lineHeight;
        public float lineOffset;

        public bool pixelSnap;
        public bool multyline;

        public Color textColor;
        public Color textColor2;

        public FontColorFilling colorFilling;

        public static TextParam Default
        {
            get
            {
                // charSize is set through its property here, so every Default value comes with
                // needRebuild already true. The areaSize of (-1, -1) is not a real size.
                return new TextParam()
                {
                    align = TextAlign.left,
                    valign = TextVAlign.top,
                    kerning = 1,
                    lineHeight = 1,

                    areaSize = new Vector2(-1, -1),
                    charSize = new Unit(10),

                    pixelSnap = false,
                    multyline = true,

                    textColor = Color.white,
                    textColor2 = Color.white,
                    colorFilling = FontColorFilling.none
                };
            }
        }
    }
}
