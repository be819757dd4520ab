// Stand-in for UnityEngine.GameObject: name, layer, tag, active state, components, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal SceneData _scene;
        int _layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Engine.CurrentScene) { }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            tag = "Untagged";
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (scene != null) Engine.MoveToScene(this, scene);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; }

        public int layer
        {
            get { return _layer; }
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                _layer = value;
            }
        }

        public bool activeSelf { get { return _activeSelf; } }

        /// <summary>True while this object and all its parents are active and it lives in a loaded scene (prefab assets are never).</summary>
        public bool activeInHierarchy { get { return IsLive; } }

        internal bool ActiveInChain
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        internal bool IsLive { get { return !_destroyed && _scene != null && _scene.activated && ActiveInChain; } }

        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (_destroyed || _activeSelf == value) return;
            bool was = IsLive;
            _activeSelf = value;
            bool now = IsLive;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveInChain) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in _transform._children.ToArray())
            {
                if (!includeInactive && !child._gameObject._activeSelf) continue;
                c = child._gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            if (includeInactive || ActiveInChain) CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in _transform._children)
                if (includeInactive || child._gameObject._activeSelf) child._gameObject.CollectInChildren(type, includeInactive, list);
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                string rest = string.Join("/", parts, 1, parts.Length - 1);
                foreach (GameObject go in Engine.AllLiveObjects())
                {
                    if (go.name != parts[0] || !go.IsLive || (name.StartsWith("/") && go._transform._parent != null)) continue;
                    Transform t = rest.Length == 0 ? go._transform : go._transform.Find(rest);
                    if (t != null && t._gameObject.IsLive) return t._gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.AllLiveObjects())
                if (go.name == name && go.IsLive) return go;
            return null;
        }
    }
}
