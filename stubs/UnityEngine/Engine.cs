// Stand-in for Unity: the engine's inside. Scenes, the frame loop, message methods called by name,
// coroutines, Instantiate and Destroy. Host is the part the host program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public readonly List<GameObject> objects = new List<GameObject>();
        }

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static SceneData _persistent = new SceneData { name = "DontDestroyOnLoad" };
        internal static SceneData _active;
        internal static SceneData _building;
        internal static readonly List<SceneData> _scenes = new List<SceneData>();
        internal static readonly Dictionary<string, Action> _registry = new Dictionary<string, Action>();
        private static readonly List<Action> _pending = new List<Action>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static int _frame;
        private static int _deferAwake;

        internal static void Reset()
        {
            foreach (SceneData scene in _scenes.Append(_persistent))
            {
                foreach (GameObject go in scene.objects)
                {
                    go._destroyed = true;
                    go._components.ForEach(c => c._destroyed = true);
                }
            }
            _persistent = new SceneData { name = "DontDestroyOnLoad" };
            _active = _building = null;
            _scenes.Clear();
            _registry.Clear();
            _pending.Clear();
            _coroutines.Clear();
            _frame = _deferAwake = 0;
            Time.time = Time.deltaTime = 0f;
            Random.InitState(0);
            SceneManager.Clear();
            Application.Clear();
        }

        #region Objects

        internal static GameObject GameObjectOf(Object target)
        {
            return target as GameObject ?? ((Component)target).gameObject;
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform._children.ToArray())
            {
                foreach (GameObject go in Tree(child.gameObject)) yield return go;
            }
        }

        /// <summary>Moves an object and its children to a scene; a null scene makes them an asset (a prefab).</summary>
        internal static void MoveToScene(GameObject root, SceneData scene)
        {
            foreach (GameObject go in Tree(root))
            {
                go._scene?.objects.Remove(go);
                go._scene = scene;
                scene?.objects.Add(go);
            }
        }

        internal static T[] Find<T>() where T : Object
        {
            return _scenes.Append(_persistent).SelectMany(s => s.objects)
                .Where(go => !go._destroyed && go.activeInHierarchy)
                .SelectMany(go => go._components).OfType<T>().ToArray();
        }

        /// <summary>Awake runs once, when the object is first active in a scene and no copy or scene is still being built.</summary>
        internal static void Awaken(Component component)
        {
            // No OnEnable is ever sent. Unity calls it right after Awake and again each time the
            // script or its object becomes enabled, while this stub only sends Awake, once.
            if (component is MonoBehaviour && !component._awoken && !component._destroyed && _deferAwake == 0
                && component.gameObject._scene != null && component.gameObject.activeInHierarchy)
            {
                component._awoken = true;
                Send(component, "Awake");
            }
        }

        private static void AwakenAll(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component component in go._components.ToArray()) Awaken(component);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component component in go._components.ToArray())
            {
                if (nowActive) Awaken(component);
                else Disable(component);
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child.gameObject._activeSelf) ActiveChanged(child.gameObject, nowActive);
            }
        }

        private static void Disable(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour._awoken)
            {
                if (behaviour.enabled) Send(behaviour, "OnDisable");
                _coroutines.ForEach(c => { if (c._owner == behaviour) c._done = true; });
            }
        }

        internal static void Destroy(Object obj)
        {
            // Takes effect at once and sends no OnDestroy, unlike Unity, which finishes destroying
            // after the current Update loop and calls OnDestroy.
            if (obj is null || obj._destroyed) return;
            if (obj is Component component && !(obj is Transform))
            {
                if (component.gameObject.activeInHierarchy) Disable(component);
                component.gameObject._components.Remove(component);
            }
            else if (obj is GameObject || obj is Transform)
            {
                // Detached only after the walk, so activeInHierarchy still sees the old parent.
                GameObject root = GameObjectOf(obj);
                foreach (GameObject go in Tree(root).Reverse())
                {
                    foreach (Component c in go._components)
                    {
                        if (go.activeInHierarchy) Disable(c);
                        c._destroyed = true;
                    }
                    go._scene?.objects.Remove(go);
                    go._destroyed = true;
                }
                root.transform._parent?._children.Remove(root.transform);
            }
            obj._destroyed = true;
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            _deferAwake++;
            GameObject copy = Clone(GameObjectOf(original), null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            _deferAwake--;
            AwakenAll(Tree(copy));
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, where Unity's Instantiate adds "(Clone)" to it.
            GameObject go = new GameObject(source.name) { tag = source.tag, _activeSelf = source._activeSelf };
            map[source] = go;
            foreach (Component component in source._components)
            {
                map[component] = component is Transform && !(component is RectTransform)
                    ? go.transform : go.AddComponent(component.GetType(), false);
            }
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (Transform child in source.transform._children) Clone(child.gameObject, go, map);
            return go;
        }

        /// <summary>Copies what Unity serializes: public fields and [SerializeField] ones, references inside the copy pointed at the copies.</summary>
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Members))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(target, MapValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out Object copy)) return copy;
            if (value is Array array)
            {
                Array result = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) result.SetValue(MapValue(array.GetValue(i), map), i);
                return result;
            }
            // Any other reference, such as a List or a plain serializable class, is shared between
            // original and copy here, while Unity's Instantiate gives the copy its own serialized
            // lists and objects.
            return value;
        }

        internal static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Members);
                if (field != null) return field;
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Calls a message method by name, private or inherited, when the script has one.</summary>
        internal static void Send(Component target, string methodName, object value = null)
        {
            for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, Members);
                if (method == null) continue;
                try
                {
                    method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }

        #endregion Objects

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            coroutine.Run();
            return coroutine;
        }

        #endregion Coroutines

        #region Scenes and frames

        internal static void Queue(Action operation) { _pending.Add(operation); }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (!_registry.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not registered");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in _scenes.ToArray()) Unload(loaded);
            }
            SceneData scene = new SceneData { name = name };
            _scenes.Add(scene);
            if (mode == LoadSceneMode.Single || _active == null) _active = scene;
            _building = scene;
            _deferAwake++;
            try { build(); }
            finally { _building = null; _deferAwake--; }
            AwakenAll(scene.objects);
            SceneManager.RaiseLoaded(new Scene { _data = scene }, mode);
        }

        internal static void Unload(SceneData scene)
        {
            foreach (GameObject go in scene.objects.ToArray())
            {
                if (go.transform.parent == null) Destroy(go);
            }
            _scenes.Remove(scene);
            if (_active == scene) _active = _scenes.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene { _data = scene });
        }

        /// <summary>One frame: finish queued scene loads and unloads, then Start, Update, and the coroutines due.</summary>
        internal static void Step(float deltaTime)
        {
            _frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Action[] operations = _pending.ToArray();
            _pending.Clear();
            foreach (Action operation in operations) operation();

            MonoBehaviour[] behaviours = Find<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Runs(behaviour) && !behaviour._started)
                {
                    behaviour._started = true;
                    Send(behaviour, "Start");
                }
            }
            // Only Start and Update are sent each frame. Unity also calls FixedUpdate and
            // LateUpdate, which scripts here never receive.
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Runs(behaviour) && behaviour._started) Send(behaviour, "Update");
            }
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine.isDue) coroutine.Run();
            }
            _coroutines.RemoveAll(c => c._done);
        }

        private static bool Runs(MonoBehaviour behaviour)
        {
            return behaviour._awoken && !behaviour._destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        #endregion Scenes and frames
    }

    /// <summary>
    /// What the host program does in Unity's place: the scenes it can load (as scene files and build
    /// settings would give them), the frame loop, serialized fields set by name, and a full reset.
    /// </summary>
    public static class Host
    {
        public static void RegisterScene(string name, Action build) { Engine._registry[name] = build; }

        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        /// <summary>Runs frames of the given step until that much game time has passed.</summary>
        public static void Run(float seconds, float deltaTime)
        {
            for (float t = 0f; t < seconds; t += deltaTime) Engine.Step(deltaTime);
        }

        /// <summary>Sets a serialized field, as Unity's deserializer does; returns the target for chaining.</summary>
        public static T Set<T>(this T target, string field, object value) where T : class
        {
            Engine.Field(target.GetType(), field).SetValue(target, value);
            return target;
        }

        /// <summary>Takes an object out of its scene and keeps it as a prefab asset to instantiate.</summary>
        public static void Prefab(GameObject go) { Engine.MoveToScene(go, null); }

        public static void Reset() { Engine.Reset(); }
    }
}
