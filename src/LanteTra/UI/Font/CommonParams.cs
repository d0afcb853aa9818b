/*
 * Font base size and base line as ints, each with a float field named with Inv.
 */
namespace LanteTra.UI.Font
{
    public struct CommonParams
    {
        public int baseSize;
        public float baseSizeInv;
        public int baseLine;
        public float baseLineInv;
    }
}
