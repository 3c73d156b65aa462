using System;
using BeastBreaker.Resources;
using GalnefenInputUtility;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Left-hand panel: turns, materials, crystals, recon and the carried items.
    /// </summary>
    public class RegionStatsView : MonoBehaviour
    {
        public TextView turnsText;
        public TextView materialsText;
        public TextView crystalsText;
        public TextView reconText;
        /// <summary>
        /// One text per consumable slot (slot order); empty slots show emptySlotText.
        /// </summary>
        public TextView[] consumableTexts;
        public TextView essenceText;
        public string emptySlotText = "-";

        public ToggleButtonGroup buttonGroup;

        /// <summary>
        /// Raised when the focused panel is left towards the map (right or cancel).
        /// </summary>
        public event Action onNavigateAway;

        public Region region { get; private set; }

        private RegionStats stats;
        private Resource materials, turns, crystals, recon;

        private void OnDisable()
        {
            Unsubscribe();
        }

        private void OnEnable()
        {
            if (region != null) Subscribe();
        }

        public void SetRegion(Region region)
        {
            Unsubscribe();
            this.region = region;
            Subscribe();
            Refresh();
        }

        private void Update()
        {
            // Also catches resources the controller replaces after SetRegion.
            if (region != null) RefreshResources();

            if (buttonGroup != null && ToggleButtonGroup.GetFocusedGroup("Default") == buttonGroup)
            {
                if (GalnefenInput.I.IsRightButtonDown("Default") || GalnefenInput.I.IsCancelButtonDown("Default"))
                {
                    onNavigateAway?.Invoke();
                }
            }
        }

        private void Subscribe()
        {
            if (region == null || stats != null) return;
            stats = region.stats;
            materials = stats.materials;
            turns = stats.turns;
            crystals = stats.crystals;
            recon = stats.recon;

            Hook(materials);
            Hook(turns);
            Hook(crystals);
            Hook(recon);
            stats.onUpdateItems += RefreshItems;
        }

        private void Unsubscribe()
        {
            if (stats == null) return;
            Unhook(materials);
            Unhook(turns);
            Unhook(crystals);
            Unhook(recon);
            stats.onUpdateItems -= RefreshItems;
            stats = null;
        }

        private void Hook(Resource resource)
        {
            if (resource == null) return;
            resource.onGain += OnResourceChanged;
            resource.onLose += OnResourceChanged;
        }

        private void Unhook(Resource resource)
        {
            if (resource == null) return;
            resource.onGain -= OnResourceChanged;
            resource.onLose -= OnResourceChanged;
        }

        private void OnResourceChanged(ResourceChangeRecord record)
        {
            RefreshResources();
        }

        private void Refresh()
        {
            RefreshResources();
            RefreshItems();
        }

        private void RefreshResources()
        {
            var s = region.stats;
            // The controller may have replaced crystals/recon after SetRegion.
            if (s != stats || s.crystals != crystals || s.recon != recon || s.materials != materials || s.turns != turns)
            {
                Unsubscribe();
                Subscribe();
            }

            Set(turnsText, s.turns != null ? ((int)s.turns).ToString() : "0");
            Set(materialsText, s.materials != null ? ((int)s.materials).ToString() : "0");
            Set(crystalsText, s.crystals != null ? $"{(int)s.crystals}/{s.crystals.max}" : "0/0");
            Set(reconText, s.recon != null ? $"{(int)s.recon}/{s.recon.max}" : "0/0");
        }

        private void RefreshItems()
        {
            if (region == null) return;
            var s = region.stats;

            if (consumableTexts != null)
            {
                for (int i = 0; i < consumableTexts.Length; i++)
                {
                    var item = s.consumables != null && i < s.consumables.Length ? s.consumables[i] : null;
                    Set(consumableTexts[i], item != null ? item.displayName : emptySlotText);
                }
            }

            Set(essenceText, s.essence != null ? s.essence.displayName : emptySlotText);
        }

        private static void Set(TextView view, string text)
        {
            if (view == null) return;
            if (view.text == text) return;
            view.SetString(text);
        }
    }
}
