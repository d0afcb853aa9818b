// Stand-in for Unity's WWW, AssetBundle and Caching: local files only (file:// URLs); nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>A download that ends at once: file:// URLs (and plain paths) are read from disk, anything else ends with an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] m_Bytes = new byte[0];
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public string url { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// The download has already finished when the constructor returns, because the file is read
        /// there on the spot. So isDone, progress and keepWaiting never report a download in
        /// progress, unlike Unity, where a WWW finishes over later frames.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
        public Dictionary<string, string> responseHeaders { get { return m_Headers; } }
        public override bool keepWaiting { get { return false; } }
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string path;
            if (TryLocalFile(url, out path))
            {
                if (File.Exists(path))
                {
                    m_Bytes = File.ReadAllBytes(path);
                    m_Headers["STATUS"] = "HTTP/1.1 200 OK";
                    m_Headers["CONTENT-LENGTH"] = m_Bytes.Length.ToString();
                }
                else error = "Couldn't open file " + path;
            }
            else
            {
                error = "Cannot connect to destination host (network access is disabled)";
            }
        }

        internal static bool TryLocalFile(string url, out string path)
        {
            path = null;
            if (string.IsNullOrEmpty(url)) return false;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(url.Substring(7));
                return true;
            }
            if (url.Contains("://")) return false;
            path = url;
            return true;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (!t.LoadImage(m_Bytes))
                {
                    // Unity answers an undecodable download with its red "?" texture; a blank 8x8 here.
                    t = new Texture2D(8, 8);
                }
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (tex != null) tex.LoadImage(m_Bytes); }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && error == null)
                {
                    string path;
                    TryLocalFile(url, out path);
                    m_Bundle = AssetBundle.LoadFromFile(path);
                }
                return m_Bundle;
            }
        }

        /// <summary>
        /// The version is ignored and nothing is stored. Unity keeps the bundle in its cache under
        /// that version and loads it from there on later calls.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        /// <summary>
        /// The Encoding argument is ignored: WebUtility.UrlEncode always encodes as UTF-8. Unity
        /// escapes with the encoding it is given.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) { return s == null ? null : WebUtility.UrlEncode(s); }

        public void Dispose() { m_Bytes = new byte[0]; }
    }

    /// <summary>A bundle read from a folder on disk: its data files are TextAssets; art is answered with placeholders named after the asset.</summary>
    public class AssetBundle : Object
    {
        string m_Folder;

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || (!File.Exists(path) && !Directory.Exists(path))) return null;
            AssetBundle b = new AssetBundle();
            b.m_Folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
            b.name = Path.GetFileName(path);
            return b;
        }

        string FindFile(string name)
        {
            if (m_Folder == null) return null;
            foreach (string ext in new[] { "", ".json", ".txt", ".bytes" })
            {
                string f = Path.Combine(m_Folder, name + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        public bool Contains(string name) { return FindFile(name) != null; }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            string f = FindFile(name);
            if (f != null && (type == typeof(Object) || type == typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f));
            if (type == typeof(TextAsset)) return null;
            return Resources.Load(m_Folder != null ? name : name, type == typeof(Object) ? typeof(GameObject) : type);
        }
        public Object[] LoadAllAssets()
        {
            List<Object> list = new List<Object>();
            foreach (string n in GetAllAssetNames()) list.Add(LoadAsset(Path.GetFileNameWithoutExtension(n), typeof(TextAsset)));
            return list.ToArray();
        }
        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAllAssets()) if (o is T) list.Add((T)o);
            return list.ToArray();
        }
        public string[] GetAllAssetNames()
        {
            if (m_Folder == null || !Directory.Exists(m_Folder)) return new string[0];
            List<string> names = new List<string>();
            foreach (string f in Directory.GetFiles(m_Folder)) names.Add(Path.GetFileName(f).ToLowerInvariant());
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
        /// <summary>
        /// The argument is ignored, and only the bundle itself is marked destroyed. In Unity, true
        /// also destroys every asset already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
        }
    }

    /// <summary>The download cache: empty (nothing is ever downloaded).</summary>
    public static class Caching
    {
        public static long spaceOccupied { get { return 0; } }
        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
        public static bool IsVersionCached(string url, int version) { return false; }
    }
}
