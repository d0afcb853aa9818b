/*
 * Base size, baseline and baseline height of a font face; GetDef returns all fields zero.
 */
namespace LanteTra.UI.Font
{
    public struct FontFaceParams
    {
        public float baseSize;//	размер 
        public float baseLine;
        public float baseLineHeight;
        
        public static FontFaceParams GetDef()
        {
			return new FontFaceParams { baseLine = 0};
        }
    }
}
