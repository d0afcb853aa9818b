/*
 * Holds the data a text renderer needs for glyphs and fonts. FontGlyph keeps one character's plane
 * metrics and its place in the texture. FontParams holds origins, advances, border and spacing,
 * and FontFaceParams holds face-wide size and baseline values.
 */
using UnityEngine;
using LanteTra.Common;


namespace LanteTra.UI
{
    public class FontGlyph
    {
        public Vector2 planeSize;
        public float addX;
        public Vector2 planeOffset;

        public Vector2 uvSize;
        public Vector2 uvPosition;
		
        private int unicode;
        public bool placedOnTexture = false;
		
        public bool borderApplay = false;
		
        public FontGlyph(int unic){
            unicode = unic;
        }
		
        private FontGlyph(int unic, FontGlyph src){
            planeSize = src.planeSize;
            addX = src.addX;
            planeOffset = src.planeOffset;
            placedOnTexture = false;
            unicode = unic;
        }
		
        /// <summary>
        /// The copy takes the plane size, offset and advance but not the UV rectangle or
        /// borderApplay, and it starts unplaced, so it must be placed on a texture again.
        /// </summary>
        public FontGlyph GetReference()
        {
            return new FontGlyph (this.unicode, this);
        }
    }
	
    public struct FontParams
    { 
        public Vector2 horizOrigin;
        public float horizAdd;

        public Vector2 vertOrigin;
        public float vertAdd;
		
        public int blurBorder;
        public int spacing;
		
        /// <summary>
        /// The argument is not read; the constructor sets blurBorder to 1 and spacing to 3, which
        /// the default struct would leave at 0.
        /// </summary>
        public FontParams(int a)
        {
            horizOrigin = Vector2.zero;
            vertOrigin = Vector2.zero;
            blurBorder = 1;
            horizAdd = vertAdd = 0;
            spacing = 3;
        }
    }
	
    public struct FontFaceParams{
        public float baseSize;
        public float baseLine;
		public float baseLineHeight;

        public static FontFaceParams GetDef(){
            return new FontFaceParams (){baseLine = 0};
        }
    }
}
