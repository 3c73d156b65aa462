// Stand-in for the engine's Instantiate: clones a hierarchy and copies serialized fields the way the engine's serializer does.
#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are exactly what the engine serializer reads
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // Plain assets (ScriptableObject, Sprite, …): a field copy.
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clones = new List<GameObject>();
            var root = CloneTree(sourceGo, map, clones);
            root.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            }

            var srcT = sourceGo.transform;
            root.transform.AttachRaw(parent);
            if (parent == null || worldSpace) root.transform.position = srcT.position;
            else root.transform.localPosition = srcT.localPosition;

            foreach (var go in clones) go.constructing = false;
            if (root.isLive) Lifecycle.HierarchyActiveChanged(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> clones)
        {
            var srcT = src.transform;
            var go = new GameObject(src.name, (Transform)Create(srcT.GetType()));
            clones.Add(go);
            go.activeFlag = src.activeFlag;
            go.tag = src.tag;
            go.layer = src.layer;
            go.transform.local = srcT.local;
            map[src] = go;
            map[srcT] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var copy = (Component)Create(c.GetType());
                go.AddRaw(copy);
                map[c] = copy;
            }
            foreach (var child in srcT.children)
            {
                var childGo = CloneTree(child.gameObject, map, clones);
                childGo.transform.AttachRaw(go.transform);
            }
            return go;
        }

        /// Runs constructors (so field initializers run) when there is a parameterless one.
        private static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// Serialized fields: public or [SerializeField], instance, not readonly/const/[NonSerialized], across base classes.
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && f.GetCustomAttribute<SerializeReference>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        private static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
            if (t == typeof(object) || Nullable.GetUnderlyingType(t) != null || typeof(IEnumerable).IsAssignableFrom(t)) return false;
            // AssetReference subclasses count even without their own [Serializable] (the attribute is not inherited).
            return (t.Attributes & TypeAttributes.Serializable) != 0 || typeof(AddressableAssets.AssetReference).IsAssignableFrom(t);
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object uo) return map != null && map.TryGetValue(uo, out var clone) ? clone : uo;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (depth > 10) return null; // the engine's serializer stops at depth 10 too
            if (value is Array arr)
            {
                var elem = t.GetElementType();
                var copy = Array.CreateInstance(elem, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), elem, map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elem = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, elem, map, depth + 1));
                return copy;
            }
            // [Serializable] class or struct: a new instance with its serialized fields copied.
            var instance = Create(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
