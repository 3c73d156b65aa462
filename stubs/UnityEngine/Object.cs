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
            get => this is Component c ? c.owner.name : objectName;
            set
            {
                if (this is Component c) c.owner.name = value;
                else objectName = value;
            }
        }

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
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Cloner.Clone(original, parent, instantiateInWorldSpace);

        /// Deferred to the end of the frame, as in the engine.
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        /// Live (non-asset) objects whose GameObject is active in the hierarchy.
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.all)
            {
                if (go.isAsset || !go.activeInHierarchy) continue;
                // Only components are searched, so asking for GameObject gives an empty array,
                // while Unity returns the active GameObjects.
                foreach (var c in go.components)
                {
                    if (c is T tc) found.Add(tc);
                }
            }
            return found.ToArray();
        }
    }

    public enum FindObjectsSortMode { None }

    /// Data asset. CreateInstance runs field initializers; no messages are sent.
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity sends Awake and OnEnable to a new ScriptableObject; this stub sends neither.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
