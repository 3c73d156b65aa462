using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Game-over panel shown when the region is lost.
    /// </summary>
    public class TrackingLoseController : MonoBehaviour
    {
        public GameObject panel;
        public TextView messageText;
        public string message = "The beast destroyed the settlement. The hunt has failed.";

        public void Show()
        {
            messageText.SetString(message);
            panel.SetActive(true);
        }
    }
}
