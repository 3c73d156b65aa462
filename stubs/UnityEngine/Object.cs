// Stand-in for UnityEngine.Object and ScriptableObject (engine object identity, destroyed-equals-null, Instantiate/Destroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool isDestroyed;
        [NonSerialized] private string objectName = "";

        public string name
        {
            get => this is Component c && c.owner != null ? c.owner.name : objectName;
            set
            {
                if (this is Component c && c.owner != null) c.owner.name = value;
                else objectName = value ?? "";
            }
        }

        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Cloner.Clone(original, parent, instantiateInWorldSpace);

        /// Deferred to the end of the frame, as in the engine.
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineLoop.AtTime(Time.timeAsDouble + t, () => Destroy(obj));
            else EngineLoop.QueueDestroy(obj);
        }

        /// Live (non-asset) objects whose GameObject is active in the hierarchy.
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.all)
            {
                if (IsNull(go) || go.isAsset || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components)
                {
                    if (c is T tc && !IsNull(c)) found.Add(tc);
                }
            }
            return found.ToArray();
        }
    }

    public enum FindObjectsSortMode { None }

    /// Data asset. CreateInstance runs field initializers; no messages are sent.
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
