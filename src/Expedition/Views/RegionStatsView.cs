/*
 * Keeps the left-hand stats panel in step with a region's RegionStats. SetRegion subscribes to
 * gains and losses of the four resources and to item updates, then draws everything once. After
 * that, each change redraws the panel through OnResourceChanged or RefreshItems. Update raises
 * onNavigateAway when this panel's group has Default focus and right or cancel is pressed.
 */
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

        private RegionStats stats;

        public void SetRegion(Region region)
        {
            stats = region.stats;
            // onChanged isn't needed here: Resource raises either onGain or onLose for every
            // non-zero change, so these two cover every change.
            foreach (var resource in new[] { stats.materials, stats.turns, stats.crystals, stats.recon })
            {
                resource.onGain += OnResourceChanged;
                resource.onLose += OnResourceChanged;
            }
            stats.onUpdateItems += RefreshItems;
            RefreshResources();
            RefreshItems();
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

        /// <summary>
        /// The record isn't used. Any change to any of the four resources redraws all of them.
        /// </summary>
        private void OnResourceChanged(ResourceChangeRecord record)
        {
            RefreshResources();
        }

        private void RefreshResources()
        {
            // The explicit int cast reads Resource.amount. Crystals and recon also show their max,
            // so 2 of 5 recon reads "2/5".
            turnsText.SetString(((int)stats.turns).ToString());
            materialsText.SetString(((int)stats.materials).ToString());
            crystalsText.SetString($"{(int)stats.crystals}/{stats.crystals.max}");
            reconText.SetString($"{(int)stats.recon}/{stats.recon.max}");
        }

        private void RefreshItems()
        {
            // Reads stats.consumables by slot index, so it must hold at least as many entries as
            // consumableTexts. A null entry shows emptySlotText.
            for (int i = 0; i < consumableTexts.Length; i++)
            {
                var item = stats.consumables[i];
                consumableTexts[i].SetString(item != null ? item.displayName : emptySlotText);
            }

            essenceText.SetString(stats.essence != null ? stats.essence.displayName : emptySlotText);
        }
    }
}
