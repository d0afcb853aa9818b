using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A picture on an atlas texture: its UV rectangle (left/right on u, top/bottom on v, top above
    /// bottom) and its size as the GUI draws it (in the atlas's unit, screen heights usually).
    /// </summary>
    public class AtlasSprite
    {
        public string name;
        public Texture texture;
        public StyleRect uv;
        public Unit width;
        public Unit height;

        /// <summary>
        /// The sprite's size on the atlas texture, in texture pixels.
        /// </summary>
        public Vector2 pixelSize;

        public AtlasSprite()
        {
            uv = new StyleRect(0f, 1f, 1f, 0f, SUnit.uv);
        }

        public AtlasSprite(string name, Texture texture, StyleRect uv, Unit width, Unit height, Vector2 pixelSize)
        {
            this.name = name;
            this.texture = texture;
            this.uv = uv;
            this.width = width;
            this.height = height;
            this.pixelSize = pixelSize;
        }

        AtlasSprite Copy()
        {
            return new AtlasSprite(name, texture, uv, width, height, pixelSize);
        }

        /// <summary>
        /// The sprite mirrored left to right (a new sprite).
        /// </summary>
        public AtlasSprite FlopU()
        {
            var s = Copy();
            s.uv = new StyleRect(uv.right, uv.top, uv.left, uv.bottom, uv.unitType);
            return s;
        }

        /// <summary>
        /// The sprite mirrored top to bottom (a new sprite).
        /// </summary>
        public AtlasSprite FlopV()
        {
            var s = Copy();
            s.uv = new StyleRect(uv.left, uv.bottom, uv.right, uv.top, uv.unitType);
            return s;
        }

        /// <summary>
        /// The sprite drawn bigger or smaller (a new sprite).
        /// </summary>
        public static AtlasSprite operator *(AtlasSprite sprite, float scale)
        {
            var s = sprite.Copy();
            s.width = sprite.width * scale;
            s.height = sprite.height * scale;
            return s;
        }

        public override string ToString()
        {
            return "AtlasSprite " + name + " " + width + "x" + height;
        }
    }
}
