// Stand-in for Unity: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject) and the attributes the scripts use. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original); }
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.MoveToScene(Engine.GameObjectOf(target), Engine._persistent); }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Components of active objects in every loaded scene, then in the persistent one.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find<T>(); }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            return (aNull || bNull) ? (aNull && bNull) : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o._destroyed; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Engine.SceneData _scene;
        internal bool _activeSelf = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            this.transform = new Transform();
            this.Attach(this.transform);
            Engine.MoveToScene(this, Engine._building ?? Engine._active ?? Engine._persistent);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T), true); }

        internal Component AddComponent(Type type, bool withRequired)
        {
            if (withRequired)
            {
                foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (GetComponent<Component>(required.type) == null) AddComponent(required.type, true);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform replacement)
            {
                // A RectTransform takes the place of the plain Transform.
                transform.ReplaceWith(replacement);
                _components[0] = replacement;
                replacement.gameObject = this;
                transform = replacement;
            }
            else
            {
                Attach(component);
            }
            Engine.Awaken(component);
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
        }

        public T GetComponent<T>() { return GetComponent<T>(typeof(T)); }

        private T GetComponent<T>(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component)) return (T)(object)component;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy) Engine.ActiveChanged(this, !wasActive);
        }

        /// <summary>Calls the named method, private ones too, on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method no script has is skipped silently. Unity's SendMessage by default logs an
            // error when nothing receives it.
            foreach (Component component in _components.ToArray())
            {
                if (component is MonoBehaviour) Engine.Send(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal bool _awoken;
        internal bool _started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                // Setting enabled back to true sends nothing here. Unity calls OnEnable then, just
                // as it calls OnDisable on the way off.
                if (!value && _awoken && gameObject.activeInHierarchy) Engine.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine._done = true; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance, unlike Unity, which calls them when a
        /// ScriptableObject is created.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
