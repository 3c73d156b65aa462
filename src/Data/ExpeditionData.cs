using System;
using BeastBreaker.Beasts;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    /// <summary>
    /// One expedition the player can enter: where it is, its biome, beast and optional quest.
    /// </summary>
    public class ExpeditionData : ScriptableObject
    {
        public string locationName;
        public BiomeData biome;
        public QuestData quest;
        public ExpeditionBeast beast = new ExpeditionBeast();
        [FMODUnity.EventRef]
        public string musicTrack;

        /// <summary>Biome whose expeditions can spawn this expedition's clues.</summary>
        [Header("Clues")]
        public BiomeData clueBiome;
        public int cluesRequired;
        public int cluesFound;
        public AssetReferenceSprite nextClueIcon = new AssetReferenceSprite(string.Empty);

        public bool hasQuest => quest != null;

        public bool UsesClues() => cluesRequired > 0;

        public bool HasFoundEnoughClues() => cluesFound >= cluesRequired;
    }

    [Serializable]
    public class ExpeditionBeast
    {
        public BeastIdentity identity;
        public int level = 1;
    }
}
