// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and ScriptableObject, with Unity's null semantics for destroyed objects.
// Lifecycle calls go through Engine (Engine.cs); copies through Cloner (Serialization.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;
        static int nextId;
        readonly int id = ++nextId;

        public virtual string name { get { return objName ?? ""; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        /// <summary>
        /// This stub does nothing here. In Unity, the object's root is moved into a scene that is
        /// kept when other scenes load.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type t) { return Engine.FindAll(t, false).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T), false).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return Engine.FindAll(typeof(T), includeInactive).Cast<T>().ToArray(); }
    }

    public enum Space { World, Self }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal int order = Engine.NextOrder();
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] comps)
        {
            this.name = name;
            var t = new Transform(); t.go = this; components.Add(t);
            Engine.Register(this);
            foreach (var c in comps) AddComponent(c);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool IsAsset { get { return transform.root.gameObject.isAsset; } }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) return ToRect();
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            foreach (var req in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }
        RectTransform ToRect()
        {
            var old = transform; var r = new RectTransform();
            r.go = this; r.parentT = old.parentT; r.children.AddRange(old.children);
            r.localPosition = old.localPosition; r.localRotation = old.localRotation; r.localScale = old.localScale;
            foreach (var c in old.children) c.parentT = r;
            var list = old.parentT == null ? Engine.roots : old.parentT.children;
            list[list.IndexOf(old)] = r;
            components[0] = r;
            return r;
        }
        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string typeName) { foreach (var c in components) if (!c.destroyed && c.GetType().Name == typeName) return c; return null; }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

        /// <summary>
        /// This stub compares only each object's own name, so a name containing '/' never matches a
        /// child by hierarchy path as it does in Unity.
        /// </summary>
        public static GameObject Find(string name) { return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// This stub accepts any string as a tag and just compares it with each object's tag field.
        /// Unity throws a UnityException when the tag is not defined in the tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public Component GetComponent(string typeName) { return go.GetComponent(typeName); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return transform.GetComponentsInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledValue && !destroyed && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = Engine.StartCoroutine(this, r);
            c.methodName = methodName;
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.stopped = true; }

        public void Invoke(string methodName, float time) { invokes.Add(new Engine.Invocation { method = methodName, due = Time.time + time, repeat = -1 }); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            Engine.Send(so, "Awake", null);
            Engine.Send(so, "OnEnable", null);
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }

    public class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } }
}

// Named by a using in src; nothing in it is called.
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
