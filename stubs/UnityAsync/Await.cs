// Stand-in for the UnityAsync package (Await.NextUpdate/Seconds/Until and awaiting a Coroutine); continuations run in the loop's wait phase.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityAsync
{
    public static class Await
    {
        /// Resumes in a later frame.
        public static NextUpdateAwaitable NextUpdate() => new NextUpdateAwaitable(Time.frameCount + 1);

        /// Resumes once game time has advanced by `duration`.
        public static SecondsAwaitable Seconds(float duration) => new SecondsAwaitable(Time.timeAsDouble + duration);

        public static UntilAwaitable Until<TState>(TState state, Func<TState, bool> condition) => new UntilAwaitable(() => condition(state));

        public readonly struct NextUpdateAwaitable : ICriticalNotifyCompletion
        {
            private readonly int frame;

            internal NextUpdateAwaitable(int frame) { this.frame = frame; }

            public NextUpdateAwaitable GetAwaiter() => this;
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => EngineLoop.AtFrame(frame, continuation);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }

        public readonly struct SecondsAwaitable : ICriticalNotifyCompletion
        {
            private readonly double endTime;

            internal SecondsAwaitable(double endTime) { this.endTime = endTime; }

            public SecondsAwaitable GetAwaiter() => this;
            public bool IsCompleted => EngineLoop.TimeReached(endTime);
            public void GetResult() { }
            public void OnCompleted(Action continuation) => EngineLoop.AtTime(endTime, continuation);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }

        public readonly struct UntilAwaitable : ICriticalNotifyCompletion
        {
            private readonly Func<bool> condition;

            internal UntilAwaitable(Func<bool> condition) { this.condition = condition; }

            public UntilAwaitable GetAwaiter() => this;
            public bool IsCompleted => condition();
            public void GetResult() { }
            public void OnCompleted(Action continuation) => EngineLoop.When(condition, continuation);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    public static class AwaitExtensions
    {
        /// Completes when the coroutine ends (never, if it is stopped).
        public static CoroutineAwaiter GetAwaiter(this Coroutine coroutine) => new CoroutineAwaiter(coroutine);
    }

    public readonly struct CoroutineAwaiter : ICriticalNotifyCompletion
    {
        private readonly Coroutine coroutine;

        internal CoroutineAwaiter(Coroutine coroutine) { this.coroutine = coroutine; }

        public bool IsCompleted => coroutine.isDone;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => coroutine.OnDone(continuation);
        public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
    }
}
