// Stand-in for UnityEngine.Transform and RectTransform (hierarchy, sibling order, translation-only positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 local;

        public Transform parent => parentT;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 localPosition
        {
            get => local;
            set => local = value;
        }

        public Vector3 position
        {
            get => parentT == null ? local : parentT.position + local;
            set => local = parentT == null ? value : value - parentT.position;
        }

        public Vector3 forward => Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + p;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            var go = gameObject;
            bool wasLive = go.isLive;
            var world = position;
            AttachRaw(p);
            if (worldPositionStays) position = world;
            bool isLive = go.isLive;
            if (wasLive != isLive) Lifecycle.HierarchyActiveChanged(go);
        }

        internal void AttachRaw(Transform p)
        {
            if (parentT != null) EngineLoop.RemoveRef(parentT.children, this);
            parentT = p;
            p?.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            // On a root transform parentT is null and this throws, while Unity reorders the root
            // among the scene's roots.
            EngineLoop.RemoveRef(parentT.children, this);
            parentT.children.Add(this);
        }

        /// <summary>
        /// Only direct children with this exact name match, while Unity also resolves paths split
        /// by '/'.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (var c in children)
            {
                if (c.name == n) return c;
            }
            return null;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// UI transform; only its type matters here (`transform as RectTransform`).
    public sealed class RectTransform : Transform
    {
    }
}
