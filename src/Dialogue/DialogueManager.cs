/*
 * On a trigger, hands each registered script for that trigger to every chosen companion whose id
 * matches the script's companion. Nothing is played here, and the returned task is already
 * complete.
 */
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

            foreach (var script in scripts)
            {
                if (script.trigger != trigger)
                {
                    continue;
                }

                // Reads RegionViewController.I, so this needs the region controller to be set.
                // Scripts are handed over in list order.
                foreach (var companion in RegionViewController.I.chosenCompanions)
                {
                    if (companion.id == script.companion)
                    {
                        companion.SetDialogueScript(script);
                    }
                }
            }

            return Task.CompletedTask;
        }
    }
}
