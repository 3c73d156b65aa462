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

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public Transform root => parentT == null ? this : parentT.root;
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

        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 lossyScale => Vector3.one;
        public Quaternion rotation { get => Quaternion.identity; set { } }
        public Quaternion localRotation { get => Quaternion.identity; set { } }
        public Vector3 eulerAngles { get => Vector3.zero; set { } }
        public Vector3 localEulerAngles { get => Vector3.zero; set { } }
        public Vector3 forward => Vector3.forward;
        public Vector3 up => Vector3.up;
        public Vector3 right => Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + p;
        public Vector3 InverseTransformPoint(Vector3 p) => p - position;
        public Vector3 TransformDirection(Vector3 d) => d;
        public Vector3 InverseTransformDirection(Vector3 d) => d;
        public Vector3 TransformVector(Vector3 v) => v;
        public void Translate(Vector3 delta) => position += delta;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (var t = p; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot parent a transform to its own child"); return; }
            }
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

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot) => position = pos;

        public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            var list = parentT.children;
            EngineLoop.RemoveRef(list, this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, p)) return true;
            }
            return false;
        }

        public Transform Find(string n)
        {
            foreach (var c in children)
            {
                if (c.name == n) return c;
            }
            return null;
        }

        public void DetachChildren()
        {
            foreach (var c in children.ToArray()) c.SetParent(null, true);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// UI transform; only its type matters here (`transform as RectTransform`).
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
