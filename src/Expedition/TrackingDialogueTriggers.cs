using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Dialogue;
using GalnefenInputUtility;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Plays dialogue on the map: one line at a time in a text view, each waiting for confirm.
    /// Dialogues requested while one is playing wait their turn.
    /// </summary>
    public class TrackingDialogueTriggers : MonoBehaviour
    {
        public GameObject panel;
        public TextView lineText;

        /// <summary>
        /// True from the moment a dialogue is requested until the last queued one closes.
        /// </summary>
        public bool isPlayingDialogue => pendingCount > 0;

        private int pendingCount;
        private Task queue = Task.CompletedTask;

        private void Awake()
        {
            panel.SetActive(false);
        }

        public Task PlayDialogue(AssetReferenceDialogueData dialogue)
        {
            return Enqueue(dialogue);
        }

        public Task PlayDialogue(DialogueScriptMetadata script)
        {
            return Enqueue(script.dialogue);
        }

        /// <summary>
        /// With waitForCurrent false the dialogue is dropped when another one is playing;
        /// otherwise it is queued like the other overloads.
        /// </summary>
        public Task PlayDialogue(bool waitForCurrent, AssetReferenceDialogueData dialogue)
        {
            if (!waitForCurrent && isPlayingDialogue) return Task.CompletedTask;
            return Enqueue(dialogue);
        }

        private Task Enqueue(AssetReferenceDialogueData dialogue)
        {
            pendingCount++;
            var task = PlayAfter(queue, dialogue);
            queue = task;
            return task;
        }

        private async Task PlayAfter(Task previous, AssetReferenceDialogueData dialogue)
        {
            await previous;
            await Play(dialogue);
            pendingCount--;
        }

        private async Task Play(AssetReferenceDialogueData dialogue)
        {
            var data = await BBAssetManager.I.Load<DialogueData>(dialogue, BBAssetGroup.UI, "tracking dialogue");
            // A failed load has already been logged.
            if (data == null) return;

            panel.SetActive(true);
            // The crafting screen reads confirm in its own Update; the shown line takes the press.
            RegionViewController.I.recipesViewController.enabled = false;

            for (int i = 0; i < data.lines.Length; i++)
            {
                lineText.SetString(data.lines[i]);

                // The press that advanced the previous line (or opened the dialogue) must
                // not also advance this one.
                await Await.NextUpdate();
                await Await.Until(this, x => GalnefenInput.I.IsConfirmButtonDown("Default"));
            }

            lineText.SetString(null);
            panel.SetActive(false);
            RegionViewController.I.recipesViewController.enabled = true;
        }
    }
}
