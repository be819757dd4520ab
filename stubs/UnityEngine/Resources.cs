// Stand-in for UnityEngine.Resources and TextAsset: data files from the Resources folder beside the program, blank
// placeholders for art, and prefabs from a registry that the host fills (RegisterPrefab).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        byte[] _bytes = new byte[0];

        public TextAsset() { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public byte[] bytes { get { return (byte[])_bytes.Clone(); } }

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> _prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        static Resources() { ResetState(); }

        /// <summary>Folder of the data files; default: "Resources" beside the running program.</summary>
        public static string RootPath { get; set; }

        internal static void ResetState()
        {
            _prefabBuilders.Clear();
            _cache.Clear();
            RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        /// <summary>Host hook: how to build the prefab at <paramref name="path"/>. The builder runs once, on first load,
        /// with new objects kept out of the scenes (no Awake/Start until a clone is instantiated).</summary>
        public static void RegisterPrefab(string path, Func<GameObject> builder)
        {
            _prefabBuilders[path] = builder;
            _cache.Remove("GameObject:" + path);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab != null)
                {
                    if (type == typeof(GameObject) || type == typeof(Object)) return prefab;
                    return prefab.GetComponent(type);
                }
                if (type == typeof(GameObject)) return null;
            }
            if (type == typeof(Object) || type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset ta = LoadText(path);
                if (ta != null || type == typeof(Object) || type == typeof(TextAsset)) return ta;
            }
            // In this stub, any other type, and a TextAsset subtype whose file is missing, gives a
            // blank placeholder that is cached per type and path; Unity's Resources.Load gives
            // null when no asset is found at the path.
            return Placeholder(path, type);
        }

        static GameObject LoadPrefab(string path)
        {
            string key = "GameObject:" + path;
            Object cached;
            if (_cache.TryGetValue(key, out cached)) return (GameObject)cached;
            Func<GameObject> builder;
            if (!_prefabBuilders.TryGetValue(path, out builder)) return null;
            GameObject go;
            Engine._prefabMode++;
            try { go = builder(); }
            finally { Engine._prefabMode--; }
            _cache[key] = go;
            return go;
        }

        static TextAsset LoadText(string path)
        {
            string key = "TextAsset:" + path;
            Object cached;
            if (_cache.TryGetValue(key, out cached)) return (TextAsset)cached;
            string file = FindFile(path);
            if (file == null) return null;
            TextAsset ta = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            _cache[key] = ta;
            return ta;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(RootPath, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string ext in new[] { ".bytes", ".txt", ".json", ".xml", ".csv", ".resx" })
                if (File.Exists(full + ext)) return full + ext;
            if (File.Exists(full)) return full;
            return Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        /// <summary>A blank asset of the requested type, named after the last part of the path (one per path and type).</summary>
        static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Texture) || type.IsAbstract) type = type == typeof(Texture) ? typeof(Texture2D) : null;
            if (type == null || !typeof(Object).IsAssignableFrom(type)) return null;
            string key = type.FullName + ":" + path;
            Object cached;
            if (_cache.TryGetValue(key, out cached)) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Engine._prefabMode++;
                try { asset = new GameObject(name).AddComponent(type); }
                finally { Engine._prefabMode--; }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
            }
            else
            {
                asset = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? (Object)Activator.CreateInstance(type, true)
                    : (Object)RuntimeHelpers.GetUninitializedObject(type);
                asset.name = name;
            }
            _cache[key] = asset;
            return asset;
        }
    }
}
