// Stand-in for Unity's Material, Shader and MaterialPropertyBlock: they hold the properties they are given.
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

        public bool isSupported { get { return true; } }
        public int renderQueue { get; internal set; } = 2000;

        /// <summary>Every shader name is answered with a blank shader of that name (there is no renderer to miss it).</summary>
        public static Shader Find(string name)
        {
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
        [Obsolete("Creating materials from shader source string is no longer supported. Use Shader assets instead.")]
        public Material(string contents) { m_Shader = Shader.Find("Custom"); name = "Custom"; }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }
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
        public bool HasProperty(int nameID) { return true; }

        T Get<T>(int id, T fallback)
        {
            object v;
            if (m_Props.TryGetValue(id, out v) && v is T) return (T)v;
            return fallback;
        }

        public void SetFloat(string name, float value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Props[nameID] = value; }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = (Vector4)value; }
        public void SetColor(int nameID, Color value) { m_Props[nameID] = (Vector4)value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, (Vector4)Color.white); }
        public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Props[nameID] = value; }
        public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = new TexRef(value); }
        public void SetTexture(int nameID, Texture value) { m_Props[nameID] = new TexRef(value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { TexRef r = Get<TexRef>(nameID, null); return r != null ? r.texture : null; }
        public void SetTextureScale(string name, Vector2 value) { m_Props[Shader.PropertyToID(name + "_ST.scale")] = value; }

        public bool SetPass(int pass) { return pass >= 0 && pass < passCount; }
        public void Lerp(Material start, Material end, float t)
        {
            foreach (KeyValuePair<int, object> p in start.m_Props)
            {
                object e;
                if (!end.m_Props.TryGetValue(p.Key, out e)) continue;
                if (p.Value is float && e is float) m_Props[p.Key] = Mathf.Lerp((float)p.Value, (float)e, t);
                else if (p.Value is Vector4 && e is Vector4) m_Props[p.Key] = Vector4.Lerp((Vector4)p.Value, (Vector4)e, t);
            }
        }

        internal override Object CloneAsset() { return new Material(this); }

        sealed class TexRef
        {
            public readonly Texture texture;
            public TexRef(Texture t) { texture = t; }
        }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
        public bool isEmpty { get { return m_Props.Count == 0; } }
        public void Clear() { m_Props.Clear(); }
        public void SetFloat(string name, float value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Props[nameID] = value; }
        public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = (Vector4)value; }
        public void SetColor(int nameID, Color value) { m_Props[nameID] = (Vector4)value; }
        public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
        public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { object v; return m_Props.TryGetValue(Shader.PropertyToID(name), out v) && v is float ? (float)v : 0f; }
        public Vector4 GetVector(string name) { object v; return m_Props.TryGetValue(Shader.PropertyToID(name), out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
        public Color GetColor(string name) { return GetVector(name); }
        public Texture GetTexture(string name) { object v; return m_Props.TryGetValue(Shader.PropertyToID(name), out v) ? v as Texture : null; }
    }
}
