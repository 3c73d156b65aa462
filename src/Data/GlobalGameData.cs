using BeastBreaker.Dialogue;

namespace BeastBreaker.Data
{
    /// <summary>
    /// Game-wide state that outlives scenes. The host (or the boot scene) sets I.
    /// </summary>
    public class GlobalGameData
    {
        public static GlobalGameData I { get; set; }

        public AvatarData avatarData = new AvatarData();
        public QuestManager questManager = new QuestManager();
        public DialogueManager dialogueManager = new DialogueManager();

        /// <summary>The expedition the player entered; set when the tracking scene receives its data.</summary>
        public ExpeditionData selectedExpedition { get; set; }
    }
}
