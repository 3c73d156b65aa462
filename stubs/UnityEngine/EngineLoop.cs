// Stand-in for the engine's player loop: host hooks to reset and step frames, plus the single-threaded SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private sealed class Waiter
        {
            public int frame = -1;
            public double time = -1;
            public Func<bool> until;
            public Action action;

            public bool Ready()
            {
                if (frame >= 0) return Time.frameCount >= frame;
                if (time >= 0) return TimeReached(time);
                return until();
            }
        }

        /// Posted callbacks run on the loop thread when the loop drains the queue.
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public int Count => queue.Count;

            public void Drain()
            {
                while (queue.Count > 0)
                {
                    var (d, state) = queue.Dequeue();
                    d(state);
                }
            }
        }

        internal const float DeltaTime = 1f / 60f;
        internal static double time;
        internal static int frameCount;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<DG.Tweening.Tween> tweens = new List<DG.Tweening.Tween>();
        private static readonly List<Component> updatables = new List<Component>();
        private static readonly List<Component> pendingStarts = new List<Component>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Waiter> waiters = new List<Waiter>();
        private static LoopContext context = new LoopContext();

        public static event Action onBeginFrame;
        public static event Action onEndFrame;

        /// Destroys every object, clears all queues, tweens and the Addressables catalogue, restarts time and Random.
        public static void Reset()
        {
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.transform.parent == null) Lifecycle.DestroyNow(go);
            }
            foreach (var go in GameObject.all.ToArray()) Lifecycle.DestroyNow(go);
            GameObject.all.Clear();
            coroutines.Clear();
            tweens.Clear();
            updatables.Clear();
            pendingStarts.Clear();
            destroyQueue.Clear();
            waiters.Clear();
            UnityEngine.AddressableAssets.Addressables.ResetCatalogue();
            Camera.main = null;
            time = 0;
            frameCount = 0;
            Random.InitState(0);
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// Marks a root and everything under it (now or later) as an inert asset/prefab: no messages ever.
        public static void MakeAsset(GameObject go)
        {
            go.assetRoot = true;
            Lifecycle.HierarchyActiveChanged(go);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// Runs at least one frame, then frames until nothing timed is pending.
        public static void RunUntilIdle()
        {
            do RunFrame();
            while (HasTimedWork());
        }

        public static void RunFrame()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            frameCount++;
            time += DeltaTime;
            onBeginFrame?.Invoke();

            // Starts (before each behaviour's first Update).
            foreach (var c in pendingStarts.ToArray())
            {
                RemoveRef(pendingStarts, c);
                c.startQueued = false;
                if (c.isDestroyed || !c.enableCalled) continue;
                c.started = true;
                Lifecycle.Send(c, "Start");
            }

            // Updates.
            foreach (var c in updatables.ToArray())
            {
                if (c.isDestroyed || !c.enableCalled)
                {
                    RemoveRef(updatables, c);
                    continue;
                }
                if (c.started) Lifecycle.Send(c, "Update");
            }

            // UnityAsync waits and pending loads.
            foreach (var w in waiters.ToArray())
            {
                if (!w.Ready()) continue;
                waiters.Remove(w);
                w.action();
            }

            // Coroutines.
            foreach (var co in coroutines.ToArray())
            {
                if (co.isRunning && co.lastStepFrame != frameCount) co.Step();
            }
            coroutines.RemoveAll(co => !co.isRunning);

            // Posted continuations.
            context.Drain();

            // Tweens.
            foreach (var t in tweens.ToArray()) t.Tick(DeltaTime);
            tweens.RemoveAll(t => !t.IsActive());

            // Deferred destroys (including ones queued by OnDestroy).
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) Lifecycle.DestroyNow(o);
            }

            onEndFrame?.Invoke();
        }

        private static bool HasTimedWork()
        {
            if (context.Count > 0 || destroyQueue.Count > 0 || tweens.Count > 0) return true;
            foreach (var w in waiters)
            {
                if (w.until == null) return true;
            }
            foreach (var co in coroutines)
            {
                if (co.isRunning) return true;
            }
            foreach (var c in pendingStarts)
            {
                if (c.enableCalled && !c.started) return true;
            }
            return false;
        }

        internal static void OnEnabled(Component c)
        {
            if (!c.started && !c.startQueued && Lifecycle.Find(c.GetType(), "Start") != null)
            {
                c.startQueued = true;
                pendingStarts.Add(c);
            }
            else if (!c.started && Lifecycle.Find(c.GetType(), "Start") == null)
            {
                c.started = true;
            }
            if (Lifecycle.Find(c.GetType(), "Update") != null && !updatables.Exists(u => ReferenceEquals(u, c))) updatables.Add(c);
        }

        internal static void QueueDestroy(Object obj)
        {
            destroyQueue.Add(obj);
        }

        internal static bool TimeReached(double t) => time + 1e-6 >= t;

        /// Runs `action` in the wait phase of frame `frame` (or later).
        internal static void AtFrame(int frame, Action action)
            => waiters.Add(new Waiter { frame = frame, action = action });

        /// Runs `action` in the wait phase once game time reaches `t`.
        internal static void AtTime(double t, Action action)
            => waiters.Add(new Waiter { time = t, action = action });

        /// Runs `action` in the first wait phase where `until()` is true (checked once a frame; not counted as pending).
        internal static void When(Func<bool> until, Action action)
            => waiters.Add(new Waiter { until = until, action = action });

        /// Removes by identity: destroyed objects compare equal to each other (and to null), as in the engine.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }
    }
}
