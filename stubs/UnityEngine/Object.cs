// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;
        readonly int instanceId = ++lastInstanceId;
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => instanceId;

        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // Only a GameObject or Component can be copied here; any other Object, such as a
            // Material, fails with a NullReferenceException, while Unity copies it.
            var source = original as GameObject ?? (original as Component).gameObject;
            var copy = Prefabs.Clone(source, parent, worldPositionStays, out var map);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (!(obj is null))
            {
                Player.DestroyAtEndOfFrame(obj);
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable runs here; Unity calls both on a new ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template;
        bool selfActive = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            AddComponent<Transform>();
        }

        public Transform transform { get; internal set; }

        public bool activeSelf => selfActive;

        public bool activeInHierarchy => selfActive && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal bool InWorld => !template && !destroyed;

        public void SetActive(bool value)
        {
            if (selfActive != value)
            {
                Player.ChangeHierarchy(this, () => selfActive = value);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.requiredType) == null)
                {
                    AddComponent(require.requiredType);
                }
            }
            var component = AttachComponent(type);
            if (InWorld)
            {
                Player.Register(component);
                if (activeInHierarchy)
                {
                    Player.Enable(component);
                }
            }
            return component;
        }

        /// <summary>Adds a component without waking it: used while building or copying objects.</summary>
        internal Component AttachComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && transform != null)
            {
                var replaced = transform;
                components.Remove(replaced);
                var rect = (Transform)Activator.CreateInstance(type);
                rect.TakeOver(replaced);
                rect.gameObject = this;
                components.Insert(0, rect);
                transform = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t)
            {
                transform = t;
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                // Inactive objects are searched here too; Unity's default returns only components
                // on active objects.
                var found = t.gameObject.GetComponent(typeof(T));
                if (found != null)
                {
                    return (T)(object)found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Player.StopCoroutine(this, routine);

        /// <summary>Calls a lifecycle method (Awake, Start, Update...) by name, private ones included, as Unity does.</summary>
        internal object Call(string method)
        {
            var info = Lifecycle.Find(GetType(), method);
            return info?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> found = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string method)
        {
            if (!found.TryGetValue((type, method), out var info))
            {
                for (var t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                found[(type, method)] = info;
            }
            return info;
        }
    }
}
