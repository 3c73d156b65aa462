/*
 * Fills the crafting screen's recipe details from a consumable or an essence. Both SetData
 * overloads pass the name, craft cost and description to Show, and Clear passes null to all three
 * texts.
 */
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Details of the selected recipe in the crafting screen.
    /// </summary>
    public class TrackingRecipeDetailsView : MonoBehaviour
    {
        public TextView nameText;
        public TextView costText;
        public TextView descriptionText;

        public void Clear()
        {
            nameText.SetString(null);
            costText.SetString(null);
            descriptionText.SetString(null);
        }

        public void SetData(ConsumableData consumable)
        {
            Show(consumable.displayName, consumable.craftCost, consumable.description);
        }

        public void SetData(EssenceData essence)
        {
            Show(essence.displayName, essence.craftCost, essence.description);
        }

        private void Show(string displayName, int cost, string description)
        {
            nameText.SetString(displayName);
            // A cost of 0 still reads "Cost: 0", because this panel has no free text.
            costText.SetString($"Cost: {cost}");
            descriptionText.SetString(description);
        }
    }
}
