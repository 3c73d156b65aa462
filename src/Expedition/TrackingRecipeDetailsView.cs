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

        public object data { get; private set; }

        public void Clear()
        {
            data = null;
            Set(nameText, null);
            Set(costText, null);
            Set(descriptionText, null);
        }

        public void SetData(ConsumableData consumable)
        {
            if (consumable == null)
            {
                Clear();
                return;
            }
            Show(consumable, consumable.displayName, consumable.craftCost, consumable.description);
        }

        public void SetData(EssenceData essence)
        {
            if (essence == null)
            {
                Clear();
                return;
            }
            Show(essence, essence.displayName, essence.craftCost, essence.description);
        }

        private void Show(object data, string displayName, int cost, string description)
        {
            this.data = data;
            Set(nameText, displayName);
            Set(costText, $"Cost: {cost}");
            Set(descriptionText, description);
        }

        private static void Set(TextView view, string text)
        {
            if (view != null) view.SetString(text);
        }
    }
}
