using UnityEngine;

namespace LanteTra.UI.Font.Packer
{
    /// <summary>
    /// The one glyph texture all labels draw from: glyphs are copied in from their character
    /// list's page as they are first printed, on shelves (rows) left to right. A glyph's UVs
    /// (uvPosition at its top-left, uvSize) follow the font's vertex order: a larger v is lower in
    /// the glyph, so the glyph's top row is stored at the shelf's first texture row. When the
    /// texture is full it is cleared, every packed glyph must be packed again, and
    /// packerTextureVersion grows so labels rebuild their text.
    /// </summary>
    public static class GlyphPacker
    {
        public const int size = 1024;
        const int padding = 1;

        static Texture2D _texture;
        static Color[] blank;
        static int shelfX, shelfY, shelfHeight;

        /// <summary>
        /// Grows each time the texture is cleared and its glyphs' places are lost.
        /// </summary>
        public static int packerTextureVersion { get; private set; }

        /// <summary>
        /// Glyphs packed since the last clear.
        /// </summary>
        public static int glyphCount { get; private set; }

        public static Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(size, size);
                    _texture.name = "GlyphPacker";
                    Clear();
                }

                return _texture;
            }
        }

        static void Clear()
        {
            if (blank == null)
                blank = new Color[size * size];
            texture.SetPixels(blank);
            texture.Apply();
            shelfX = shelfY = shelfHeight = 0;
            glyphCount = 0;
            packerTextureVersion++;
        }

        /// <summary>
        /// Places a glyph on the texture and sets its UVs. False when it cannot fit even an empty
        /// texture.
        /// </summary>
        internal static bool Insert(Glyph glyph)
        {
            int w = Mathf.Max(0, glyph.sourceWidth), h = Mathf.Max(0, glyph.sourceHeight);
            if (w + padding * 2 > size || h + padding * 2 > size)
                return false;

            var tex = texture;
            if (shelfX + w + padding * 2 > size)
            {
                shelfY += shelfHeight;
                shelfX = 0;
                shelfHeight = 0;
            }

            if (shelfY + h + padding * 2 > size)
            {
                // Full: start over; glyphs packed before see the new version and pack again.
                Clear();
            }

            int x = shelfX + padding, y = shelfY + padding;
            var pixels = ReadGlyph(glyph, w, h);
            if (w > 0 && h > 0)
            {
                tex.SetPixels(x, y, w, h, pixels);
                tex.Apply();
            }

            glyph.uvPosition = new Vector2(x / (float)size, y / (float)size);
            glyph.uvSize = new Vector2(w / (float)size, h / (float)size);

            shelfX += w + padding * 2;
            shelfHeight = Mathf.Max(shelfHeight, h + padding * 2);
            glyphCount++;
            return true;
        }

        /// <summary>
        /// The glyph's pixels from its page, its top row first (a page whose picture is smaller
        /// than the glyph's place gives transparent pixels there).
        /// </summary>
        static Color[] ReadGlyph(Glyph glyph, int w, int h)
        {
            var result = new Color[w * h];
            var page = glyph.page;
            if (page == null)
                return result;
            page.Load();
            var values = page.values;
            int pw = page.width, ph = page.height;
            if (values == null || pw <= 0 || ph <= 0)
                return result;

            for (int r = 0; r < h; r++)
            {
                // Pages are read bottom row first; the glyph's row r from its top is page row
                // (ph - 1 - (y + r)).
                int sy = ph - 1 - (glyph.sourcePositionY + r);
                if (sy < 0 || sy >= ph)
                    continue;
                for (int c = 0; c < w; c++)
                {
                    int sx = glyph.sourcePositionX + c;
                    if (sx < 0 || sx >= pw)
                        continue;
                    int index = sy * pw + sx;
                    if (index < values.Length)
                        result[r * w + c] = values[index];
                }
            }

            return result;
        }
    }
}
