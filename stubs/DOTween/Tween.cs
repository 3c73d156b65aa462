// Stand-in for DOTween (DG.Tweening): linear float tweens ticked by the engine loop with Time.deltaTime.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;

        private bool killed;
        private TaskCompletionSource<bool> finished;

        public bool IsActive() => !killed;

        /// Completes when the tween completes.
        public Task AsyncWaitForCompletion()
        {
            finished ??= new TaskCompletionSource<bool>();
            return finished.Task;
        }

        internal abstract void Tick(float dt);

        protected void Finish()
        {
            onComplete?.Invoke();
            killed = true;
            finished?.TrySetResult(true);
        }
    }

    public abstract class Tweener : Tween { }

    /// Goes from the value read on its first tick to `end` over `duration` seconds, then sets `end` exactly.
    internal sealed class FloatTweener : Tweener
    {
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float end, duration;
        private float start, elapsed;
        private bool started;

        internal FloatTweener(Func<float> getter, Action<float> setter, float end, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            EngineLoop.tweens.Add(this);
        }

        internal override void Tick(float dt)
        {
            if (!started)
            {
                started = true;
                start = getter();
            }
            elapsed += dt;
            if (elapsed >= duration)
            {
                setter(end);
                Finish();
                return;
            }
            // This stub interpolates linearly, while DOTween's default ease is OutQuad, so values
            // between the start and the end differ.
            setter(start + (end - start) * (elapsed / duration));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => new FloatTweener(() => target.alpha, a => target.alpha = a, endValue, duration);
    }
}
