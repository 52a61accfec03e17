// Stand-in for the Unity engine's object cloning (Instantiate): copies the hierarchy and the serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// A hierarchy is copied in two passes. CloneGo first builds every GameObject and component and
    /// maps each original to its copy. CopyFields then fills in the fields, so that references into
    /// the copied hierarchy point at the copies while references to anything outside it stay
    /// shared. A non-hierarchy object is copied on its own, with only self-references remapped.
    /// </summary>
    static class Cloner
    {
        static readonly Assembly Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Object, Object)>();
            var clone = CloneGo(srcGo, map, pairs);
            clone.name = srcGo.name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            Transform t = clone.transform, st = srcGo.transform;
            clone.m_Scene = SceneManagement.SceneManager.CurrentScene;
            if (pos.HasValue) { t.m_LocalPosition = pos.Value; t.m_LocalRotation = rot.Value; }
            else { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; }
            if (clone.IsLive) Engine.Activate(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneGo(GameObject src, Dictionary<object, object> map, List<(Object, Object)> pairs)
        {
            var st = src.transform;
            var go = new GameObject(src.name, st.GetType(), false);
            go.m_ActiveSelf = src.m_ActiveSelf; go.m_Tag = src.m_Tag; go.m_Layer = src.m_Layer; go.isStatic = src.isStatic; go.hideFlags = src.hideFlags;
            var t = go.transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            map[src] = go; map[st] = t; pairs.Add((st, t));
            foreach (var c in src.m_Components.ToArray())
            {
                if (c == st) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc; pairs.Add((c, nc));
            }
            foreach (var ch in st.m_Children.ToArray()) CloneGo(ch.gameObject, map, pairs).transform.SetParentRaw(t);
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var type = original.GetType();
            Object c;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                c = (Object)Activator.CreateInstance(type, true);
            else { c = (Object)RuntimeHelpers.GetUninitializedObject(type); c.m_InstanceID = Object.NewId(); }
            CopyFields(original, c, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
            c.name = original.name + "(Clone)";
            return c;
        }

        static bool IsCoreType(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);

        static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsCoreType(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (ShouldCopy(f, t)) list.Add(f);
                return s_Fields[type] = list.ToArray();
            }
        }

        static bool ShouldCopy(FieldInfo f, Type declaring)
        {
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (declaring.Assembly == Stubs) return true;
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return Serializable(f.FieldType);
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // A List<T> counts when T does, so nested lists pass here, as jagged arrays do through
            // the array case; Unity serializes neither of them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            if (t.Assembly == Stubs && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
            return t.IsSerializable && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is Delegate) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, depth));
                return nl;
            }
            // Dictionaries are copied entry by entry here, with their keys and values remapped,
            // although Unity's serializer keeps no Dictionary contents.
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[CloneValue(e.Key, map, depth)] = CloneValue(e.Value, map, depth);
                return nd;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == Stubs || t.Assembly == typeof(object).Assembly) return v;
                CopyFields(v, v, map, depth + 1);
                return v;
            }
            if (depth >= 10 || !Serializable(t)) return v;
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
