// Stand-in for the Unity engine (UnityEngine): what Unity's serialisation does for the scripts —
// default values of serialised fields, Instantiate's deep copy, and scene placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives the reflection that Resources and Instantiate use to treat objects as Unity's
    /// serialiser would. Fields lists a type's instance fields down to the engine's own bases, and
    /// InitFields puts empty strings, arrays, lists and [Serializable] objects into null serialised
    /// fields. Instantiate clones a GameObject's whole tree first and copies component fields
    /// afterwards, so references into the tree map to the copies. FillPlaceholders hangs new child
    /// objects on empty reference fields.
    /// </summary>
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        /// <summary>Instance fields of the type and its bases, less the engine's own bookkeeping.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null;

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Unity fills null serialised strings, arrays, lists and [Serializable] classes.</summary>
        internal static void InitFields(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (IsSerializableClass(t)) { var v = Activator.CreateInstance(t); f.SetValue(o, v); InitFields(v, depth + 1); }
            }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Engine.deferring++;
            try
            {
                var pairs = new List<(Component, Component)>();
                var root = CloneTree(src, null, map, pairs);
                root.name = src.name + "(Clone)";
                root.transform.localPosition = position ?? src.transform.position;
                root.transform.localRotation = rotation ?? src.transform.rotation;
                foreach (var (a, b) in pairs)
                {
                    CopyFields(a, b, map);
                    if (a is Behaviour ba) ((Behaviour)b).enabledValue = ba.enabledValue;
                }
            }
            finally { Engine.EndDefer(); }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            if ((object)parent != null) t.Attach(parent);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = go.AddRaw(c.GetType(), false);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var ch in st.children) CloneTree(ch.gameObject, t, map, pairs);
            return go;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every field except [NonSerialized] ones and delegates is copied, including private
            // ones without SerializeField and dictionaries, whereas Unity's Instantiate carries
            // over only serialised fields.
            foreach (var f in Fields(src.GetType()))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object || v is Delegate) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[Copy(e.Key, map)] = Copy(e.Value, map);
                return nd;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                var n = New(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        // ---- scene placeholders ----
        static readonly HashSet<Type> baseComponents = new HashSet<Type> { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Collider) };

        internal static void FillPlaceholders(GameObject go, int depth)
        {
            var children = go.transform.children.ToArray();
            foreach (var c in go.components.ToArray()) if (!(c is Transform)) FillComponent(c, depth);
            foreach (var ch in children) FillPlaceholders(ch.gameObject, depth);
        }

        static readonly ConditionalWeakTable<Component, HashSet<string>> keptEmpty = new ConditionalWeakTable<Component, HashSet<string>>();
        internal static void KeepEmpty(Component c, string field) => keptEmpty.GetOrCreateValue(c).Add(field);

        /// <summary>
        /// Up to depth levels deep, an empty serialised GameObject or concrete component field gets
        /// a new child object, whereas Unity leaves such a reference empty.
        /// </summary>
        static void FillComponent(Component c, int depth)
        {
            if (depth <= 0 || c.destroyed) return;
            keptEmpty.TryGetValue(c, out var kept);
            foreach (var f in Fields(c.GetType()))
            {
                if (kept != null && kept.Contains(f.Name)) continue;
                if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true) || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "InjectAttribute")) continue;
                Type t = f.FieldType;
                if (f.GetValue(c) is Object o && o) continue;
                if (t == typeof(GameObject)) f.SetValue(c, NewChild(c, f.Name));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !baseComponents.Contains(t) && t.FullName != "UnityEngine.Renderer"
                         && !t.IsAssignableFrom(c.GetType()) && !c.GetType().IsAssignableFrom(t))
                {
                    var child = NewChild(c, f.Name);
                    f.SetValue(c, child.AddComponent(t));
                    FillPlaceholders(child, depth - 1);
                }
            }
        }

        static GameObject NewChild(Component owner, string name)
        {
            var child = new GameObject(name);
            child.transform.Attach(owner.transform);
            return child;
        }
    }
}
