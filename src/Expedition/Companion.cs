/*
 * Wraps one companion's configured data for the expedition map and tracks whether its ability has
 * been spent. On Awake it asynchronously instantiates the tracking character prefab and links it
 * back to this companion, so character stays null until that callback runs. Select stores the
 * region view controller that ShowError later draws on, then raises onSelect. Deselect raises
 * onUsed, after marking the companion used, only when exhausted, and then raises onDeselect in
 * both cases. SetDialogueScript notifies listeners through onScriptChanged. Subclasses override
 * OnClickCoords, OnAvatarLeaveCell and IsValidTarget, and use GetPathTo and TravelTo to move the
 * character.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Expedition {
    [DisallowMultipleComponent]
    public class Companion : AddressableMonoBehaviour {
        [SerializeField] private CompanionData companionData;

        [SerializeField] protected string errorString;

        /// <summary>
        /// Assigned by Select; ShowError dereferences it, so ShowError is only usable after a
        /// Select call.
        /// </summary>
        protected RegionViewController rvc;

        public AsyncCallback onSelect    = new AsyncCallback();
        public AsyncCallback onDeselect  = new AsyncCallback();
        public AsyncCallback onUsed      = new AsyncCallback();

        public event Action onScriptChanged;

        public string displayName => companionData.displayName;
        public string abilityName => companionData.trackingAbilityName;
        public string abilityDescription => companionData.trackingAbilityDescription;
        public AssetReferenceSprite icon => companionData.icon;
        public CompanionId id => companionData.id;
        public CompanionData data => companionData;
        /// <summary>
        /// Set by Deselect(true) and cleared only by Reactivate; CompanionButtonView reads it to
        /// make the button unusable.
        /// </summary>
        public bool wasUsed { get; private set; } = false;
        public DialogueScriptMetadata dialogueScript { get; private set; } = null;
        public TrackingCharacter character { get; private set; } = null;
        public Vector3Int coords { get; set; }
        public Vector3Int lastTargetedCoords { get; set; }

        protected virtual async void Awake() {
            BBAssetManager.I.Instantiate<TrackingCharacter>(companionData.trackingChibiPrefab, trackingCharacter => {
                character = trackingCharacter;
                character.companion = this;
            }, BBAssetGroup.Regions, null);
        }

        public virtual async Task Select(RegionViewController rvc) {
            this.rvc = rvc;
            await onSelect?.Invoke();
        }

        public virtual async Task Deselect(bool exhausted) {
            if (exhausted) {
                wasUsed = true;
                await onUsed?.Invoke();
            }
            // Runs after onUsed, so onDeselect listeners already see wasUsed as true;
            // CompanionViewController uses this callback to return the view to the companion list.
            await onDeselect?.Invoke();
        }

        public void Reactivate() => wasUsed = false;

        public void SetDialogueScript(DialogueScriptMetadata script) {
            dialogueScript = script;
            onScriptChanged?.Invoke();
        }

        protected void ShowError(string message, Vector3Int coords) {
            rvc.Stamp(message, coords, VoSingleton<RegionViewController>.I.companionAbilityColor);
            rvc.PlayCompanionErrorSound();
        }

        protected List<RegionCell> GetPathTo(Region region, Vector3Int targetCoords, Region.PathCellValidator validator = null) {
            // The path starts at this companion's coords property, not at the character's
            // position; a null result from GetPath is returned unchanged.
            var path = region.GetPath(region.GetCell(coords), region.GetCell(targetCoords), validator);
            return path;
        }

        protected Task TravelTo(List<RegionCell> path, bool targetCellCenter = true) {
            // Relies on character having been set by the Awake callback; the move sound comes from
            // the singleton controller's current biome rather than from rvc.
            return character.party.TravelToPosition(character, path, VoSingleton<RegionViewController>.I.expeditionData.biome.trackingMoveSound, targetCellCenter);
        }

        public virtual async Task OnClickCoords(Region region, Vector3Int targetCoords) { }

        public virtual async Task OnAvatarLeaveCell(Region region) { }

        public virtual bool IsValidTarget(Region region, Vector3Int targetCoords) => true;
    }
}
