// Stand-in for the Unity engine (UnityEngine): Resources, reading <base>/Resources/<path>.json —
// ScriptableObjects filled field by field, prefabs as GameObject trees (assets, not in the scene),
// art as blank placeholders of their type; a file holding only another resource's path is that asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads each asset from a JSON file under root once and keeps it in cache, so later loads of
    /// that path return the same object whatever type is asked for. The nested Json class builds
    /// assets by reflection. A prefab becomes a GameObject tree whose component fields are filled
    /// only after the whole tree exists, so references between its parts resolve. Other objects are
    /// filled field by field, and any Object field given as a string path is loaded through Load.
    /// </summary>
    public static class Resources
    {
        internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type want = systemTypeInstance ?? typeof(Object);
            if (!cache.TryGetValue(path, out var obj))
            {
                string file = Path.Combine(root, path + ".json");
                if (!File.Exists(file)) return null;
                Engine.buildingAsset++;
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(file));
                    // A file that holds only a resource path is that asset under a second name (a level that reuses a maze).
                    if (doc.RootElement.ValueKind == JsonValueKind.String) return Load(doc.RootElement.GetString(), want);
                    // Cached before it is filled, so an asset whose fields lead back to it (a pickup
                    // prefab naming its own item) gets the same object, as in Unity.
                    obj = Json.Asset(doc.RootElement, want, Path.GetFileName(path), File.ReadAllText(file), o => cache[path] = o);
                }
                catch { cache.Remove(path); throw; }
                finally { Engine.buildingAsset--; }
                if (obj == null) return null;
                cache[path] = obj;
            }
            if (want.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(want)) return go.GetComponent(want);
            return null;
        }

        /// <summary>
        /// The asset is loaded at once, before the request is returned, whereas Unity's LoadAsync
        /// finishes over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };
        /// <summary>
        /// Nothing is unloaded here and every loaded asset stays in the cache, unlike Unity, which
        /// unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        /// <summary>Built-in assets (e.g. the Arial font) are blank placeholders of the type.</summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            string key = "builtin:" + path;
            if (!cache.TryGetValue(key, out var obj)) cache[key] = obj = (Object)Serial.New(type);
            obj.name = Path.GetFileNameWithoutExtension(path);
            return type.IsInstanceOfType(obj) ? obj : null;
        }

        /// <summary>Scene objects (inactive too) and loaded assets (prefabs and their components).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var all = Engine.FindObjects(typeof(T), true).ToList();
            foreach (var go in Engine.assets.Where(g => !g.destroyed))
            {
                if (go is T) all.Add(go);
                all.AddRange(go.components.Where(c => c is T && !c.destroyed));
            }
            all.AddRange(cache.Values.Where(o => o is T && !(o is GameObject) && !all.Contains(o)));
            return all.Cast<T>().Distinct().ToArray();
        }

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            for (int pass = 0; pass < 2 && t == null; pass++)
            {
                if (pass == 1)
                    foreach (var r in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? Array.Empty<AssemblyName>())
                        try { Assembly.Load(r); } catch { }
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                t = asms.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                    ?? asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                           .OrderBy(x => x.Namespace == "UnityEngine" ? 0 : 1)
                           .FirstOrDefault(x => x.Name == name || x.FullName?.Replace('+', '.') == name);
            }
            if (t == null) throw new InvalidOperationException("Resources: no type named '" + name + "'");
            return typeCache[name] = t;
        }

        /// <summary>Turns the JSON forms of CONTRACT.md into objects.</summary>
        internal static class Json
        {
            const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            internal static Object Asset(JsonElement e, Type want, string name, string rawText, Action<Object> made)
            {
                Type t = e.ValueKind == JsonValueKind.Object && e.TryGetProperty("$type", out var tn) ? FindType(tn.GetString()) : null;
                if (t == null)
                {
                    if (want == typeof(Object)) t = e.ValueKind == JsonValueKind.Object && e.TryGetProperty("components", out _) ? typeof(GameObject) : typeof(TextAsset);
                    else t = typeof(Component).IsAssignableFrom(want) ? typeof(GameObject) : want;
                    if (t == typeof(TextAsset)) return new TextAsset(rawText) { name = name };
                }
                Object obj;
                if (t == typeof(GameObject)) obj = Prefab(e, made);
                else if (typeof(Component).IsAssignableFrom(t)) obj = (Object)ToValue(e, t);
                else
                {
                    obj = (Object)Serial.New(t);
                    Serial.InitFields(obj);
                    made(obj);
                    Fill(obj, e);
                }
                if (obj != null && (obj.name == "" || obj is GameObject && !e.TryGetProperty("name", out _))) obj.name = name;
                return obj;
            }

            static Object Inline(JsonElement e, Type want)
            {
                bool comp = typeof(Component).IsAssignableFrom(want);
                Type t = e.TryGetProperty("$type", out var tn) ? FindType(tn.GetString()) : comp ? typeof(GameObject) : want;
                if (t == typeof(GameObject))
                {
                    var go = Prefab(e);
                    return comp ? go.GetComponent(want) : go;
                }
                if (typeof(Component).IsAssignableFrom(t))
                {
                    var c = new GameObject(t.Name).AddComponent(t);
                    Fill(c, e);
                    return c;
                }
                var obj = (Object)Serial.New(t);
                Serial.InitFields(obj);
                Fill(obj, e);
                return obj;
            }

            internal static GameObject Prefab(JsonElement e, Action<Object> made = null)
            {
                Engine.buildingAsset++;
                try
                {
                    var go = Tree(e, null, new List<(Component, JsonElement)>(), out var fills);
                    made?.Invoke(go);
                    foreach (var (c, je) in fills) Fill(c, je);
                    Serial.FillPlaceholders(go, 4);
                    return go;
                }
                finally { Engine.buildingAsset--; }
            }

            static GameObject Tree(JsonElement e, Transform parent, List<(Component, JsonElement)> fills, out List<(Component, JsonElement)> outFills)
            {
                outFills = fills;
                var go = new GameObject(Str(e, "name") ?? "GameObject");
                if ((object)parent != null) go.transform.Attach(parent);
                if (e.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
                if (e.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
                if (e.TryGetProperty("active", out var a)) go.activeSelfValue = a.GetBoolean();
                if (e.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)ToValue(p, typeof(Vector3));
                if (e.TryGetProperty("rotation", out var r))
                    go.transform.localRotation = r.TryGetProperty("w", out _) ? (Quaternion)ToValue(r, typeof(Quaternion)) : Quaternion.Euler((Vector3)ToValue(r, typeof(Vector3)));
                if (e.TryGetProperty("scale", out var s)) go.transform.localScale = (Vector3)ToValue(s, typeof(Vector3));
                var claimed = new HashSet<Component>();
                if (e.TryGetProperty("components", out var cs))
                    foreach (var ce in cs.EnumerateArray())
                    {
                        Type ct = FindType(ce.GetProperty("$type").GetString());
                        var c = go.components.FirstOrDefault(x => x.GetType() == ct && !claimed.Contains(x)) ?? go.AddComponent(ct);
                        claimed.Add(c);
                        fills.Add((c, ce));
                    }
                if (e.TryGetProperty("children", out var ch))
                    foreach (var che in ch.EnumerateArray()) Tree(che, go.transform, fills, out _);
                return go;
            }

            static string Str(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

            internal static void Fill(object target, JsonElement e)
            {
                foreach (var p in e.EnumerateObject())
                {
                    if (p.Name == "$type") continue;
                    if (p.Name == "enabled" && target is Behaviour b) { b.enabledValue = p.Value.GetBoolean(); continue; }
                    if (p.Name == "name" && target is Object o && !(target is Component)) { o.name = p.Value.GetString(); continue; }
                    // A field the data gives as null stays empty: no placeholder is made for it.
                    if (p.Value.ValueKind == JsonValueKind.Null && target is Component kc) Serial.KeepEmpty(kc, p.Name);
                    var (type, set) = Member(target.GetType(), p.Name);
                    // A field in the data that the type lacks stops the load with an exception,
                    // whereas Unity skips data for fields it does not find.
                    if (set == null) throw new InvalidOperationException("Resources: " + target.GetType().FullName + " has no field '" + p.Name + "'");
                    set(target, ToValue(p.Value, type));
                }
                // Unity's ISerializationCallbackReceiver hook, e.g. SerializableDictionary rebuilding itself from its lists.
                target.GetType().GetMethod("OnAfterDeserialize", BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes)?.Invoke(target, null);
            }

            static (Type, Action<object, object>) Member(Type t, string name)
            {
                for (var x = t; x != null; x = x.BaseType)
                {
                    var f = x.GetField(name, Any | BindingFlags.DeclaredOnly);
                    if (f != null && !f.IsStatic) return (f.FieldType, f.SetValue);
                    var p = x.GetProperty(name, Any | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite) return (p.PropertyType, p.SetValue);
                }
                return (null, null);
            }

            internal static object ToValue(JsonElement e, Type t)
            {
                if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
                if (typeof(Object).IsAssignableFrom(t))
                    return e.ValueKind == JsonValueKind.String ? Load(e.GetString(), t) : Inline(e, t);
                if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
                if (t == typeof(bool)) return e.GetBoolean();
                if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
                if (t.IsArray)
                {
                    var items = e.EnumerateArray().Select(x => ToValue(x, t.GetElementType())).ToArray();
                    var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                    for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                if (Serial.IsList(t))
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var x in e.EnumerateArray()) list.Add(ToValue(x, t.GetGenericArguments()[0]));
                    return list;
                }
                object v = Serial.New(t);
                if (!t.IsValueType) Serial.InitFields(v);
                Fill(v, e);
                return v;
            }
        }
    }
}
