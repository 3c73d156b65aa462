using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Dialogue
{
    /// <summary>
    /// A dialogue a companion offers (speech bubble) after the given trigger.
    /// </summary>
    public class DialogueScriptMetadata : ScriptableObject
    {
        public DialogueScriptTrigger trigger;
        public CompanionId companion;
        public AssetReferenceDialogueData dialogue = new AssetReferenceDialogueData(string.Empty);
    }
}
