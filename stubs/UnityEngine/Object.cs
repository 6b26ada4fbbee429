// Stand-in for the Unity engine (UnityEngine): Object (identity, fake null once destroyed, Destroy,
// Instantiate, Find) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        string objName = "";
        internal bool destroyed;
        internal readonly int instanceId = ++nextId;

        public string name
        {
            get => this is Component c && (object)c.gameObject != null ? c.gameObject.name : objName;
            set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else objName = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static implicit operator bool(Object exists) => Alive(exists);
        public static bool operator ==(Object x, Object y)
        {
            bool a = Alive(x), b = Alive(y);
            return a && b ? ReferenceEquals(x, y) : a == b;
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object that has a parent, this marks its root. Unity instead warns that
            // DontDestroyOnLoad only works for root GameObjects, and does not apply it.
            if ((object)go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Serial.Instantiate(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serial.Instantiate(original, position, rotation);

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => (Object[])Engine.Typed(Engine.FindObjects(type, false), type);
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { Engine.scriptables.Add(this); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serial.InitFields(so);
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
