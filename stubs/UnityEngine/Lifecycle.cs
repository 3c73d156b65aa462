// Stand-in for the engine's message dispatch (Awake/OnEnable/Start/Update/OnDisable/OnDestroy) and object destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// The most-derived parameterless declaration of a message; invoking it dispatches virtually.
        internal static MethodInfo Find(Type type, string message)
        {
            for (var t = type; t != typeof(Component); t = t.BaseType)
            {
                var found = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
                if (found != null) return found;
            }
            return null;
        }

        internal static void Send(Component c, string message)
        {
            var m = Find(c.GetType(), message);
            // An exception thrown by a message escapes here, wrapped in TargetInvocationException,
            // while Unity logs it and goes on.
            m?.Invoke(c, null);
        }

        /// Awake (once), then OnEnable if enabled; the caller checked the GameObject is live.
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            Refresh(c);
        }

        /// Brings OnEnable/OnDisable in line with the current state.
        internal static void Refresh(Component c)
        {
            bool want = !c.isDestroyed && c.awoken && c.isEnabledFlag && c.owner.isLive;
            if (want && !c.enableCalled)
            {
                c.enableCalled = true;
                EngineLoop.OnEnabled(c);
                Send(c, "OnEnable");
            }
            else if (!want && c.enableCalled)
            {
                c.enableCalled = false;
                Send(c, "OnDisable");
            }
        }

        /// Walks a subtree after its activeInHierarchy (or asset status) changed.
        internal static void HierarchyActiveChanged(GameObject go)
        {
            bool live = go.isLive;
            foreach (var c in go.components.ToArray())
            {
                if (live && go.isLive) Activate(c);
                else
                {
                    Refresh(c);
                    if (!go.isLive && c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToArray()) HierarchyActiveChanged(child.gameObject);
        }

        /// The game destroys only GameObjects.
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            // A Component passed here fails this cast, while Unity's Destroy of a component
            // removes only that component.
            var go = (GameObject)obj;
            var nodes = new List<GameObject>();
            Collect(go, nodes);
            foreach (var n in nodes)
            {
                foreach (var c in n.components.ToArray()) Disable(c);
            }
            foreach (var n in nodes)
            {
                foreach (var c in n.components.ToArray())
                {
                    if (c.awoken) Send(c, "OnDestroy");
                    c.isDestroyed = true;
                }
                n.isDestroyed = true;
                EngineLoop.RemoveRef(GameObject.all, n);
            }
            go.transform.AttachRaw(null);
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!c.enableCalled) return;
            c.enableCalled = false;
            Send(c, "OnDisable");
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, into);
        }
    }
}
