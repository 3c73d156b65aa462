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
        /// Button that closes the overlay like the confirm key.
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

            messageText.SetString(string.Format(messageFormat, expedition.locationName, expedition.cluesFound + 1, expedition.cluesRequired));

            okButton.onConfirm += OnOk;
            await Await.NextUpdate();
            await Await.Until(this, x => x.confirmed || GalnefenInput.I.IsConfirmButtonDown("Default"));
            okButton.onConfirm -= OnOk;
        }

        private void OnOk()
        {
            confirmed = true;
        }
    }
}
