/*
 * Shows one companion as a selectable button with its name, ability, icon and an optional speech
 * bubble for pending dialogue. ShowCompanion fills the fields, makes the button unusable once the
 * companion was used, and loads the icon asynchronously, hiding the image until the sprite
 * arrives. The bubble's visibility follows the companion's dialogueScript through onScriptChanged.
 * Confirming the bubble starts the dialogue without waiting and clears the script, which hides the
 * bubble again. Confirming the button forwards the companion through onClick only while the button
 * is usable.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Expedition {
    public class CompanionButtonView : ShowTooltipWhenSelected {
        public System.Action<Companion> onClick;

        [Cached] public TextView nameStringEvent;
        [Cached] public TextView abilityStringEvent;
        [Cached] public ToggleButton speechBubble;
        [Cached] public Image icon;

        private Companion companion;

        protected override void OnEnable() {
            base.OnEnable();
            // Subscriptions mirror OnDisable, so a pooled button that is despawned and respawned
            // holds one handler per event.
            button.onConfirm += OnClick;
            speechBubble.onConfirm += OnTalk;
        }

        protected override void OnDisable() {
            base.OnDisable();
            button.onConfirm -= OnClick;
            speechBubble.onConfirm -= OnTalk;
        }

        /// <summary>
        /// Moves the onScriptChanged subscription from the previous companion to the given one.
        /// </summary>
        public void ShowCompanion(Companion companion) {
            if (this.companion != null) this.companion.onScriptChanged -= OnScriptChanged;
            this.companion = companion;

            nameStringEvent.localizedString = companion.displayName;
            abilityStringEvent.localizedString = companion.abilityName;
            button.isUsable = !companion.wasUsed;
            // Hidden first so a reused button does not keep showing the previous companion's
            // sprite while the new one loads; an invalid key leaves it hidden.
            icon.enabled = false;
            if (companion.icon.RuntimeKeyIsValid()) {
                BBAssetManager.I.Load<Sprite>(companion.icon, (spriteAsset) => {
                    icon.sprite = spriteAsset;
                    icon.enabled = true;
                }, BBAssetGroup.Regions, $"{companion.name} companion tracking icon");
            }

            // Called once directly so the bubble matches the current script before any change
            // event fires.
            OnScriptChanged();
            companion.onScriptChanged += OnScriptChanged;
        }

        void OnScriptChanged() {
            // The group's toggle list is rebuilt after the bubble is shown or hidden, so
            // navigation includes or drops it.
            speechBubble.gameObject.SetActive(companion.dialogueScript != null);
            (speechBubble.group as ToggleButtonGroup).BuildSortedToggleList(speechBubble.group.transform as RectTransform);
        }

        void OnTalk() {
            if (companion.dialogueScript != null) {
                AsyncUtils.FireAndForget(async () => {
                    await VoSingleton<RegionViewController>.I.dialogueController.PlayDialogue(companion.dialogueScript);
                });
                (speechBubble.group as ToggleButtonGroup).LoseFocus(true);
                // Clearing the script raises onScriptChanged, which runs OnScriptChanged here and
                // hides the bubble.
                companion.SetDialogueScript(null);
            }
        }

        void OnClick() {
            // Deselection handling runs before the usable check, so it also happens for a used
            // companion.
            OnDeselected();
            if (button.isUsable) {
                onClick?.Invoke(companion);
            }
        }

        public override void OnPointerEnter(PointerEventData eventData) {
            // Pointer entry on the speech bubble or one of its direct children skips the base
            // pointer handling.
            if (eventData.pointerEnter == speechBubble.gameObject || eventData.pointerEnter.transform.parent == speechBubble.transform) { return; }
            base.OnPointerEnter(eventData);
        }

        protected override TooltipDetail GetTooltipDetails() {
            if (!button.isUsable) {
                // A used companion shows no tooltip.
                return null;
            }

            return new CompanionDataInstance() { data = companion.data }.GetTooltipDetail(true, true, false);
        }
    }
}
