namespace LanteTra.UI
{
    /// <summary>
    /// Four edges in one unit: left and right on x, top and bottom on y (top is above bottom on
    /// the screen, so top &lt; bottom in GUI pixels). Used for client and crop rectangles, sprite
    /// UVs and pixel corrections.
    /// </summary>
    public struct StyleRect
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public SUnit unitType;

        public StyleRect(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.unitType = SUnit.pixel;
        }

        public StyleRect(float left, float top, float right, float bottom, SUnit unitType)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.unitType = unitType;
        }

        public float width
        {
            get { return right - left; }
        }

        public float height
        {
            get { return bottom - top; }
        }

        public bool Contains(float x, float y)
        {
            return x >= left && x <= right && y >= top && y <= bottom;
        }

        public override string ToString()
        {
            return "(" + left + ", " + top + ", " + right + ", " + bottom + " " + unitType + ")";
        }
    }
}
