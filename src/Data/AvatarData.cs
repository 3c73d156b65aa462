/*
 * Holds the player's progress as one serializable object: progress flags, the expeditions on
 * offer, and the selected and final-boss companion lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BeastBreaker.Data
{
    /// <summary>
    /// The player's progress.
    /// </summary>
    [Serializable]
    public class AvatarData
    {
        public bool isNewGamePlus;
        public bool unlockedConditions;
        public List<ExpeditionData> availableExpeditions = new List<ExpeditionData>();
        public List<CompanionData> selectedCompanions = new List<CompanionData>();
        /// <summary>Companions upgraded by beating the final boss.</summary>
        public List<CompanionData> finalBossCompanions = new List<CompanionData>();

        public IEnumerable<CompanionData> GetFinalBossCompanions()
        {
            // Skips null entries in the list; the filter runs lazily, each time the result is
            // enumerated.
            return finalBossCompanions.Where(x => x != null);
        }
    }
}
