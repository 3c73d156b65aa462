using System.Threading.Tasks;
using BeastBreaker.Data;
using GalnefenInputUtility;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Overlay announcing a found clue; it stays until the player confirms.
    /// </summary>
    public class FoundClueView : MonoBehaviour
    {
        public TextView messageText;
        /// <summary>
        /// Optional button that closes the overlay like the confirm key.
        /// </summary>
        public ToggleButton okButton;
        /// <summary>
        /// {0} location, {1} number of this clue, {2} clues required.
        /// </summary>
        public string messageFormat = "Found a clue to {0}! ({1}/{2})";

        private bool confirmed;

        /// <summary>
        /// cluesFound is not yet counted when this runs, so this clue is number cluesFound + 1.
        /// </summary>
        public async Task Resolve(ExpeditionData expedition)
        {
            confirmed = false;

            string location = expedition != null ? expedition.locationName : "";
            int number = expedition != null ? expedition.cluesFound + 1 : 1;
            int required = expedition != null ? expedition.cluesRequired : 0;
            if (messageText != null) messageText.SetString(string.Format(messageFormat, location, number, required));

            if (okButton != null) okButton.onConfirm += OnOk;
            try
            {
                await Await.NextUpdate();
                await Await.Until(this, x => x.confirmed || GalnefenInput.I.IsConfirmButtonDown("Default"));
            }
            finally
            {
                if (okButton != null) okButton.onConfirm -= OnOk;
            }
        }

        private void OnOk()
        {
            confirmed = true;
        }
    }
}
