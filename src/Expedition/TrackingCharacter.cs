using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// The small companion figure that walks with the party on the map.
    /// </summary>
    public class TrackingCharacter : MonoBehaviour
    {
        public const string Idle = "Idle";
        public const string UseAbility = "UseAbility";

        public SpriteRenderer spriteRenderer;
        public float useAbilityDuration = 0.5f;

        public Companion companion { get; set; }
        public TrackingParty party { get; internal set; }

        /// <summary>
        /// Name of the animation state playing now.
        /// </summary>
        public string state { get; private set; } = Idle;

        private int stateId;
        private Task stateTask = Task.CompletedTask;

        /// <summary>
        /// Plays the ability state for useAbilityDuration; always takes at least one frame.
        /// </summary>
        public Task PlayUseAbility()
        {
            int id = ++stateId;
            state = UseAbility;
            var task = RunState(id);
            stateTask = task;
            return task;
        }

        /// <summary>
        /// Completes once the given state is no longer playing.
        /// </summary>
        public async Task WaitForAnimation(string stateName)
        {
            while (state == stateName && !stateTask.IsCompleted)
            {
                await stateTask;
            }
        }

        private async Task RunState(int id)
        {
            await Await.NextUpdate();
            if (useAbilityDuration > 0f) await Await.Seconds(useAbilityDuration);

            // A newer state started meanwhile keeps its own end.
            if (id == stateId) state = Idle;
        }

        /// <summary>
        /// The art faces right; flipX turns it to the left.
        /// </summary>
        public void SetFacing(bool faceRight)
        {
            spriteRenderer.flipX = !faceRight;
        }
    }
}
