/*
 * Settings asset for one quest, grouped under inspector headers for tracking, rescue and clues;
 * ExpeditionData points to one through its quest field, and QuestManager.completedQuests lists the
 * finished ones.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class QuestData : ScriptableObject
    {
        /// <summary>Shown in logs and quest lists.</summary>
        public string address;
        public int renownRequired;
        public bool markCompleteOnLose;

        /// <summary>Prefab with a TutorialController, or an empty reference for none.</summary>
        [Header("Tracking")]
        public AssetReferenceGameObject trackingTutorial = new AssetReferenceGameObject(string.Empty);
        public bool unlockConditions;
        /// <summary>
        /// Starts as an empty array rather than null, so a quest that forces no companions can
        /// still be looped over.
        /// </summary>
        public CompanionData[] forceCompanions = new CompanionData[0];
        public bool forceOnlyUpgradedCompanions;

        [Header("Rescue")]
        public CompanionData rescueCharacter;
        public AssetReferenceDialogueData rescueDialogue = new AssetReferenceDialogueData(string.Empty);

        [Header("Clues")]
        public ClueSetData clues;
    }
}
