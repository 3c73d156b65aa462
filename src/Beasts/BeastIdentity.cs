using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Beasts
{
    /// <summary>
    /// A kind of beast: its look, name, element and base stats.
    /// </summary>
    public class BeastIdentity : ScriptableObject
    {
        public string displayName;
        public BeastElement element;
        public AssetReferenceSprite trackingSprite = new AssetReferenceSprite(string.Empty);

        [Header("Base Stats")]
        public int baseStrength = 10;
        public int baseDefense = 10;
        public int baseAggro = 2;
    }
}
