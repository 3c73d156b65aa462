using UnityEngine;

namespace BeastBreaker.Data
{
    public class BiomeData : ScriptableObject
    {
        public Biome biome;
        /// <summary>Used instead of this biome in New Game Plus when set.</summary>
        public BiomeData ngpBaseBiome;
        public BiomeTrackingData trackingData = new BiomeTrackingData();

        [FMODUnity.EventRef]
        public string trackingMoveSound;
        [FMODUnity.EventRef]
        public string ambienceTrack;
        [FMODUnity.EventRef]
        public string loseTrack;
    }
}
