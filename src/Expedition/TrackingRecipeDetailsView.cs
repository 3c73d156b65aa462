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
            Set(nameText, null);
            Set(costText, null);
            Set(descriptionText, null);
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
            Set(nameText, displayName);
            Set(costText, $"Cost: {cost}");
            Set(descriptionText, description);
        }

        private static void Set(TextView view, string text)
        {
            view.SetString(text);
        }
    }
}
