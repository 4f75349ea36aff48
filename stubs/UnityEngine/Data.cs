// Stand-in for Unity's engine (UnityEngine): PlayerPrefs (a JSON file in Engine.DataFolder) and JsonUtility.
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
    /// <summary>
    /// Imitates PlayerPrefs with an in-memory store of ints and strings. The store is read from
    /// prefs.json in Engine.DataFolder, and only Save writes it back. Imitates JsonUtility by
    /// walking the serializable fields through reflection into System.Text.Json nodes and back.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string loadedFrom;
        static string FilePath => Engine.DataFolder == null ? null : Path.Combine(Engine.DataFolder, "prefs.json");

        static Store Current
        {
            get
            {
                var p = FilePath;
                // Unlike Unity, the prefs are read again whenever Engine.DataFolder changes, so
                // values that were not saved are dropped. A file that fails to parse gives an
                // empty store.
                if (store != null && p == loadedFrom) return store;
                loadedFrom = p;
                store = null;
                if (p != null && File.Exists(p))
                    try { store = JsonSerializer.Deserialize<Store>(File.ReadAllText(p)); } catch (JsonException) { }
                return store ??= new Store();
            }
        }
        static void Remove(string key) { Current.ints.Remove(key); Current.strings.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0) => Current.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Current.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); Current.ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Current.strings[key] = value ?? ""; }
        public static void DeleteAll() { Current.ints.Clear(); Current.strings.Clear(); }
        public static void Save()
        {
            var p = FilePath;
            // Nothing is written if no data folder is set or if the store was never read, whereas
            // Unity's Save always writes the prefs.
            if (p == null || store == null) return;
            Directory.CreateDirectory(Engine.DataFolder);
            File.WriteAllText(p, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    // Public fields and [SerializeField] ones (not [NonSerialized]) of classes and structs, arrays and List<T>.
    public static class JsonUtility
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string ToJson(object obj) => obj == null ? "" : ToNode(obj, obj.GetType(), 0).ToJsonString();
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            var obj = New(type);
            if (!string.IsNullOrEmpty(json)) obj = Fill(JsonNode.Parse(json) as JsonObject, obj, type);
            return obj;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (var level in chain)
                foreach (var f in level.GetFields(Inst | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static object New(Type t) => t == typeof(string) ? "" : t.IsValueType || t.GetConstructor(Inst, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static JsonNode ToNode(object v, Type t, int depth)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t == typeof(bool)) return JsonValue.Create((bool)v);
            if (t == typeof(float)) return JsonValue.Create((float)v);
            if (t == typeof(double)) return JsonValue.Create((double)v);
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(v));
            if (typeof(Object).IsAssignableFrom(t)) return new JsonObject { ["instanceID"] = 0 };
            var et = ElementType(t);
            if (et != null)
            {
                var arr = new JsonArray();
                if (v != null) foreach (var e in (IEnumerable)v) arr.Add(ToNode(e, et, depth + 1));
                return arr;
            }
            var o = new JsonObject();
            if (depth > 10) return o;
            v ??= New(t);
            foreach (var f in SerializedFields(t)) o[f.Name] = ToNode(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static object Fill(JsonObject json, object target, Type t)
        {
            if (json == null) return target;
            foreach (var f in SerializedFields(t))
                if (json.TryGetPropertyValue(f.Name, out var node) && node != null)
                    f.SetValue(target, FromNode(node, f.FieldType, f.GetValue(target)));
            return target;
        }

        static object FromNode(JsonNode node, Type t, object current)
        {
            if (t == typeof(string)) return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (t == typeof(bool)) return node.GetValueKind() == JsonValueKind.True || (node.GetValueKind() == JsonValueKind.Number && node.GetValue<double>() != 0);
            if (t.IsEnum) return Enum.ToObject(t, (long)node.GetValue<double>());
            if (t.IsPrimitive) return Convert.ChangeType(node.AsValue().TryGetValue<long>(out var l) ? l : node.GetValue<double>(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return current;
            var et = ElementType(t);
            if (et != null)
            {
                var items = (node as JsonArray ?? new JsonArray()).Select(n => n == null ? null : FromNode(n, et, null)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var i in items) list.Add(i);
                return list;
            }
            return Fill(node as JsonObject, current ?? New(t), t);
        }
    }
}
