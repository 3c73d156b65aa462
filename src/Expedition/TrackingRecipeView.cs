using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// One recipe slot in the crafting screen. A blank slot has no data.
    /// </summary>
    public class TrackingRecipeView : MonoBehaviour
    {
        public ToggleButton button;
        public GameObject contents;
        public TextView nameText;
        public TextView costText;
        public Image icon;
        public GameObject cannotCraftOverlay;
        public string freeText = "Free";

        public event Action<TrackingRecipeView> onSelect;

        /// <summary>
        /// The ConsumableData or EssenceData shown, or null for a blank slot.
        /// </summary>
        public object data { get; private set; }

        private bool wasSelected;

        private void OnEnable()
        {
            button.onConfirm += OnConfirm;
        }

        private void OnDisable()
        {
            button.onConfirm -= OnConfirm;
            wasSelected = false;
        }

        private void Update()
        {
            // Becoming the selection of a focused group (pad navigation, default selection)
            // selects the recipe too.
            bool isSelected = IsSelected();
            if (isSelected && !wasSelected) onSelect?.Invoke(this);
            wasSelected = isSelected;
        }

        public void SetData(EssenceData essence, bool isFree)
        {
            Show(essence, essence.displayName, essence.craftCost, essence.icon, isFree);
        }

        public void SetData(ConsumableData consumable, bool isFree)
        {
            Show(consumable, consumable.displayName, consumable.craftCost, consumable.icon, isFree);
        }

        /// <summary>
        /// Hiding the contents also blanks the slot.
        /// </summary>
        public void SetContentsVisible(bool visible)
        {
            contents.SetActive(visible);
            if (!visible)
            {
                data = null;
                nameText.SetString(null);
                costText.SetString(null);
                cannotCraftOverlay.SetActive(false);
            }
        }

        public void SetCanCraft(bool canCraft)
        {
            cannotCraftOverlay.SetActive(!canCraft);
        }

        private void Show(object data, string displayName, int cost, AssetReferenceSprite iconRef, bool isFree)
        {
            this.data = data;
            SetContentsVisible(true);
            nameText.SetString(displayName);
            costText.SetString(isFree ? freeText : cost.ToString());

            icon.enabled = false;
            BBAssetManager.I.Load<Sprite>(iconRef, sprite =>
            {
                // The slot may show another recipe by the time the icon arrives.
                if (this.data != data) return;
                icon.sprite = sprite;
                icon.enabled = true;
            }, BBAssetGroup.UI, $"recipe icon for \"{displayName}\"");
        }

        private void OnConfirm()
        {
            // Confirm also makes the button the group's selection; Update must not repeat it.
            wasSelected = IsSelected();
            onSelect?.Invoke(this);
        }

        private bool IsSelected()
        {
            var group = button.toggleButtonGroup;
            return group.isFocused && group.selected == button;
        }
    }
}
