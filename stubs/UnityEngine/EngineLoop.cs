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
            public bool timed;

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

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            public int Count
            {
                get { lock (queue) return queue.Count; }
            }

            public void Drain(int max)
            {
                for (int i = 0; i < max; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        item = queue.Dequeue();
                    }
                    try
                    {
                        item.d(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        internal const float DeltaTime = 1f / 60f;
        internal static double time;
        internal static int frameCount;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<DG.Tweening.Tween> tweens = new List<DG.Tweening.Tween>();
        private static readonly List<Component> updatables = new List<Component>();
        private static readonly HashSet<Component> inUpdatables = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        private static readonly List<Component> pendingStarts = new List<Component>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Waiter> waiters = new List<Waiter>();
        private static LoopContext context = new LoopContext();

        /// After time advances, before anything else.
        public static event Action onBeginFrame;

        /// Last thing in a frame.
        public static event Action onEndFrame;

        /// Destroys every object, clears all queues, timers, tweens, loads and the Addressables catalogue,
        /// sets time and frameCount to 0, installs a fresh SynchronizationContext on this thread and reseeds Random with 0.
        public static void Reset()
        {
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var go in GameObject.all.ToArray())
            {
                if (!Object.IsNull(go) && go.transform.parent == null) Guard(() => Lifecycle.DestroyNow(go));
            }
            foreach (var go in GameObject.all.ToArray()) Guard(() => Lifecycle.DestroyNow(go));
            GameObject.all.Clear();
            coroutines.Clear();
            tweens.Clear();
            updatables.Clear();
            inUpdatables.Clear();
            pendingStarts.Clear();
            destroyQueue.Clear();
            waiters.Clear();
            UnityEngine.AddressableAssets.Addressables.ResetCatalogue();
            Camera.ResetMain();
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

        /// Runs at least one frame, then frames until nothing timed is pending. Returns the frames run.
        public static int RunUntilIdle(int maxFrames = 6000)
        {
            int n = 0;
            do
            {
                RunFrame();
                n++;
            }
            while (n < maxFrames && HasTimedWork());
            return n;
        }

        public static void RunFrame()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            frameCount++;
            time += DeltaTime;
            Guard(() => onBeginFrame?.Invoke());

            // Starts (before each behaviour's first Update).
            foreach (var c in pendingStarts.ToArray())
            {
                RemoveRef(pendingStarts, c);
                c.startQueued = false;
                if (c.isDestroyed || c.started || !c.enableCalled) continue;
                c.started = true;
                Lifecycle.Send(c, "Start");
            }

            // Updates.
            foreach (var c in updatables.ToArray())
            {
                if (c.isDestroyed || !c.enableCalled)
                {
                    RemoveRef(updatables, c);
                    inUpdatables.Remove(c);
                    continue;
                }
                if (c.started) Lifecycle.Send(c, "Update");
            }

            // UnityAsync waits and pending loads.
            foreach (var w in waiters.ToArray())
            {
                bool ready;
                try
                {
                    ready = w.Ready();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    waiters.Remove(w);
                    continue;
                }
                if (!ready) continue;
                waiters.Remove(w);
                SafeInvoke(w.action);
            }

            // Coroutines.
            foreach (var co in coroutines.ToArray())
            {
                if (co.isRunning && co.lastStepFrame != frameCount) co.Step();
            }
            coroutines.RemoveAll(co => !co.isRunning);

            // Posted continuations.
            context.Drain(100000);

            // Tweens.
            foreach (var t in tweens.ToArray())
            {
                Guard(() => t.Tick(DeltaTime));
            }
            tweens.RemoveAll(t => !t.IsActive());

            // Deferred destroys (including ones queued by OnDestroy).
            for (int round = 0; round < 100 && destroyQueue.Count > 0; round++)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) Guard(() => Lifecycle.DestroyNow(o));
            }

            Guard(() => onEndFrame?.Invoke());
        }

        private static bool HasTimedWork()
        {
            if (context.Count > 0 || destroyQueue.Count > 0 || tweens.Count > 0) return true;
            foreach (var w in waiters)
            {
                if (w.timed) return true;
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
            if (Lifecycle.Find(c.GetType(), "Update") != null && inUpdatables.Add(c)) updatables.Add(c);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Exists(o => ReferenceEquals(o, obj))) destroyQueue.Add(obj);
        }

        internal static bool TimeReached(double t) => time + 1e-6 >= t;

        /// Runs `action` in the wait phase of frame `frame` (or later).
        internal static void AtFrame(int frame, Action action, bool timed = true)
            => waiters.Add(new Waiter { frame = frame, action = action, timed = timed });

        /// Runs `action` in the wait phase once game time reaches `t`.
        internal static void AtTime(double t, Action action, bool timed = true)
            => waiters.Add(new Waiter { time = t, action = action, timed = timed });

        /// Runs `action` in the first wait phase where `until()` is true (checked once a frame; not counted as pending).
        internal static void When(Func<bool> until, Action action)
            => waiters.Add(new Waiter { until = until, action = action, timed = false });

        internal static void SafeInvoke(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Guard(Action a) => SafeInvoke(a);

        /// Removes by identity: destroyed objects compare equal to each other (and to null), as in the engine.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }
    }
}
