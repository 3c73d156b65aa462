// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (lookups, enabled, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        // Lifecycle state (never copied by Instantiate).
        [NonSerialized] internal bool awoken, enableCalled, started, startQueued;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        /// Behaviour overrides this; other components count as always enabled.
        internal virtual bool isEnabledFlag => true;

        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool isActiveAndEnabled => m_Enabled && owner.isLive;

        internal override bool isEnabledFlag => m_Enabled;

        /// Setting it runs OnEnable/OnDisable when the GameObject is active.
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (owner.isLive) Lifecycle.Refresh(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// Runs synchronously to the first yield, then once a frame after the Updates.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.isLive)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }
    }

    /// A running coroutine; awaitable through UnityAsync.
    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal int lastStepFrame = -1;
        internal bool isDone, isStopped;
        private readonly List<Action> continuations = new List<Action>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool isRunning => !isDone && !isStopped;

        internal void OnDone(Action continuation) => continuations.Add(continuation);

        internal void Stop()
        {
            isStopped = true;
            owner.coroutines.Remove(this);
        }

        internal void Step()
        {
            lastStepFrame = Time.frameCount;
            bool moved = routine.MoveNext();
            // Each yield (the game yields only null) waits for the next frame.
            if (!moved && isRunning) Finish();
        }

        private void Finish()
        {
            isDone = true;
            owner.coroutines.Remove(this);
            foreach (var k in continuations) k();
        }
    }
}
