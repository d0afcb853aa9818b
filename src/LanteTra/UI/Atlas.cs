using System;
using System.Collections.Generic;
using LanteTra.Common;
using LanteTra.DataProcess;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A named texture with its map of sprites. An atlas lives under
    /// Resources "texture/gui/atlas/&lt;name&gt;/": the texture "atlas" and the map "map", a JSON
    /// object:
    ///   { "width": 1024, "height": 1024, "baseHeight": 760,
    ///     "sprites": { "button.big": { "x": 0, "y": 0, "w": 200, "h": 72 }, … } }
    /// x, y, w, h are texture pixels from the top-left; width and height are the texture's size
    /// (the texture's own when the map has none); a sprite of baseHeight pixels is one screen height
    /// tall (Add can give another size rule). Get loads an atlas on first use and keeps it;
    /// LockTemporary/UnlockTemporary count users and unload it when the last one leaves.
    /// </summary>
    public class Atlas
    {
        const string atlasFolder = "texture/gui/atlas/";

        static readonly Dictionary<string, Atlas> atlases = new Dictionary<string, Atlas>();

        public readonly string name;
        public Texture2D texture { get; private set; }
        public bool unloaded { get; private set; }

        /// <summary>
        /// The number of LockTemporary calls not yet unlocked.
        /// </summary>
        public int lockCount { get; private set; }

        readonly Dictionary<string, AtlasSprite> sprites = new Dictionary<string, AtlasSprite>();
        readonly HashSet<string> missingReported = new HashSet<string>();

        Atlas(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Registers an atlas from its texture and map text; sizeConverter turns a sprite's pixel
        /// size into the GUI's unit (null: by the map's baseHeight).
        /// </summary>
        public static Atlas Add(string name, Texture2D texture, string mapJson, Func<float, Unit> sizeConverter)
        {
            var atlas = new Atlas(name);
            atlas.Parse(texture, mapJson, sizeConverter);
            Atlas old;
            if (atlases.TryGetValue(name, out old) && old != atlas)
                old.unloaded = true;
            atlases[name] = atlas;
            return atlas;
        }

        /// <summary>
        /// The atlas of that name, loaded from its folder on first use.
        /// </summary>
        public static Atlas Get(string name)
        {
            Atlas atlas;
            if (atlases.TryGetValue(name, out atlas) && !atlas.unloaded)
                return atlas;
            return Load(atlasFolder + name + "/", name);
        }

        public static bool IsLoaded(string name)
        {
            Atlas atlas;
            return atlases.TryGetValue(name, out atlas) && !atlas.unloaded;
        }

        /// <summary>
        /// Loads the atlas from a folder (texture "atlas", map "map") if it isn't loaded, and counts
        /// one more user.
        /// </summary>
        public static Atlas LockTemporary(string path, string name)
        {
            Atlas atlas;
            if (!atlases.TryGetValue(name, out atlas) || atlas.unloaded)
                atlas = Load(path, name);
            atlas.lockCount++;
            return atlas;
        }

        /// <summary>
        /// One user less; the last one unloads the atlas.
        /// </summary>
        public static void UnlockTemporary(string name)
        {
            Atlas atlas;
            if (!atlases.TryGetValue(name, out atlas) || atlas.unloaded)
                return;
            if (atlas.lockCount > 0)
                atlas.lockCount--;
            if (atlas.lockCount == 0)
                atlas.Unload();
        }

        static Atlas Load(string path, string name)
        {
            if (!path.EndsWith("/"))
                path += "/";
            var texture = UnityEngine.Resources.Load<Texture2D>(path + "atlas");
            var map = UnityEngine.Resources.Load<TextAsset>(path + "map");
            string mapText = null;
            if (map == null)
                Debug.LogError("Atlas '" + name + "': no map at " + path + "map");
            else
                mapText = map.text;
            return Add(name, texture, mapText, null);
        }

        void Parse(Texture2D atlasTexture, string mapJson, Func<float, Unit> sizeConverter)
        {
            texture = atlasTexture;
            sprites.Clear();
            if (string.IsNullOrEmpty(mapJson))
                return;

            var root = Json.Parse(mapJson) as Dictionary<string, object>;
            if (root == null)
                throw new FormatException("Atlas '" + name + "': the map is no JSON object");

            // The map's size of the texture counts (a stand-in texture may have another); without
            // it the texture's own.
            float texWidth = root.GetFloat("width", 0f);
            float texHeight = root.GetFloat("height", 0f);
            if ((texWidth <= 0 || texHeight <= 0) && texture != null)
            {
                texWidth = texture.width;
                texHeight = texture.height;
            }

            if (texWidth <= 0 || texHeight <= 0)
                throw new FormatException("Atlas '" + name + "': the map has no texture size");

            float baseHeight = root.GetFloat("baseHeight", 760f);
            if (sizeConverter == null)
                sizeConverter = size => new Unit(size / baseHeight, SUnit.screenHeight);

            var spriteMap = root.GetJSON("sprites");
            if (spriteMap == null)
                return;

            foreach (var pair in spriteMap)
            {
                var s = pair.Value as Dictionary<string, object>;
                if (s == null)
                    continue;
                float x = s.GetFloat("x", 0f), y = s.GetFloat("y", 0f), w = s.GetFloat("w", 0f), h = s.GetFloat("h", 0f);
                var uv = new StyleRect(x / texWidth, 1f - y / texHeight, (x + w) / texWidth, 1f - (y + h) / texHeight, SUnit.uv);
                sprites[pair.Key] = new AtlasSprite(pair.Key, texture, uv, sizeConverter(w), sizeConverter(h), new Vector2(w, h));
            }
        }

        /// <summary>
        /// The sprite of that name. A name the map lacks gives an empty sprite (no size) and is
        /// reported once.
        /// </summary>
        public AtlasSprite this[string spriteName]
        {
            get
            {
                AtlasSprite sprite;
                if (spriteName != null && sprites.TryGetValue(spriteName, out sprite))
                    return sprite;

                if (missingReported.Add(spriteName ?? string.Empty))
                    Debug.LogWarning("Atlas '" + name + "' has no sprite '" + spriteName + "'");
                return new AtlasSprite(spriteName, texture, new StyleRect(0f, 1f, 0f, 1f, SUnit.uv), new Unit(0f), new Unit(0f), Vector2.zero);
            }
        }

        public bool ContainsSprite(string spriteName)
        {
            return spriteName != null && sprites.ContainsKey(spriteName);
        }

        public IEnumerable<string> spriteNames
        {
            get { return sprites.Keys; }
        }

        /// <summary>
        /// Frees the atlas: the next Get loads it again.
        /// </summary>
        public void Unload()
        {
            if (unloaded)
                return;
            unloaded = true;
            lockCount = 0;
            Atlas registered;
            if (atlases.TryGetValue(name, out registered) && registered == this)
                atlases.Remove(name);
            if (texture != null)
                UnityEngine.Resources.UnloadAsset(texture);
        }
    }
}
