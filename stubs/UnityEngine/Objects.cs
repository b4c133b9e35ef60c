// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        static int nextId;
        readonly int instanceId = --nextId;
        string objName = "";
        internal bool destroyed, destroyPending;

        public string name
        {
            get { var c = this as Component; return c != null && c.gameObject != null ? c.gameObject.name : objName; }
            set { var c = this as Component; if (c != null && c.gameObject != null) c.gameObject.name = value; else objName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (other as Object);
        }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { EngineHost.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        internal virtual void OnDestroyed() { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (var o in EngineHost.FindAll(typeof(T), includeInactive)) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in EngineHost.FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(so, Messages.For(type).Awake);
            Messages.Call(so, Messages.For(type).OnEnable);
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        public int layer;
        /// <summary>
        /// tag and layer are plain fields here, so any value is accepted; in Unity, assigning a tag
        /// that is not defined throws, and a layer outside 0 to 31 is rejected with an error.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            var prev = constructing;
            constructing = this;
            try { transform = new Transform(); }
            finally { constructing = prev; }
            components.Add(transform);
            EngineHost.gameObjects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) EngineHost.PropagateActive(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (destroyed || type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
            {
                Debug.LogError("AddComponent failed for type " + type + " on '" + name + "'");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var prev = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { constructing = prev; }
            c.gameObject = this;
            components.Add(c);
            c.OnAttach();
            var mb = c as MonoBehaviour;
            if (mb != null) EngineHost.behaviours.Add(mb);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(transform, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(transform, includeInactive, l, false);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> l, bool first)
        {
            if (includeInactive || t.gameObject.activeInHierarchy)
                foreach (var c in t.gameObject.components) { if (c is T x) { l.Add(x); if (first) return; } }
            foreach (var ch in t.children.ToArray()) { Collect(ch, includeInactive, l, first); if (first && l.Count > 0) return; }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var mesh = Primitives.Build(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            // Every primitive gets a MeshCollider here, whereas Unity gives a cube a BoxCollider,
            // a sphere a SphereCollider and a capsule a CapsuleCollider.
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            return go;
        }
    }

    public class Component : Object
    {
        GameObject go;
        protected Component() { go = GameObject.constructing; }
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform => go != null ? go.transform : null;

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        // Engine hooks: registration when attached/removed, activation in an active hierarchy.
        internal virtual void OnAttach() { }
        internal virtual void OnDetach() { }
        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null && gameObject.activeInHierarchy && !destroyed)
                {
                    if (value) Activate(); else Deactivate();
                }
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
    }
}
