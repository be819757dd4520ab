// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (life cycle driven by Engine; coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject._transform; } }
        public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if (_gameObject == null) base.name = value; else _gameObject.name = value; } }

        /// <summary>Called by the engine when the object becomes live (engine components such as particle systems and audio sources).</summary>
        internal virtual void EngineActivate() { }
        /// <summary>Called once per frame for live engine components that need time to pass.</summary>
        internal virtual void EngineTick(float dt) { }
        internal virtual bool NeedsTick { get { return false; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public partial class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.IsLive; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnableCalled;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine is only logged as an error and gives back a null Coroutine here,
            // while Unity throws a NullReferenceException for it.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (_gameObject == null || !_gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine._owner == this) Engine.StopCoroutine(routine); }
    }

    public partial class YieldInstruction
    {
    }

    /// <summary>A running coroutine; also what StartCoroutine returns and what a coroutine can yield to wait for another.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal Coroutine _parent;      // coroutine that waits for this one
        internal bool _nested;           // started by yielding an IEnumerator: stops with its parent
        internal bool _done;
        internal object _wait;           // what the coroutine waits for
        internal int _waitFrame;
        internal float _waitUntil;

        internal Coroutine() { }
    }

    public partial class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;
        bool _allowSceneActivation = true;

        public bool isDone { get { return _isDone; } }
        public bool allowSceneActivation { get { return _allowSceneActivation; } set { _allowSceneActivation = value; } }

        /// <summary>
        /// Marks the operation done without reading allowSceneActivation. In Unity, a scene load
        /// with that flag set to false stops short of done, and isDone stays false until the flag
        /// is set back to true.
        /// </summary>
        internal void Complete()
        {
            _isDone = true;
        }
    }

    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.CallMessage(so, "Awake");
            Engine.CallMessage(so, "OnEnable");
            return so;
        }
    }
}
