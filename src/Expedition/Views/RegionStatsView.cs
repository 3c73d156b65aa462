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

        public void SetRegion(Region region)
        {
            Unsubscribe();
            this.region = region;
            Subscribe();
            Refresh();
        }

        private void Update()
        {
            if (ToggleButtonGroup.GetFocusedGroup("Default") == buttonGroup)
            {
                if (GalnefenInput.I.IsRightButtonDown("Default") || GalnefenInput.I.IsCancelButtonDown("Default"))
                {
                    onNavigateAway?.Invoke();
                }
            }
        }

        private void Subscribe()
        {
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
            resource.onGain += OnResourceChanged;
            resource.onLose += OnResourceChanged;
        }

        private void Unhook(Resource resource)
        {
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
            Set(turnsText, ((int)turns).ToString());
            Set(materialsText, ((int)materials).ToString());
            Set(crystalsText, $"{(int)crystals}/{crystals.max}");
            Set(reconText, $"{(int)recon}/{recon.max}");
        }

        private void RefreshItems()
        {
            for (int i = 0; i < consumableTexts.Length; i++)
            {
                var item = stats.consumables[i];
                Set(consumableTexts[i], item != null ? item.displayName : emptySlotText);
            }

            Set(essenceText, stats.essence != null ? stats.essence.displayName : emptySlotText);
        }

        private static void Set(TextView view, string text)
        {
            if (view.text == text) return;
            view.SetString(text);
        }
    }
}
