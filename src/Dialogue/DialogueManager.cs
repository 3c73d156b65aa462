using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using UnityEngine;

namespace BeastBreaker.Dialogue
{
    /// <summary>
    /// Hands registered dialogue scripts to the companions in the party when their trigger fires.
    /// </summary>
    [Serializable]
    public class DialogueManager
    {
        public List<DialogueScriptMetadata> scripts = new List<DialogueScriptMetadata>();

        public Task Trigger(DialogueScriptTrigger trigger)
        {
            Debug.Log($"Dialogue trigger: {trigger}");

            var rvc = RegionViewController.I;
            if (rvc == null || rvc.chosenCompanions == null)
            {
                return Task.CompletedTask;
            }

            foreach (var script in scripts)
            {
                if (script == null || script.trigger != trigger)
                {
                    continue;
                }

                foreach (var companion in rvc.chosenCompanions)
                {
                    if (companion != null && companion.data != null && companion.id == script.companion)
                    {
                        companion.SetDialogueScript(script);
                    }
                }
            }

            return Task.CompletedTask;
        }
    }
}
