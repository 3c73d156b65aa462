using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    /// <summary>
    /// Shared base of the items crafted at the settlement.
    /// </summary>
    public abstract class CraftableData : ScriptableObject
    {
        public string displayName;
        public string description;
        public int craftCost;
        [FMODUnity.EventRef]
        public string craftSound;
        public AssetReferenceSprite icon = new AssetReferenceSprite(string.Empty);
    }
}
