// Stand-in for UnityEngine.GameObject (components, activation, component lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool assetRoot;     // set by EngineLoop.MakeAsset
        internal bool constructing;  // Instantiate builds the clone without messages

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddRaw(new Transform());
        }

        internal void AddRaw(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// True for prefabs/assets (EngineLoop.MakeAsset) and everything under them.
        internal bool isAsset
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    if (t.gameObject.assetRoot) return true;
                }
                return false;
            }
        }

        internal bool isLive => !isDestroyed && !constructing && !isAsset && activeInHierarchy;

        public void SetActive(bool value)
        {
            // On a destroyed GameObject this returns silently, whereas Unity throws
            // MissingReferenceException.
            if (isDestroyed || activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.HierarchyActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            AddRaw(c);
            if (isLive) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !IsNull(c)) return t;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
            {
                if (c is T t && !IsNull(c)) list.Add(t);
            }
            return list.ToArray();
        }
    }

}
