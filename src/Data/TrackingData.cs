using BeastBreaker.Beasts;
using BeastBreaker.Shared.StatTracking;

namespace BeastBreaker.Data
{
    /// <summary>
    /// What the tracking region hands to the battle scene.
    /// </summary>
    public class TrackingData
    {
        public BeastIdentity beastIdentity;
        public BeastStats beastStats;
        public EssenceData essenceData;
        public ConsumableData[] consumables;
        public bool didPlayerStartFight;
        public StatData[] stats;
        public bool didFindClue;
        public QuestData clueQuest;
        public int clueIndex;
    }
}
