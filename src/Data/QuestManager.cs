using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    [Serializable]
    public class QuestManager
    {
        public List<QuestData> completedQuests = new List<QuestData>();

        /// <summary>Marks a quest as not completed again (e.g. after losing its region).</summary>
        public void UncompleteQuest(QuestData quest)
        {
            if (completedQuests.Remove(quest))
            {
                Debug.Log($"Quest \"{quest.name}\" marked as not completed");
            }
        }
    }
}
