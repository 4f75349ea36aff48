// Stand-in for Unity's engine (UnityEngine): Instantiate, copying a hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject's whole hierarchy for Instantiate. CopyTree builds each object,
    /// transform and component and fills a map from originals to their copies. CopyFields then sets
    /// serialized fields, and CopyValue turns references into the copied hierarchy into references
    /// to their copies and clones plain serializable objects, lists and arrays. Finally Wake brings
    /// the copies' Awake and OnEnable state up to date.
    /// </summary>
    static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // An asset comes back as the same object here, while Unity's Instantiate returns a new
            // copy of it.
            if (srcGo == null) return original;   // assets (clips, sprites) are shared
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Engine.building++;
            try
            {
                copy = CopyTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            }
            finally { Engine.building--; }
            // During a scene build, the copy's Awake and OnEnable wait until the build ends,
            // whereas Unity runs them before Instantiate returns.
            if (Engine.building == 0) Wake(copy);
            return (Object)map[original];
        }

        static void Wake(GameObject go)
        {
            foreach (var c in go.comps.ToArray()) Engine.Refresh(c);
            foreach (var t in go.transform.children.ToArray()) Wake(t.gameObject);
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            go.m_Active = src.m_Active;
            go.transform.CopyLocal(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledRaw(b.enabled);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var t in src.transform.children)
            {
                var ct = CopyTree(t.gameObject, map).transform;
                ct.m_Parent = go.transform;
                go.transform.children.Add(ct);
            }
            return go;
        }

        static bool IsStandIn(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));
        static bool IsBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);

        // Like Unity: public fields and [SerializeField] ones of serializable types; the stand-ins' own state likewise
        // (all their fields but [NonSerialized] ones). Other fields keep what the constructor gave the copy.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !IsBase(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!IsStandIn(t) && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    var v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(AnimationCurve) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? "").StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case ValueType _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth); arr.SetValue(e == Skip ? a.GetValue(i) : e, i); }
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) { var c = CopyValue(e, map, depth); list.Add(c == Skip ? e : c); }
                    return list;
                case UnityEventBase ev: return ev.CloneFor(map);
                case AnimationCurve curve: return new AnimationCurve(curve.keys);
            }
            var t = v.GetType();
            if (depth >= 7 || !Serializable(t)) return Skip;
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
