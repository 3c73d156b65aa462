using UnityEngine;

namespace BeastBreaker.Dialogue
{
    /// <summary>A conversation: lines shown one at a time.</summary>
    public class DialogueData : ScriptableObject
    {
        public string[] lines = new string[0];
    }
}
