using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Expedition;
using UnityEngine;

namespace BeastBreaker.Shared.Tutorial
{
    /// <summary>
    /// A scripted tutorial made of phases that run one after another.
    /// </summary>
    public abstract class TutorialController : MonoBehaviour
    {
        private TutorialPhase[] phases = new TutorialPhase[0];

        /// <summary>-1 before the first NextPhase; equals the phase count once all have ended.</summary>
        public int currentPhaseIndex { get; private set; } = -1;

        public TutorialPhase currentPhase =>
            currentPhaseIndex >= 0 && currentPhaseIndex < phases.Length ? phases[currentPhaseIndex] : null;

        public bool isComplete => currentPhaseIndex >= phases.Length;

        public virtual bool shouldShowScoringScreen => false;

        /// <summary>Called once after the tutorial prefab is instantiated.</summary>
        public Task Initialize()
        {
            Init();
            return Task.CompletedTask;
        }

        protected virtual void Init()
        {
        }

        protected void SetupPhases(params TutorialPhase[] phases)
        {
            this.phases = phases;
            currentPhaseIndex = -1;
            foreach (var phase in phases)
            {
                phase.controller = this;
            }
        }

        /// <summary>Ends the current phase and begins the next; the first call begins phase 0.</summary>
        public void NextPhase()
        {
            if (isComplete)
            {
                return;
            }

            currentPhase?.OnEnd();
            currentPhaseIndex++;

            if (currentPhase != null)
            {
                Debug.Log($"Tutorial {GetType().Name}: phase {currentPhaseIndex + 1} of {phases.Length}");
                currentPhase.OnBegin();
            }
            else if (isComplete)
            {
                Debug.Log($"Tutorial {GetType().Name}: complete");
            }
        }

        /// <summary>Plays a conversation and completes when it closes.</summary>
        public virtual Task ShowConvo(AssetReferenceDialogueData dialogueData)
        {
            return RegionViewController.I.dialogueController.PlayDialogue(dialogueData);
        }
    }
}
