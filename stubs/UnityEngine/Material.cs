// Stand-in for Unity's Material and Shader: they hold the properties they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

        /// <summary>
        /// Always true, whereas Unity reports whether the shader runs on the current GPU.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get; internal set; } = 2000;

        /// <summary>Every shader name is answered with a blank shader of that name (there is no renderer to miss it).</summary>
        public static Shader Find(string name)
        {
            // Unity's Find returns null for an unknown name; here only a null name does.
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (s_Ids.TryGetValue(name, out id)) return id;
            id = s_Names.Count + 1;
            s_Ids[name] = id;
            s_Names.Add(name);
            return id;
        }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals[PropertyToID(name)] = value; }
    }

    public class Material : Object
    {
        Dictionary<int, object> m_Props = new Dictionary<int, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        Shader m_Shader;
        int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            m_Shader = source.m_Shader;
            m_Props = new Dictionary<int, object>(source.m_Props);
            m_Keywords = new HashSet<string>(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }
        /// <summary>
        /// Fixed at one; Unity reports how many passes the shader has.
        /// </summary>
        public int passCount { get { return 1; } }
        public string[] shaderKeywords
        {
            get { string[] a = new string[m_Keywords.Count]; m_Keywords.CopyTo(a); return a; }
            set { m_Keywords = new HashSet<string>(value ?? new string[0]); }
        }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        /// <summary>The stand-in shader takes every property.</summary>
        public bool HasProperty(string name) { return true; }

        T Get<T>(int id, T fallback)
        {
            object v;
            if (m_Props.TryGetValue(id, out v) && v is T) return (T)v;
            return fallback;
        }

        public void SetFloat(string name, float value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = (Vector4)value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, (Vector4)Color.white); }
        public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = new TexRef(value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { TexRef r = Get<TexRef>(nameID, null); return r != null ? r.texture : null; }
        /// <summary>
        /// Kept under its own id, name plus "_ST.scale", that no getter reads; Unity sets the scale
        /// part of the texture's tiling vector.
        /// </summary>
        public void SetTextureScale(string name, Vector2 value) { m_Props[Shader.PropertyToID(name + "_ST.scale")] = value; }

        /// <summary>
        /// Only checks the index; unlike Unity, it activates nothing for rendering.
        /// </summary>
        public bool SetPass(int pass) { return pass >= 0 && pass < passCount; }

        internal override Object CloneAsset() { return new Material(this); }

        sealed class TexRef
        {
            public readonly Texture texture;
            public TexRef(Texture t) { texture = t; }
        }
    }
}
