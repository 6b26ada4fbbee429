// Stand-in for the Unity engine (UnityEngine): GameObject (components, activity, layer, tag,
// messages), Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, keepOnLoad, isAsset;
        Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.buildingAsset > 0;
            (isAsset ? Engine.assets : Engine.objects).Add(this);
            trans = (Transform)AddComponent(typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => trans;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// The setter accepts any string here, while Unity throws when the tag is not defined in
        /// the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && ((object)trans?.parent == null || trans.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject " + name);
            if (type == typeof(Transform) && (object)trans != null) return trans;
            // Only the first type named by each RequireComponent is added here, while Unity also
            // adds the second and third types the attribute can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            return AddRaw(type, true);
        }

        internal Component AddRaw(Type type, bool init)
        {
            Engine.constructingFor = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            finally { Engine.constructingFor = null; }
            c.gameObject = this;
            components.Add(c);
            if (c is Transform) return c;
            if (init) Serial.InitFields(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            foreach (var ch in trans.children.ToArray())
                foreach (var c in ch.gameObject.InChildren(type, includeInactive)) yield return c;
        }
        internal IEnumerable<Component> InParent(Type type, bool includeInactive)
        {
            for (var t = trans; (object)t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
        }
        public T GetComponentInChildren<T>() => InChildren(typeof(T), false).Cast<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => (Component[])Engine.Typed(InChildren(type, includeInactive), type);
        public T GetComponentInParent<T>() => InParent(typeof(T), false).Cast<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => InParent(typeof(T), includeInactive).Cast<T>().ToArray();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Engine.CallMessage(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                return Engine.objects.Where(g => g.activeInHierarchy && (object)g.trans.parent == null && g.name == parts[0])
                    .Select(g => parts.Length == 1 ? g.trans : g.trans.Find(parts[1])).FirstOrDefault(t => t && t.gameObject.activeInHierarchy)?.gameObject;
            }
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }
    }

    public class Component : Object
    {
        GameObject go;
        public Component() { go = Engine.constructingFor; }

        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set { if (enabledValue == value) return; enabledValue = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
        }
    }
}
