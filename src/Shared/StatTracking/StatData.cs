/*
 * Pairs one tracked statistic's id with its counted value.
 */
using System;

namespace BeastBreaker.Shared.StatTracking
{
    [Serializable]
    public class StatData
    {
        public StatId id;
        public int value;

        public override string ToString() => $"{id}: {value}";
    }
}
