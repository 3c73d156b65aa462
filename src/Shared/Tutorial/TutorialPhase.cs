using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;

namespace BeastBreaker.Shared.Tutorial
{
    /// <summary>
    /// One step of a tutorial, serialized inline in its controller.
    /// </summary>
    [Serializable]
    public abstract class TutorialPhase
    {
        /// <summary>Set by TutorialController.SetupPhases; a property so it is never serialized.</summary>
        public TutorialController controller { get; internal set; }

        public abstract void OnBegin();
        public abstract void OnEnd();

        protected Task ShowConvo(AssetReferenceDialogueData dialogueData)
        {
            return controller.ShowConvo(dialogueData);
        }

        /// <summary>Advances the tutorial, but only while this is the current phase.</summary>
        protected void NextPhase()
        {
            if (controller.currentPhase == this)
            {
                controller.NextPhase();
            }
        }
    }
}
