// Stand-in for the Unity player loop: the host's driver (Step, Pause, Quit, Reset) and the machinery behind objects,
// components, life-cycle messages, coroutines, delayed Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public static partial class Engine
    {
        // ---------------------------------------------------------------- state
        internal static readonly List<SceneData> _scenes = new List<SceneData>();
        internal static SceneData _activeScene;
        internal static SceneData _dontDestroyScene;
        internal static SceneData _buildingScene;
        internal static int _prefabMode;
        static readonly List<Component> _components = new List<Component>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<KeyValuePair<AsyncOperation, Action>> _pendingLoads = new List<KeyValuePair<AsyncOperation, Action>>();

        static Engine() { Reset(); }

        /// <summary>True once Application.Quit was called by the game (the host then ends the run).</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>True after Quit(): OnApplicationQuit was sent and every object destroyed.</summary>
        public static bool HasQuit { get; private set; }
        /// <summary>Number of errors and exceptions logged through Debug since the last Reset.</summary>
        public static int ErrorCount { get; internal set; }

        /// <summary>Fresh engine: all objects destroyed (OnDestroy sent), all static engine state back to its start values,
        /// one empty active scene named <paramref name="firstScene"/>, scene and prefab registries empty.</summary>
        public static void Reset(string firstScene = "Boot")
        {
            if (_scenes.Count > 0)
            {
                foreach (GameObject go in AllRootObjects().ToArray())
                    try { DestroyNow(go); } catch (Exception e) { Console.Error.WriteLine(e); }
            }
            _scenes.Clear();
            _components.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _pendingLoads.Clear();
            _prefabMode = 0;
            _buildingScene = null;
            QuitRequested = false;
            HasQuit = false;
            ErrorCount = 0;
            Time.ResetState();
            Input.ResetState();
            Screen.ResetState();
            Application.ResetState();
            Resources.ResetState();
            SceneManagement.SceneManager.ResetState();
            // Seeds Random with 0 on every Reset, so runs repeat; Unity seeds it from an arbitrary
            // value such as the clock at startup.
            Random.InitState(0);
            _dontDestroyScene = new SceneData("DontDestroyOnLoad") { activated = true };
            _activeScene = new SceneData(firstScene) { activated = true };
            _scenes.Add(_activeScene);
        }

        /// <summary>Seeds UnityEngine.Random (and the stand-in's other random sources).</summary>
        public static void Seed(int seed) { Random.InitState(seed); }

        /// <summary>One frame: advance time, load pending scenes, Start, Update, coroutines, LateUpdate,
        /// end-of-frame coroutines, then the queued Destroys.</summary>
        public static void Step(float dt)
        {
            if (HasQuit) return;
            Time.Advance(dt);
            Input.BeginFrame();
            ProcessSceneLoads();
            RunStarts();
            // No FixedUpdate is ever sent here, unlike Unity, which calls it on each fixed time
            // step before Update.
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (mb._started && IsRunning(mb)) CallMessage(mb, "Update");
            ResumeCoroutines(false);
            foreach (Component c in _components.ToArray())
                if (c.NeedsTick && !c._destroyed && c._gameObject.IsLive) c.EngineTick(Time.deltaTime);
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (mb._started && IsRunning(mb)) CallMessage(mb, "LateUpdate");
            ResumeCoroutines(true);
            // Queued destroys run after the end-of-frame coroutines here; Unity destroys objects
            // after the Update loop and before rendering, so ahead of WaitForEndOfFrame
            // resumptions.
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause and OnApplicationFocus.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) CallMessage(mb, "OnApplicationPause", paused);
            foreach (MonoBehaviour mb in LiveBehaviours()) CallMessage(mb, "OnApplicationFocus", !paused);
        }

        /// <summary>The app ends: OnApplicationQuit to every live behaviour, then every object is destroyed.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            foreach (MonoBehaviour mb in LiveBehaviours()) CallMessage(mb, "OnApplicationQuit");
            foreach (GameObject go in AllRootObjects().ToArray()) DestroyNow(go);
            HasQuit = true;
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return _behaviours.ToArray().Where(mb => !mb._destroyed && mb._awoken && mb._gameObject.IsLive);
        }

        static bool IsRunning(MonoBehaviour mb) { return !mb._destroyed && mb._enabled && mb._gameObject.IsLive; }

        // ---------------------------------------------------------------- scenes and objects

        /// <summary>The scene that receives new GameObjects (null while a prefab is being built).</summary>
        internal static SceneData CurrentScene { get { return _prefabMode > 0 ? null : _buildingScene ?? _activeScene; } }
        internal static SceneData DontDestroyScene { get { return _dontDestroyScene; } }

        /// <summary>Root objects of all loaded scenes and of the DontDestroyOnLoad scene.</summary>
        public static IEnumerable<GameObject> AllRootObjects()
        {
            foreach (SceneData s in _scenes.ToArray())
                foreach (Transform t in s.roots.ToArray()) yield return t._gameObject;
            if (_dontDestroyScene != null)
                foreach (Transform t in _dontDestroyScene.roots.ToArray()) yield return t._gameObject;
        }

        /// <summary>All objects (active or not) of the loaded scenes, depth first.</summary>
        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            foreach (GameObject root in AllRootObjects())
                foreach (GameObject go in Walk(root)) yield return go;
        }

        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform c in go._transform._children.ToArray())
                foreach (GameObject d in Walk(c._gameObject)) yield return d;
        }

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go._scene = scene;
            foreach (Transform c in go._transform._children) SetScene(c._gameObject, scene);
        }

        /// <summary>Moves a root object (and its tree) to another scene, running OnEnable/OnDisable as its liveness changes.</summary>
        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            bool was = go.IsLive;
            if (go._scene != null) go._scene.roots.Remove(go._transform);
            SetScene(go, scene);
            if (scene != null && go._transform._parent == null) scene.roots.Add(go._transform);
            bool now = go.IsLive;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void Reparent(Transform t, Transform p)
        {
            GameObject go = t._gameObject;
            bool was = go.IsLive;
            if (t._parent != null) t._parent._children.Remove(t);
            else if (go._scene != null) go._scene.roots.Remove(t);
            t._parent = p;
            if (p != null)
            {
                p._children.Add(t);
                SetScene(go, p._gameObject._scene);
            }
            else if (go._scene != null) go._scene.roots.Add(t);
            bool now = go.IsLive;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        // ---------------------------------------------------------------- components and life cycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go._destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: " + (type == null ? "null" : type.FullName) + " is not a concrete Component type");
                return null;
            }
            if (type == typeof(Transform)) return go._transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null)
                        go.AddComponent(req.IsAbstract ? ConcreteFor(req) : req);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.IsLive) ActivateComponent(c);
            return c;
        }

        static Type ConcreteFor(Type t)
        {
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(Collider2D)) return typeof(BoxCollider2D);
            if (t == typeof(Collider)) return typeof(BoxCollider);
            return t;
        }

        static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            go._components.Add(c);
            _components.Add(c);
            if (c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
        }

        /// <summary>The object became live: Awake (once) and OnEnable for its components, then for its active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!go.IsLive) return;
                if (!c._destroyed) ActivateComponent(c);
            }
            foreach (Transform child in go._transform._children.ToArray())
                if (child._gameObject.IsLive) Activate(child._gameObject);
        }

        static void ActivateComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) { c.EngineActivate(); return; }
            if (!mb._awoken)
            {
                mb._awoken = true;
                CallMessage(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb._gameObject.IsLive)
            {
                mb._onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        /// <summary>The object stopped being live: OnDisable for enabled behaviours and their coroutines end, children too.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                StopCoroutines(mb, x => true);
                if (mb._onEnableCalled)
                {
                    mb._onEnableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
                if (child._gameObject._activeSelf) Deactivate(child._gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb._gameObject == null || !mb._gameObject.IsLive || !mb._awoken) return;
            if (mb._enabled && !mb._onEnableCalled)
            {
                mb._onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
            else if (!mb._enabled && mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._started || !mb._onEnableCalled || !IsRunning(mb)) continue;
                mb._started = true;
                object r = CallMessage(mb, "Start");
                if (r is IEnumerator && mb._gameObject.IsLive) StartCoroutine(mb, (IEnumerator)r, null);
            }
        }

        // ---------------------------------------------------------------- messages by reflection

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>Finds an instance method of the given name (any visibility, searched from the most derived class up).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = new KeyValuePair<Type, string>(type, name + "/" + argCount);
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            _methods[key] = m;
            return m;
        }

        /// <summary>Calls a Unity message (Awake, Update, OnApplicationPause...) if the object has it; exceptions are logged like Unity does.</summary>
        internal static object CallMessage(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
        {
            Coroutine c = new Coroutine { _owner = owner, _routine = routine, _parent = parent, _nested = parent != null };
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                if (c._owner._destroyed || !c._owner._gameObject.IsLive) { Finish(c, false); return; }
                bool more;
                try { more = c._routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c._owner); more = false; }
                if (c._done) return;
                if (!more) { Finish(c, true); return; }
                object y = c._routine.Current;
                c._wait = y;
                c._waitFrame = Time.frameCount;
                if (y is WaitForSeconds) c._waitUntil = Time.time + ((WaitForSeconds)y)._seconds;
                else if (y is IEnumerator)
                {
                    Coroutine child = StartCoroutine(c._owner, (IEnumerator)y, c);
                    c._wait = child._done ? null : child;
                }
                else if (y is Coroutine)
                {
                    Coroutine other = (Coroutine)y;
                    if (other._done) c._wait = null;
                    else if (other._parent == null) other._parent = c;
                }
                return;
            }
        }

        static void Finish(Coroutine c, bool resumeParent)
        {
            c._done = true;
            _coroutines.Remove(c);
            Coroutine child = c._wait as Coroutine;
            if (child != null && child._nested && !child._done) Finish(child, false);
            Coroutine p = c._parent;
            if (resumeParent && p != null && !p._done && ReferenceEquals(p._wait, c)) Advance(p);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done) continue;
                object w = c._wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= c._waitUntil;
                else if (w is Coroutine) { ready = ((Coroutine)w)._done; }
                else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                else ready = Time.frameCount > c._waitFrame;
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutine(Coroutine c) { if (!c._done) Finish(c, false); }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _coroutines.ToArray())
                if (c._owner == (object)owner && !c._done && which(c)) Finish(c, false);
        }

        // ---------------------------------------------------------------- destruction

        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (var e in _destroyQueue.ToArray())
            {
                if (e.Value > Time.time) continue;
                _destroyQueue.Remove(e);
                if (!e.Key._destroyed) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            obj._destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.IsLive) Deactivate(go);
            SendOnDestroy(go);
            Transform t = go._transform;
            if (t._parent != null) t._parent._children.Remove(t);
            else if (go._scene != null) go._scene.roots.Remove(t);
            MarkDestroyed(go);
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb._awoken && !mb._destroyed) { mb._awoken = false; CallMessage(mb, "OnDestroy"); }
            }
            foreach (Transform child in go._transform._children.ToArray()) SendOnDestroy(child._gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go._transform._children.ToArray()) MarkDestroyed(child._gameObject);
            foreach (Component c in go._components.ToArray()) Detach(c);
            go._destroyed = true;
        }

        static void Detach(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                _behaviours.Remove(mb);
            }
            _components.Remove(c);
            c._destroyed = true;
        }

        /// <summary>
        /// A Transform passed here is detached and marked destroyed like any other component,
        /// whereas Unity refuses to destroy a Transform and logs an error saying to destroy the
        /// GameObject instead.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                if (mb._onEnableCalled) { mb._onEnableCalled = false; CallMessage(mb, "OnDisable"); }
                if (mb._awoken) { mb._awoken = false; CallMessage(mb, "OnDestroy"); }
            }
            c._gameObject._components.Remove(c);
            Detach(c);
        }

        // ---------------------------------------------------------------- Instantiate

        static readonly HashSet<Type> _engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform) };

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original)._gameObject : null);
            if (srcGo == null)
            {
                Object copy = (Object)CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            Transform ct = clone._transform;
            if (parent != null)
            {
                Vector3 wp = srcGo._transform.position, ws = srcGo._transform.lossyScale;
                Quaternion wr = srcGo._transform.rotation;
                ct._parent = parent;
                parent._children.Add(ct);
                if (worldSpace)
                {
                    ct.position = wp;
                    ct.rotation = wr;
                    Vector3 ps = parent.lossyScale;
                    ct._localScale = new Vector3(ps.x != 0f ? ws.x / ps.x : ws.x, ps.y != 0f ? ws.y / ps.y : ws.y, ps.z != 0f ? ws.z / ps.z : ws.z);
                }
                SetScene(clone, parent._gameObject._scene);
            }
            else
            {
                SceneData s = CurrentScene;
                SetScene(clone, s);
                if (s != null) s.roots.Add(ct);
            }
            if (position.HasValue) ct.position = position.Value;
            if (rotation.HasValue) ct.rotation = rotation.Value;
            if (clone.IsLive) Activate(clone);
            return original is GameObject ? (Object)clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, (SceneData)null);
            map[src] = go;
            map[src._transform] = go._transform;
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            go.isStatic = src.isStatic;
            Transform t = go._transform, st = src._transform;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour) ((Behaviour)copy)._enabled = ((Behaviour)c)._enabled;
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in st._children)
            {
                GameObject cc = CloneTree(child._gameObject, map);
                cc._transform._parent = t;
                t._children.Add(cc._transform);
            }
            return go;
        }

        static object CloneAsset(Object original)
        {
            if (original is Material) return new Material((Material)original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            object copy = RuntimeHelpers.GetUninitializedObject(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, original.GetType(), map);
            ((Object)copy)._instanceId = Object.NewId();
            ((Object)copy)._destroyed = false;
            return copy;
        }

        /// <summary>Copies the instance fields of src onto dst like Unity's serialization does for a clone: references into the
        /// cloned tree go to the clones, lists and arrays are copied, [Serializable] plain classes deep-copied; delegates and
        /// [NonSerialized] fields keep the clone's own values.</summary>
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (_engineBases.Contains(t))
                {
                    if (t == typeof(Object) && !(src is Component) && !(src is GameObject)) { ((Object)dst).name = ((Object)src).name; ((Object)dst).hideFlags = ((Object)src).hideFlags; }
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object v = f.GetValue(src);
                    object fresh = f.GetValue(dst);
                    f.SetValue(dst, CloneValue(v, fresh, map));
                }
            }
        }

        static object CloneValue(object v, object fresh, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is Type) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (type.IsValueType) return v;
            if (v is Array)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), null, map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[v] = copy;
                foreach (object item in (IList)v) copy.Add(CloneValue(item, null, map));
                return copy;
            }
            if (type.IsSerializable && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && !(v is Delegate))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[v] = copy;
                CopyFields(v, copy, type, map);
                return copy;
            }
            return fresh ?? v;
        }

        // ---------------------------------------------------------------- scene loading

        static void ProcessSceneLoads()
        {
            foreach (var pending in _pendingLoads.ToArray())
            {
                AsyncOperation op = pending.Key;
                if (!op.allowSceneActivation) continue;
                _pendingLoads.Remove(pending);
                pending.Value();
                op.Complete();
            }
        }

        /// <summary>Builds the registered scene <paramref name="name"/> now: its objects get all their components before any Awake,
        /// like Unity's scene load. Single mode first unloads the other scenes.</summary>
        public static SceneManagement.Scene LoadScene(string name, SceneManagement.LoadSceneMode mode = SceneManagement.LoadSceneMode.Single)
        {
            return new SceneManagement.Scene(SceneManagement.SceneManager.BuildScene(name, mode));
        }
    }
}
