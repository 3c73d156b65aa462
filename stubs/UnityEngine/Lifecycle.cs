// Stand-in for the engine's message dispatch (Awake/OnEnable/Start/Update/OnDisable/OnDestroy) and object destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// The most-derived parameterless declaration of a message; invoking it dispatches virtually.
        internal static MethodInfo Find(Type type, string message)
        {
            if (cache.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            cache[(type, message)] = found;
            return found;
        }

        internal static void Send(Component c, string message)
        {
            var m = Find(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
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
            bool want = !c.isDestroyed && c.awoken && c.isEnabledFlag && c.owner != null && c.owner.isLive;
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
            if (go.isDestroyed) return;
            bool live = go.isLive;
            foreach (var c in go.components.ToArray())
            {
                if (c.isDestroyed) continue;
                if (live && go.isLive) Activate(c);
                else
                {
                    Refresh(c);
                    if (!go.isLive && c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToArray()) HierarchyActiveChanged(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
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
                            if (c.awoken && !c.isDestroyed) Send(c, "OnDestroy");
                            c.isDestroyed = true;
                        }
                        n.isDestroyed = true;
                        EngineLoop.RemoveRef(GameObject.all, n);
                    }
                    go.transform.AttachRaw(null);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    Disable(comp);
                    if (comp.awoken) Send(comp, "OnDestroy");
                    comp.isDestroyed = true;
                    if (comp.owner != null) EngineLoop.RemoveRef(comp.owner.components, comp);
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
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
