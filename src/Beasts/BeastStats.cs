using BeastBreaker.Resources;

namespace BeastBreaker.Beasts
{
    /// <summary>
    /// The stats of the beast met in a region; corruption pools raise them during tracking.
    /// </summary>
    public class BeastStats
    {
        public const int MaxStat = 999;

        public Resource strength { get; }
        public Resource defense { get; }
        public Resource level { get; }
        public Resource aggro { get; }

        public BeastModifier strengthModifier { get; set; } = new BeastModifier();
        public BeastModifier weaknessModifier { get; set; } = new BeastModifier();

        public BeastStats(BeastIdentity identity, int level)
        {
            strength = new Resource(identity.baseStrength, MaxStat);
            defense = new Resource(identity.baseDefense, MaxStat);
            aggro = new Resource(identity.baseAggro, MaxStat);
            this.level = new Resource(level, MaxStat);
        }
    }
}
