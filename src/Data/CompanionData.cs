/*
 * Describes one companion as an asset: its id, name, icon and portrait references, plus the
 * tracking ability text and map prefabs. CompanionDataInstance builds the companion's tooltip from
 * the name and ability fields.
 */
using BeastBreaker.Characters;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class CompanionData : ScriptableObject
    {
        public CompanionId id;
        public string displayName;
        public AssetReferenceSprite icon = new AssetReferenceSprite(string.Empty);
        /// <summary>Prefab with a CharacterSpriteCollection.</summary>
        public AssetReferenceGameObject spritesPrefab = new AssetReferenceGameObject(string.Empty);

        /// <summary>
        /// Header only groups the following fields in the inspector and has no effect at runtime.
        /// </summary>
        [Header("Tracking")]
        public string trackingAbilityName;
        /// <summary>
        /// The tooltip shows this after the ability name and a colon.
        /// </summary>
        public string trackingAbilityDescription;
        /// <summary>Prefab with the Companion component.</summary>
        public AssetReferenceGameObject trackingPrefab = new AssetReferenceGameObject(string.Empty);
        /// <summary>Prefab with a TrackingCharacter (the chibi on the map).</summary>
        public AssetReferenceGameObject trackingChibiPrefab = new AssetReferenceGameObject(string.Empty);
        public CharacterExpression trackingExpression;
        public bool hideTrackingChibiName;
    }
}
