using System;
using System.Threading.Tasks;

namespace BeastBreaker.Resources
{
    /// <summary>
    /// An amount between 0 and max with awaitable change callbacks.
    /// </summary>
    public class Resource
    {
        public int amount { get; private set; }
        public int max { get; private set; }

        public float percent => max == 0 ? 0f : (float)amount / max;

        /// <summary>Raised and awaited after every gain (including an increase by SetAmount).</summary>
        public AsyncCallback<ResourceChangeRecord> onGain = new AsyncCallback<ResourceChangeRecord>();
        /// <summary>Raised and awaited after every loss (including a decrease by SetAmount).</summary>
        public AsyncCallback<ResourceChangeRecord> onLose = new AsyncCallback<ResourceChangeRecord>();
        /// <summary>Raised after any change of the amount, after onGain/onLose.</summary>
        public AsyncCallback<ResourceChangeRecord> onChanged = new AsyncCallback<ResourceChangeRecord>();

        public Resource(int amount, int max)
        {
            this.max = Math.Max(0, max);
            this.amount = Math.Clamp(amount, 0, this.max);
        }

        /// <summary>
        /// Adds up to max. Returns false when nothing was gained (already at max or amount &lt;= 0).
        /// </summary>
        public async Task<bool> Gain(int amount, bool animate = true)
        {
            var change = ChangeBy(Math.Max(0, amount));
            if (change == null)
            {
                return false;
            }

            await RaiseAsync(change);
            return true;
        }

        public async Task Lose(int amount)
        {
            var change = ChangeBy(-Math.Max(0, amount));
            if (change != null)
            {
                await RaiseAsync(change);
            }
        }

        /// <summary>
        /// Replaces the amount (clamped). The matching callbacks run without being awaited so
        /// views show the new value.
        /// </summary>
        public void SetAmount(int amount)
        {
            var change = ChangeBy(Math.Clamp(amount, 0, max) - this.amount);
            if (change != null)
            {
                RaiseAndForget(change);
            }
        }

        public static explicit operator int(Resource resource) => resource.amount;

        public override string ToString() => $"{amount}/{max}";

        private ResourceChangeRecord ChangeBy(int delta)
        {
            var previous = amount;
            amount = Math.Clamp(amount + delta, 0, max);
            if (amount == previous)
            {
                return null;
            }

            return new ResourceChangeRecord
            {
                changeAmount = amount - previous
            };
        }

        private async Task RaiseAsync(ResourceChangeRecord change)
        {
            if (change.changeAmount > 0)
            {
                await onGain.Invoke(change);
            }
            else
            {
                await onLose.Invoke(change);
            }
            await onChanged.Invoke(change);
        }

        private async void RaiseAndForget(ResourceChangeRecord change)
        {
            await RaiseAsync(change);
        }
    }
}
