using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    /// <summary>
    /// The tracking (map) settings of a biome.
    /// </summary>
    [Serializable]
    public class BiomeTrackingData
    {
        /// <summary>Region object prefabs, plus the cell view prefab.</summary>
        public List<AssetReferenceGameObject> objects = new List<AssetReferenceGameObject>();
        /// <summary>Prefab with an IRegionGenerator component.</summary>
        public AssetReferenceGameObject generator = new AssetReferenceGameObject(string.Empty);
        public Color backgroundColor = new Color(0f, 0f, 0f, 1f);
        public bool hasSpeedBuff;
        public bool guaranteedSpeedBuff;
        public EssenceData[] craftableEssences = new EssenceData[0];
        public ConsumableData[] craftableConsumables = new ConsumableData[0];
    }
}
