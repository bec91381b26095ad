// Stand-in for Unity's serialization: Instantiate (a deep copy of a hierarchy's serialized
// fields, with references inside the copy pointing at the copy), JsonUtility, Resources
// (assets shipped as data files, see README) and PlayerPrefs (kept in a file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    static class Ser
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t);
                    if (fi.IsInitOnly || fi.IsNotSerialized && !engine) continue;
                    if (!engine && !fi.IsPublic && fi.GetCustomAttribute<SerializeField>() == null) continue;
                    // Property backing fields are always dropped here, even when marked with
                    // [field: SerializeField], unlike Unity, which serializes a backing field that
                    // carries that attribute.
                    if (fi.Name.Contains("<") && !engine) continue;
                    if (!Serializable(fi.FieldType) && !engine) continue;
                    list.Add(fi);
                }
            return cache[type] = list.ToArray();
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested arrays and lists pass here, element type by element type, though Unity does
            // not serialize an array or list whose elements are themselves arrays or lists.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // A framework type marked [Serializable], such as Dictionary, passes here, though
            // Unity does not serialize dictionaries.
            return t.IsSerializable || t.Assembly == typeof(Object).Assembly;
        }
    }

    static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var m = new Dictionary<object, object>();
                CopyFields(so, copy, m);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (original is Material mat) return new Material(mat) { name = mat.name + "(Clone)" };
            var srcGo = original is Component c0 ? c0.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            Engine.BeginLoad();
            GameObject root;
            try
            {
                root = CopyHierarchy(srcGo, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map);
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldStays);
                if (pos.HasValue) root.transform.position = pos.Value;
                if (rot.HasValue) root.transform.rotation = rot.Value;
            }
            finally { Engine.loading--; }
            Engine.ActiveChanged(root, true);
            return original is Component c1 ? (Object)map[c1] : root;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            var st = src.transform;
            if (st is RectTransform srt)
            {
                var rt = go.AddComponent<RectTransform>();
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
            }
            go.transform.localPosition = st.localPosition; go.transform.localRotation = st.localRotation; go.transform.localScale = st.localScale;
            map[st] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                go.Attach(nc);
                map[c] = nc;
                Engine.ComponentAdded(nc);
            }
            foreach (var child in st.children.ToArray())
                CopyHierarchy(child.go, map).transform.SetParent(go.transform, false);
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Ser.Fields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(RectTransform)) continue;
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, 0));
            }
        }

        static object Copy(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(Copy(arr.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(Copy(e, t.GetGenericArguments()[0], map, depth + 1));
                return nl;
            }
            if (v is Delegate) return v;
            if (!Ser.Serializable(t)) return v;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            var copy = Activator.CreateInstance(t, true);
            foreach (var f in Ser.Fields(t)) f.SetValue(copy, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            // Types derived from ScriptableObject are created and filled here, unlike Unity's
            // JsonUtility.FromJson, which throws for types derived from UnityEngine.Object and
            // leaves FromJsonOverwrite as the way to fill an existing one.
            var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object obj)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            Fill(obj, JsonNode.Parse(json) as JsonObject, null);
        }

        static JsonNode Write(object v, Type t)
        {
            if (v == null) return typeof(Object).IsAssignableFrom(t) ? new JsonObject { ["instanceID"] = 0 } : (JsonNode)(t == typeof(string) ? JsonValue.Create("") : new JsonObject());
            if (v is Object o) return new JsonObject { ["instanceID"] = o.GetInstanceID() };
            if (v is string s) return JsonValue.Create(s);
            if (v is bool b) return JsonValue.Create(b);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t.IsPrimitive) return JsonNode.Parse(Convert.ToString(v, CultureInfo.InvariantCulture) is var n && (n.Contains("E") || n == "NaN" || n.Contains("Infinity")) ? ((IConvertible)v).ToDouble(CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) : n);
            if (v is IList list)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var a = new JsonArray();
                foreach (var e in list) a.Add(Write(e, et));
                return a;
            }
            var jo = new JsonObject();
            foreach (var f in Ser.Fields(t)) jo[f.Name] = Write(f.GetValue(v), f.FieldType);
            return jo;
        }

        /// <summary>Fills the serialized fields of obj from a JSON object; resolve turns a string into a referenced Object.</summary>
        internal static void Fill(object obj, JsonObject jo, Func<string, Type, object> resolve)
        {
            if (jo == null) return;
            foreach (var f in Ser.Fields(obj.GetType()))
                if (jo.TryGetPropertyValue(f.Name, out var node))
                    f.SetValue(obj, Read(node, f.FieldType, f.GetValue(obj), resolve));
        }

        internal static object Read(JsonNode node, Type t, object existing, Func<string, Type, object> resolve)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (node is JsonValue sv && sv.TryGetValue(out string path)) return resolve?.Invoke(path, t);
                if (node is JsonObject oj && oj.ContainsKey("$type")) return resolve?.Invoke(null, t) ?? Resources.Build(oj, t, resolve);
                return null;
            }
            if (t == typeof(string)) return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (t.IsEnum)
            {
                if (node.GetValueKind() == JsonValueKind.String) return Enum.Parse(t, node.GetValue<string>().Replace("|", ","), true);
                return Enum.ToObject(t, node.GetValue<long>());
            }
            if (t == typeof(bool)) return node.GetValueKind() == JsonValueKind.True || node.GetValueKind() == JsonValueKind.Number && node.GetValue<double>() != 0;
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = ((JsonArray)node).Select(n => Read(n, et, null, resolve)).ToArray();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            var obj = existing ?? Activator.CreateInstance(t, true);
            Fill(obj, node as JsonObject, resolve);
            return obj;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>The folder the assets are read from: Resources beside the game's assembly.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            var key = path + "|" + type.Name;
            if (loaded.TryGetValue(key, out var hit) && hit) return hit;
            var o = Read(path, type);
            if (o != null) loaded[key] = o;
            return o;
        }
        public static void UnloadAsset(Object asset) { foreach (var k in loaded.Where(p => p.Value == asset).Select(p => p.Key).ToArray()) loaded.Remove(k); }
        internal static void Reset() { loaded.Clear(); }

        static Object Read(string path, Type type)
        {
            var b = Path.Combine(Root, path);
            if (File.Exists(b + ".png") && (type == typeof(Object) || typeof(Sprite).IsAssignableFrom(type) || typeof(Texture).IsAssignableFrom(type)))
            {
                // The image file is never read: the result is always a 1 by 1 texture, or a sprite
                // over that single pixel, whatever the file holds, unlike Unity, which loads the
                // image's size and pixels.
                var tex = new Texture2D(1, 1) { name = Path.GetFileName(path) };
                return typeof(Texture).IsAssignableFrom(type) ? (Object)tex : Sprite.Create(tex, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            }
            // Files ending in .bytes are read as text too, and this TextAsset has only text and no
            // bytes, unlike Unity's, which keeps the raw bytes of such a file.
            foreach (var ext in new[] { ".txt", ".tsv", ".csv", ".bytes" })
                if (File.Exists(b + ext) && (type == typeof(Object) || type == typeof(TextAsset)))
                    return new TextAsset(File.ReadAllText(b + ext)) { name = Path.GetFileName(path) };
            // A .json file is parsed here as a ScriptableObject or prefab description, unlike
            // Unity, which imports .json files in Resources as TextAssets.
            if (!File.Exists(b + ".json")) return null;
            var jo = JsonNode.Parse(File.ReadAllText(b + ".json")) as JsonObject;
            var o = Build(jo, type, null);
            if (o != null && string.IsNullOrEmpty(o.name)) o.name = Path.GetFileName(path);
            if (o is GameObject g && !type.IsInstanceOfType(g)) return g.GetComponent(type) as Object;
            return type.IsInstanceOfType(o) ? o : null;
        }

        static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name) ?? a.GetType("UnityEngine." + name) ?? a.GetType("UnityEngine.UI." + name);
                if (t != null) return t;
            }
            throw new UnityException("Unknown type in asset: " + name);
        }

        /// <summary>Builds an asset from its JSON: a ScriptableObject, or a prefab GameObject with its components.</summary>
        internal static Object Build(JsonObject jo, Type wanted, Func<string, Type, object> outer)
        {
            var t = FindType((string)jo["$type"]);
            if (t == typeof(GameObject))
            {
                var fills = new List<Action>();
                Engine.BeginLoad();
                GameObject root = null;
                try
                {
                    Func<string, Type, object> resolve = null;
                    resolve = (p, ft) =>
                    {
                        if (p == null) return null;
                        if (!p.StartsWith(".")) return Load(p, ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) ? typeof(GameObject) : ft) is GameObject g ? (ft == typeof(GameObject) ? g : (object)g.GetComponent(ft)) : Load(p, ft);
                        var tr = p == "." ? root.transform : root.transform.Find(p.Substring(2));
                        if (tr == null) return null;
                        return ft == typeof(GameObject) ? tr.gameObject : (object)tr.GetComponent(ft);
                    };
                    root = BuildGo(jo, null, fills, resolve);
                    root.isAsset = true;
                    foreach (var f in fills) f();
                }
                finally { Engine.loading--; }
                return root;
            }
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            JsonUtility.Fill(so, jo, outer ?? ((p, ft) => p == null ? null : Load(p, ft) is GameObject g && ft != typeof(GameObject) ? g.GetComponent(ft) : Load(p, ft)));
            Engine.Send(so, "OnEnable", null);
            return so;
        }

        static GameObject BuildGo(JsonObject jo, Transform parent, List<Action> fills, Func<string, Type, object> resolve)
        {
            var go = new GameObject((string)jo["name"] ?? "GameObject");
            if (parent != null) go.transform.SetParent(parent, false);
            if (jo["layer"] != null) go.layer = jo["layer"].GetValueKind() == JsonValueKind.String ? LayerMask.NameToLayer((string)jo["layer"]) : (int)jo["layer"];
            if (jo["tag"] != null) go.tag = (string)jo["tag"];
            if (jo["active"] != null) go.activeSelfValue = (bool)jo["active"];
            if (jo["position"] != null) go.transform.localPosition = (Vector3)JsonUtility.Read(jo["position"], typeof(Vector3), null, null);
            if (jo["scale"] != null) go.transform.localScale = (Vector3)JsonUtility.Read(jo["scale"], typeof(Vector3), null, null);
            if (jo["components"] is JsonArray comps)
                foreach (JsonObject cj in comps)
                {
                    var c = go.AddComponent(FindType((string)cj["$type"]));
                    fills.Add(() => JsonUtility.Fill(c, cj, resolve));
                }
            if (jo["children"] is JsonArray kids)
                foreach (JsonObject kj in kids) BuildGo(kj, go.transform, fills, resolve);
            return go;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;
        /// <summary>The file PlayerPrefs live in: the PLAYERPREFS_FILE environment variable, else playerprefs.json in the working folder.</summary>
        public static string FilePath
        {
            get { return file ?? (file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json"); }
            set { file = value; values = null; }
        }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }
        public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = "s" + value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out var v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
