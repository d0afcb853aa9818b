using UnityEngine;
using LanteTra.UI.Font;

namespace LanteTra.UI
{
    /// <summary>
    /// How a Label's text is laid out: size of a character, alignment, the area, line height,
    /// colours. The font writes the measured size (calculatedSize) and, when asked for, each
    /// character's position back into the params it was given, so it is a class; text tags work
    /// on a copy (CloneBaseData). Setting charSize marks the text for rebuild; _charSize does not.
    /// </summary>
    public class TextRenderingParams
    {
        public bool needRebuild;
        internal Unit _charSize;

        public Unit charSize
        {
            get { return _charSize; }
            set
            {
                _charSize = value;
                needRebuild = true;
            }
        }

        /// <summary>
        /// When set, the font fills charPosition with the pen position of each character.
        /// </summary>
        public bool generatePositionMap;
        public Vector2[] charPosition;

        /// <summary>
        /// The area the text is laid out in (x: the line width for wrapping and alignment); -1 is
        /// no limit.
        /// </summary>
        public Vector2 areaSize;
        public TextAlign align;
        public TextVAlign valign;

        /// <summary>
        /// The size of the laid-out text (mesh bounds), in pixels.
        /// </summary>
        public Vector2 calculatedSize;

        public float kerning;
        public float lineHeight;
        public float lineOffset;

        public bool pixelSnap;
        public bool multyline;

        public Color textColor;
        public Color textColor2;
        public FontColorFilling colorFilling;

        public static TextRenderingParams Default
        {
            get
            {
                return new TextRenderingParams
                {
                    align = TextAlign.left,
                    valign = TextVAlign.top,
                    kerning = 1f,
                    lineHeight = 1f,
                    areaSize = new Vector2(-1f, -1f),
                    _charSize = new Unit(10f),
                    needRebuild = true,
                    pixelSnap = false,
                    multyline = true,
                    textColor = Color.white,
                    textColor2 = Color.white,
                    colorFilling = FontColorFilling.none
                };
            }
        }

        /// <summary>
        /// A copy of the settings for a tagged part of the text; it shares the position map, so
        /// the positions of the tagged characters land in the same array.
        /// </summary>
        public TextRenderingParams CloneBaseData()
        {
            return (TextRenderingParams)MemberwiseClone();
        }
    }
}
