/*
 * Keeps one counter per StatId, in registration order. ModifyStat registers an unseen id at zero
 * before adding to it, so the first change to a new id sets its value to the delta, e.g. -3.
 * Registering the same id again has no effect.
 */
using System.Collections.Generic;

namespace BeastBreaker.Shared.StatTracking
{
    /// <summary>
    /// Counts statistics by id, in the order they were registered.
    /// </summary>
    public class StatTracker
    {
        private readonly List<StatData> stats = new List<StatData>();

        public IEnumerable<StatData> allStats => stats;

        public void RegisterStat(StatId id)
        {
            if (Find(id) == null)
            {
                stats.Add(new StatData { id = id, value = 0 });
            }
        }

        public void ModifyStat(StatId id, int delta)
        {
            RegisterStat(id);
            Find(id).value += delta;
        }

        private StatData Find(StatId id) => stats.Find(x => x.id == id);
    }
}
