// Stand-in for UnityEngine.Resources (assets the host registers, and files under
// Assets/**/Resources/), PlayerPrefs (kept in PlayerPrefs.txt beside Assets/) and WWW (a real
// HTTP GET with System.Net on a background thread).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public partial class Resources
    {
        internal static Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        internal static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        static readonly string[] s_TextExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (s_Registered.TryGetValue(path, out asset))
            {
                // A prefab also answers for the type of one of its components.
                if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
                    return ((GameObject)asset).GetComponent(systemTypeInstance);
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            }
            foreach (string dir in ResourceFolders())
                foreach (string file in FilesNamed(dir, path))
                {
                    asset = LoadFile(file, systemTypeInstance);
                    if (asset != null) return asset;
                }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, Object> kv in s_Registered)
                if ((kv.Key == path || (kv.Key.StartsWith(prefix) && kv.Key.IndexOf('/', prefix.Length) < 0)) && kv.Value is T)
                    result.Add((T)kv.Value);
            foreach (string dir in ResourceFolders())
            {
                string folder = Path.Combine(dir, path);
                if (!Directory.Exists(folder)) continue;
                string[] files = Directory.GetFiles(folder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = LoadFile(file, typeof(T));
                    if (asset != null && !result.Contains((T)asset)) result.Add((T)asset);
                }
            }
            return result.ToArray();
        }

        // Everything loaded: scene objects (inactive too), prefabs, registered and loaded assets.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> result = new List<Object>();
            List<GameObject> objects = new List<GameObject>(Scene.Objects);
            foreach (GameObject p in Scene.Prefabs)
                foreach (Transform t in p.transform.SelfAndDescendants()) objects.Add(t.gameObject);
            foreach (GameObject go in objects)
            {
                if (go.m_Destroyed) continue;
                if (type.IsInstanceOfType(go) && !result.Contains(go)) result.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !result.Contains(c)) result.Add(c);
            }
            List<Object> assets = new List<Object>(s_Registered.Values);
            assets.AddRange(s_Loaded.Values);
            foreach (Object o in assets)
                if (o && type.IsInstanceOfType(o) && !result.Contains(o)) result.Add(o);
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            // Nothing is freed: the operation comes back already done and s_Loaded keeps every
            // asset, while Unity unloads unreferenced assets in the background.
            op.isDone = true;
            return op;
        }

        static IEnumerable<string> ResourceFolders()
        {
            string assets = Path.Combine(EngineHost.AssetsRoot, "Assets");
            if (!Directory.Exists(assets)) return new string[0];
            string[] dirs = Directory.GetDirectories(assets, "Resources", SearchOption.AllDirectories);
            Array.Sort(dirs, StringComparer.Ordinal);
            return dirs;
        }

        static IEnumerable<string> FilesNamed(string dir, string path)
        {
            string full = Path.Combine(dir, path.Replace('/', Path.DirectorySeparatorChar));
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return new string[0];
            string[] files = Directory.GetFiles(folder, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        // The same file gives the same asset each time, as in Unity.
        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool text = Array.IndexOf(s_TextExtensions, ext) >= 0, image = Array.IndexOf(s_ImageExtensions, ext) >= 0;
            // Only the text and image extensions listed above load here, and any other file gives
            // null; Unity also loads audio, prefabs, materials and other imported assets from
            // Resources folders.
            if (!text && !image) return null;
            bool sprite = type == typeof(Sprite);
            string key = file + (sprite ? "|sprite" : "");
            Object asset;
            if (!s_Loaded.TryGetValue(key, out asset))
            {
                if (text)
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    asset = new TextAsset(Encoding.UTF8.GetString(bytes), bytes);
                }
                else
                {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = Path.GetFileNameWithoutExtension(file);
                    asset = tex;
                    // Any of these images loads as a Sprite when a Sprite is asked for, while
                    // Unity gives a Sprite only where the texture was imported as one.
                    if (sprite)
                    {
                        Sprite s = new Sprite();
                        s.texture = tex;
                        asset = s;
                    }
                }
                asset.name = Path.GetFileNameWithoutExtension(file);
                s_Loaded[key] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public partial class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(EngineHost.AssetsRoot, "PlayerPrefs.txt"); } }

        // One line per key: type (int/string), key and value, tab separated (tabs, newlines and '\' escaped).
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[1]), value = Unescape(parts[2]);
                        if (parts[0] == "int") s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        else s_Values[key] = value;
                    }
                return s_Values;
            }
        }

        internal static void Forget() { s_Values = null; }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : 0;
        }

        public static string GetString(string key)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : "";
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            if (s_Values == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                string type = kv.Value is int ? "int" : "string";
                lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            }
            // Only Save writes the file in this stub, while Unity also writes PlayerPrefs to disk
            // by itself when the application quits.
            File.WriteAllLines(FilePath, lines.ToArray(), new UTF8Encoding(false));
        }
    }

    public partial class WWW : IDisposable
    {
        readonly object m_Lock = new object();
        WebRequest m_Request;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        long m_Received, m_Expected = -1;

        public WWW(string url)
        {
            this.url = url;
            Thread t = new Thread(Fetch);
            t.IsBackground = true;
            t.Start();
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        public string error { get { lock (m_Lock) return m_Error; } }
        public byte[] bytes { get { lock (m_Lock) return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int size { get { lock (m_Lock) return m_Done ? m_Bytes.Length : 0; } }

        public float progress
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_Done) return 1f;
                    return m_Expected > 0 ? (float)m_Received / m_Expected : 0f;
                }
            }
        }

        void Fetch()
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                lock (m_Lock) m_Request = request;
                using (WebResponse response = request.GetResponse())
                using (Stream s = response.GetResponseStream())
                {
                    lock (m_Lock) m_Expected = response.ContentLength;
                    MemoryStream ms = new MemoryStream();
                    byte[] buffer = new byte[16384];
                    int n;
                    while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, n);
                        lock (m_Lock) m_Received += n;
                    }
                    lock (m_Lock) m_Bytes = ms.ToArray();
                }
            }
            catch (WebException e)
            {
                HttpWebResponse r = e.Response as HttpWebResponse;
                lock (m_Lock) m_Error = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
            }
            catch (Exception e)
            {
                lock (m_Lock) m_Error = e.Message;
            }
            m_Done = true;
        }

        public void Dispose()
        {
            lock (m_Lock)
                if (m_Request != null && !m_Done) m_Request.Abort();
        }
    }
}
