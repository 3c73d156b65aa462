/*
 * Picks a random sprite, horizontal flip and hidden state for its SpriteRenderer on Awake. If
 * syncSprite has already picked, it copies those three values instead. The chosen sprite is loaded
 * asynchronously; a hidden result loads nothing, so the renderer keeps whatever sprite it already
 * had.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using BeastBreaker.AssetManagement;

namespace BeastBreaker.Expedition {
    public class RandomSprite : MonoBehaviour {
        [SerializeField] private AssetReferenceSprite[] sprites;
        [SerializeField, Range(0f, 1f)] private float flipChance = 0.5f;
        [SerializeField, Range(0f, 1f)] private float hideChance;
        [SerializeField] private RandomSprite syncSprite;

        public int pickedSpriteIndex { get; private set; } = -1;
        public bool doFlip { get; private set; }
        public bool doHide { get; private set; }

        private async void Awake() {
            var spriteRenderer = GetComponent<SpriteRenderer>();

            // Syncing needs syncSprite's Awake to have run first; otherwise its index is still -1
            // and this object rolls its own values.
            var doSync = syncSprite != null && syncSprite.pickedSpriteIndex != -1;
            if (doSync) {
                pickedSpriteIndex = syncSprite.pickedSpriteIndex;
                doFlip = syncSprite.doFlip;
                doHide = syncSprite.doHide;
            } else {
                // The int overload excludes sprites.Length; an empty array gives 0, which the
                // length check below catches.
                pickedSpriteIndex = UnityEngine.Random.Range(0, sprites.Length);
                doFlip = UnityEngine.Random.value <= flipChance;
                doHide = UnityEngine.Random.value < hideChance;
            }

            if (pickedSpriteIndex >= sprites.Length) {
                Debug.LogError($"RandomSprite: Trying to get sprite #{pickedSpriteIndex} on {name}. Sync'd: {doSync}", this);
                return;
            }

            var reference = doHide ? null : sprites[pickedSpriteIndex];
            if (reference != null) {
                spriteRenderer.sprite = await BBAssetManager.I.Load<Sprite>(reference, BBAssetGroup.Regions, "random expedition sprite");
            }

            // Applied only after the load finishes, and also when the sprite is hidden.
            spriteRenderer.flipX = doFlip;
        }
    }
}
