// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode): scenes come from a registry the host fills.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>A loaded scene's data: its name and root objects.</summary>
    public sealed partial class SceneData
    {
        static int _nextHandle;
        internal readonly int handle = ++_nextHandle;
        internal readonly string name;
        internal readonly List<Transform> roots = new List<Transform>();
        internal bool activated;

        internal SceneData(string name) { this.name = name; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public partial struct Scene
    {
        internal readonly SceneData _data;

        internal Scene(SceneData data) { _data = data; }

        public string name { get { return _data == null ? null : _data.name; } }
        public int handle { get { return _data == null ? 0 : _data.handle; } }

        public static bool operator ==(Scene lhs, Scene rhs) { return ReferenceEquals(lhs._data, rhs._data); }
        public static bool operator !=(Scene lhs, Scene rhs) { return !ReferenceEquals(lhs._data, rhs._data); }
        public override bool Equals(object other) { return other is Scene && this == (Scene)other; }
        public override int GetHashCode() { return handle; }
        public override string ToString() { return name; }
    }

    public static partial class SceneManager
    {
        static readonly Dictionary<string, Action> _registry = new Dictionary<string, Action>();

        internal static void ResetState()
        {
            _registry.Clear();
        }

        /// <summary>Host hook: what a scene holds. The builder creates the scene's objects (new GameObject/AddComponent);
        /// they get all their components before any of them wakes up.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            _registry[name] = builder;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= Engine._scenes.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(Engine._scenes[index]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!_registry.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine._pendingLoads.Add(new KeyValuePair<AsyncOperation, Action>(op, () => BuildScene(sceneName, mode)));
            return op;
        }

        internal static SceneData BuildScene(string name, LoadSceneMode mode)
        {
            Action builder;
            if (!_registry.TryGetValue(name, out builder)) throw new ArgumentException("Scene '" + name + "' is not registered");
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in Engine._scenes.ToArray()) Unload(old);
            SceneData s = new SceneData(name);
            Engine._scenes.Add(s);
            SceneData previous = Engine._buildingScene;
            Engine._buildingScene = s;
            try { builder(); }
            finally { Engine._buildingScene = previous; }
            s.activated = true;
            if (mode == LoadSceneMode.Single || Engine._activeScene == null) Engine._activeScene = s;
            foreach (Transform root in s.roots.ToArray())
                if (root._gameObject.IsLive) Engine.Activate(root._gameObject);
            return s;
        }

        static void Unload(SceneData s)
        {
            foreach (Transform root in s.roots.ToArray()) Engine.DestroyNow(root._gameObject);
            Engine._scenes.Remove(s);
            if (Engine._activeScene == s) Engine._activeScene = Engine._scenes.FirstOrDefault();
        }

        /// <summary>Moves the source scene's root objects into the destination scene and removes the source scene.</summary>
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            SceneData src = sourceScene._data, dst = destinationScene._data;
            if (src == null || dst == null || src == dst) { Debug.LogError("MergeScenes: invalid scenes"); return; }
            foreach (Transform root in src.roots.ToArray())
            {
                src.roots.Remove(root);
                Engine.SetScene(root._gameObject, dst);
                dst.roots.Add(root);
            }
            Engine._scenes.Remove(src);
            if (Engine._activeScene == src) Engine._activeScene = dst;
        }
    }
}
