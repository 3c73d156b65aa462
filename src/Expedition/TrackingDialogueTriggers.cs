using System;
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
            if (panel != null) panel.SetActive(false);
        }

        public Task PlayDialogue(AssetReferenceDialogueData dialogue)
        {
            return Enqueue(dialogue);
        }

        public Task PlayDialogue(DialogueScriptMetadata script)
        {
            if (script == null) return Task.CompletedTask;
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
            if (dialogue == null || !dialogue.RuntimeKeyIsValid()) return Task.CompletedTask;

            pendingCount++;
            var task = PlayAfter(queue, dialogue);
            queue = task;
            return task;
        }

        private async Task PlayAfter(Task previous, AssetReferenceDialogueData dialogue)
        {
            try
            {
                try
                {
                    await previous;
                }
                catch (Exception)
                {
                    // The previous dialogue already reported its own failure.
                }

                await Play(dialogue);
            }
            finally
            {
                pendingCount--;
            }
        }

        private async Task Play(AssetReferenceDialogueData dialogue)
        {
            DialogueData data;
            try
            {
                data = await BBAssetManager.I.Load<DialogueData>(dialogue, BBAssetGroup.UI, "tracking dialogue");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }

            if (data == null || data.lines == null || data.lines.Length == 0) return;

            if (panel != null) panel.SetActive(true);
            // The crafting screen reads confirm in its own Update; the shown line takes the press.
            RegionViewController.I.recipesViewController.enabled = false;

            try
            {
                for (int i = 0; i < data.lines.Length; i++)
                {
                    if (lineText != null) lineText.SetString(data.lines[i]);

                    // The press that advanced the previous line (or opened the dialogue) must
                    // not also advance this one.
                    await Await.NextUpdate();
                    await Await.Until(this, x => GalnefenInput.I.IsConfirmButtonDown("Default"));
                }
            }
            finally
            {
                if (lineText != null) lineText.SetString(null);
                if (panel != null) panel.SetActive(false);
                RegionViewController.I.recipesViewController.enabled = true;
            }
        }
    }
}
