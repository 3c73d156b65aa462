// Stand-in for the studio's shared library: WaitForTween, an awaitable for a DOTween tween.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DG.Tweening;

namespace Galnefen
{
    /// <summary>`await new WaitForTween(tween)` resumes once the tween completes (at once if it already has).</summary>
    public class WaitForTween
    {
        private readonly Tween tween;

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }

        public TaskAwaiter GetAwaiter()
        {
            if (!tween.IsActive()) return Task.CompletedTask.GetAwaiter();
            return tween.AsyncWaitForCompletion().GetAwaiter();
        }
    }
}
