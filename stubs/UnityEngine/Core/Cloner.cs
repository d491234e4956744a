// Instantiate for the engine stand-in: copies a hierarchy and the fields Unity serializes, with
// references inside the copied hierarchy pointed at their copies, then runs the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyObjects(src, map);
            foreach (var kv in map)
            {
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            }
            clone.name = src.name + (src.m_IsAsset ? "(Clone)" : "(Clone)");
            Scene scene = SceneManager.s_ActiveScene;
            clone.m_Scene = parent == null ? scene : Scene.None;
            clone.m_IsAsset = false;
            foreach (GameObject g in clone.Walk(true)) g.m_IsAsset = false;
            if (parent != null)
            {
                clone.m_Scene = Scene.None;
                clone.transform.SetParent(parent, worldPositionStays);
            }
            else if (clone.IsLive) Engine.Activate(clone);
            return clone;
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, Scene.None);
            go.SetActiveNoNotify(src.activeSelf);
            go.layer = src.layer; go.tag = src.tag;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform t)
                {
                    if (c.GetType() != typeof(Transform)) { copy = (Component)Activator.CreateInstance(c.GetType(), true); go.Attach(copy); }
                    else copy = go.transform;
                    CopyFields(c, copy, map);
                    Transform ct = (Transform)copy;
                    ct.localPosition = t.localPosition; ct.localRotation = t.localRotation; ct.localScale = t.localScale;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    copy.OnAttached();
                    if (c is Behaviour b) ((Behaviour)copy).SetEnabledNoNotify(b.enabled);
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyObjects(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static readonly HashSet<Type> s_EngineBase = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>Copies what Unity would serialize: for engine types every field, for game types the
        /// public and [SerializeField] fields that are not [NonSerialized].</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && !s_EngineBase.Contains(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object v = CopyValue(f.GetValue(src), map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static readonly object Skip = new object();

        /// <summary>The copy of a serialized value, or Skip where Unity would not serialize it (the
        /// clone then keeps its own initial value).</summary>
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (v is Delegate || depth > 8) return Skip;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return v;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { object e = CopyValue(arr.GetValue(i), map, depth + 1); if (e != Skip) copy.SetValue(e, i); }
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) { object c = CopyValue(e, map, depth + 1); copy.Add(c == Skip ? null : c); }
                return copy;
            }
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly;
            if (!serializable || t.IsGenericType && !t.IsValueType && t.Assembly != typeof(Object).Assembly) return Skip;
            object dst = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
            {
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object fv = f.IsDefined(typeof(NonSerializedAttribute), false) ? Skip : CopyValue(f.GetValue(v), map, depth + 1);
                    f.SetValue(dst, fv == Skip ? (t.IsValueType ? f.GetValue(v) : DefaultFor(f)) : fv);
                }
            }
            return dst;
        }
        static object DefaultFor(FieldInfo f)
        {
            Type ft = f.FieldType;
            if (ft.IsValueType) return Activator.CreateInstance(ft);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            return null;
        }

        /// <summary>Instantiate of an asset that is not a GameObject (a material, a scriptable asset).</summary>
        public static Object CloneAsset(Object original)
        {
            // Unlike Unity, which copies by serializing, no constructor or field initializer runs
            // here, and every field is copied as is, serialized or not. Lists and serializable
            // class instances stay shared with the original rather than being given copies of
            // their own.
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            copy.AssignNewId();
            for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType == typeof(Object)) continue;
                    f.SetValue(copy, f.GetValue(original));
                }
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
