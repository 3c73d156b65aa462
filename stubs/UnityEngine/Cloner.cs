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

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;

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
            var go = new GameObject(src.name) { constructing = true };
            clones.Add(go);
            go.activeFlag = src.activeFlag;
            go.transform.local = srcT.local;
            map[src] = go;
            map[srcT] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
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
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return list.ToArray();
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        private static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null stays null here, while Unity's serializer replaces a null field of a plain
            // [Serializable] class type with a new instance.
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out var clone) ? clone : uo;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array arr)
            {
                var elem = t.GetElementType();
                var copy = Array.CreateInstance(elem, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var elem = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // [Serializable] class or struct: a new instance with its serialized fields copied.
            var instance = Create(t);
            // Nesting has no depth limit here, whereas Unity's serializer stops at ten levels of
            // plain [Serializable] classes.
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
