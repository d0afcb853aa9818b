// Stand-in for Unity's Resources and TextAsset: data files from Assets/Resources, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes ?? new byte[0];
            this.name = name;
        }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] DataExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        /// <summary>The Assets/Resources folder: UNITY_RESOURCES_PATH, or the first found upward from the current and the program's folder.</summary>
        internal static string ResourcesFolder()
        {
            string env = System.Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (!string.IsNullOrEmpty(env)) return env;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "Assets", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            return null;
        }

        static string FindDataFile(string path)
        {
            string root = ResourcesFolder();
            if (root == null || path == null) return null;
            string rel = path.Replace('\\', '/').Trim('/');
            foreach (string ext in DataExtensions)
            {
                string f = Path.Combine(root, rel + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static string FindFile(string path, string ext)
        {
            string root = ResourcesFolder();
            if (root == null || path == null) return null;
            string f = Path.Combine(root, path.Replace('\\', '/').Trim('/') + ext);
            return File.Exists(f) ? f : null;
        }

        static TextAsset LoadText(string path)
        {
            string file = FindDataFile(path);
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
        }

        static string LastPart(string path)
        {
            string p = (path ?? "").Replace('\\', '/').TrimEnd('/');
            int slash = p.LastIndexOf('/');
            return slash >= 0 ? p.Substring(slash + 1) : p;
        }

        /// <summary>A blank stand-in for an art asset of the asked type, named after the path's last part (one per path and type); a texture is read from <path>.png when there is one.</summary>
        static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            Object cached;
            if (s_Placeholders.TryGetValue(key, out cached) && cached != null) return cached;
            string n = LastPart(path);
            Object result;
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                GameObject go = GameObject.CreateAsset(n);
                // A prefab of other components (a particle effect) lists them in <path>.prefab.txt, one
                // engine type name a line, and a scene its named child models as "child NAME" lines;
                // otherwise it is a model: a blank mesh and its renderer.
                string components = FindFile(path, ".prefab.txt");
                if (components != null)
                {
                    foreach (string line in File.ReadAllLines(components))
                    {
                        string entry = line.Trim();
                        if (entry.StartsWith("child "))
                        {
                            GameObject child = GameObject.CreateAsset(entry.Substring(6).Trim());
                            child.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = child.name };
                            child.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = child.name };
                            child.transform.SetParent(go.transform, false);
                        }
                        else if (entry.Length > 0)
                            go.AddComponent(typeof(GameObject).Assembly.GetType("UnityEngine." + entry, true));
                    }
                }
                else
                {
                    go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = n };
                    go.AddComponent<MeshRenderer>();
                }
                // Its renderers draw with the prefab's material, a blank one here.
                foreach (Renderer renderer in go.GetComponents<Renderer>())
                    renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = n };
                result = go;
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                Texture2D t = new Texture2D(4, 4);
                string png = FindFile(path, ".png");
                if (png != null && t.LoadImage(File.ReadAllBytes(png)))
                {
                    t.name = n;
                    s_Placeholders[key] = t;
                    return t;
                }
                Color[] px = new Color[16];
                for (int i = 0; i < px.Length; i++) px[i] = Color.white;
                t.SetPixels(px);
                t.Apply();
                result = t;
            }
            else if (type == typeof(Cubemap)) result = new Cubemap(4, TextureFormat.RGBA32, false);
            else if (type == typeof(Material)) result = new Material(Shader.Find("Standard"));
            else if (type == typeof(Shader)) result = Shader.Find(n);
            else if (type == typeof(AudioClip)) result = AudioClip.Create(n, 44100, 1, 44100, false);
            else if (typeof(Component).IsAssignableFrom(type))
            {
                result = GameObject.CreateAsset(n).AddComponent(type);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                result = (Object)Activator.CreateInstance(type);
            }
            else return null;
            result.name = n;
            s_Placeholders[key] = result;
            return result;
        }

        /// <summary>Untyped load: the data file if there is one, else an art placeholder guessed from the path (textures/atlases → Texture2D, sounds → AudioClip, else a prefab).</summary>
        public static Object Load(string path)
        {
            // Unity returns null when nothing is at the path; here any path with no data file
            // falls through to a made-up placeholder, so a missing art asset usually comes back as
            // a non-null object.
            TextAsset text = LoadText(path);
            if (text != null) return text;
            return Placeholder(path, GuessType(path));
        }

        static Type GuessType(string path)
        {
            // Unity's untyped Load returns an asset as whatever type it really is; here the type
            // is read only from words in the path, so "Textures/Hero" gives a Texture2D through
            // "texture" while "UI/Hero" gives a GameObject.
            string p = (path ?? "").ToLowerInvariant();
            string last = LastPart(p);
            if (p.Contains("texture") || p.Contains("atlas") || p.Contains("sprite") || p.Contains("image") || p.Contains("icon") || last.EndsWith("back") || last.Contains("background"))
                return typeof(Texture2D);
            if (p.Contains("sound") || p.Contains("audio") || p.Contains("music") || p.Contains("sfx"))
                return typeof(AudioClip);
            if (p.Contains("material")) return typeof(Material);
            if (p.Contains("shader")) return typeof(Shader);
            return typeof(GameObject);
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == null || systemTypeInstance == typeof(Object)) return Load(path);
            if (systemTypeInstance == typeof(TextAsset)) return LoadText(path);
            if (FindDataFile(path) != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return LoadText(path);
            return Placeholder(path, systemTypeInstance);
        }

        /// <summary>Every data file of a folder as TextAssets (art folders hold nothing here).</summary>
        public static Object[] LoadAll(string path)
        {
            return LoadAllTexts(path).ToArray();
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
                foreach (TextAsset t in LoadAllTexts(path)) list.Add((T)(Object)t);
            return list.ToArray();
        }

        static List<TextAsset> LoadAllTexts(string path)
        {
            List<TextAsset> list = new List<TextAsset>();
            string root = ResourcesFolder();
            if (root == null) return list;
            string dir = Path.Combine(root, (path ?? "").Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return list;
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (Array.IndexOf(DataExtensions, Path.GetExtension(f).ToLowerInvariant()) < 0) continue;
                list.Add(new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f)));
            }
            return list;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Any other asset is left as it is: Unity frees it from memory, but here its cached
            // placeholder stays and later loads of the same path return it again.
            if (assetToUnload is GameObject || assetToUnload is Component)
                throw new ArgumentException("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unity unloads only assets that nothing references; here every cached placeholder is
            // dropped, so a later load of the same path builds a new object even while the old one
            // is still in use.
            s_Placeholders.Clear();
            return new AsyncOperation();
        }
    }
}
