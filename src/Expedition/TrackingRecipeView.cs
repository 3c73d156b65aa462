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
        /// <summary>
        /// The slot's button; taken from this object when left empty.
        /// </summary>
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
            if (button == null) button = GetComponent<ToggleButton>();
            if (button != null) button.onConfirm += OnConfirm;
        }

        private void OnDisable()
        {
            if (button != null) button.onConfirm -= OnConfirm;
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
            if (essence == null)
            {
                SetContentsVisible(false);
                return;
            }
            Show(essence, essence.displayName, essence.craftCost, essence.icon, isFree);
        }

        public void SetData(ConsumableData consumable, bool isFree)
        {
            if (consumable == null)
            {
                SetContentsVisible(false);
                return;
            }
            Show(consumable, consumable.displayName, consumable.craftCost, consumable.icon, isFree);
        }

        /// <summary>
        /// Hiding the contents also blanks the slot.
        /// </summary>
        public void SetContentsVisible(bool visible)
        {
            if (contents != null) contents.SetActive(visible);
            if (!visible)
            {
                data = null;
                Set(nameText, null);
                Set(costText, null);
                if (cannotCraftOverlay != null) cannotCraftOverlay.SetActive(false);
            }
        }

        public void SetCanCraft(bool canCraft)
        {
            if (cannotCraftOverlay != null) cannotCraftOverlay.SetActive(!canCraft);
        }

        private void Show(object data, string displayName, int cost, AssetReferenceSprite iconRef, bool isFree)
        {
            this.data = data;
            SetContentsVisible(true);
            Set(nameText, displayName);
            Set(costText, isFree ? freeText : cost.ToString());

            if (icon != null && iconRef != null && iconRef.RuntimeKeyIsValid())
            {
                icon.enabled = false;
                BBAssetManager.I.Load<Sprite>(iconRef, sprite =>
                {
                    // The slot may show another recipe by the time the icon arrives.
                    if (this.data != data || icon == null) return;
                    icon.sprite = sprite;
                    icon.enabled = true;
                }, BBAssetGroup.UI, $"recipe icon for \"{displayName}\"");
            }
        }

        private void OnConfirm()
        {
            // Confirm also makes the button the group's selection; Update must not repeat it.
            wasSelected = IsSelected();
            onSelect?.Invoke(this);
        }

        private bool IsSelected()
        {
            if (button == null) return false;
            var group = button.toggleButtonGroup;
            return group != null && group.isFocused && group.selected == button;
        }

        private static void Set(TextView view, string text)
        {
            if (view != null) view.SetString(text);
        }
    }
}
