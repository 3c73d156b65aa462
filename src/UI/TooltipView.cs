using UnityEngine;

namespace BeastBreaker.UI
{
    /// <summary>
    /// The one tooltip panel: the title and description of the detail last shown.
    /// </summary>
    public class TooltipView : VoSingleton<TooltipView>
    {
        public GameObject panel;
        public TextView titleText;
        public TextView descriptionText;

        private TooltipDetail shownDetail;

        public void Show(TooltipDetail detail)
        {
            shownDetail = detail;
            titleText.SetString(detail.title);
            descriptionText.SetString(detail.description);
            panel.SetActive(true);
        }

        /// <summary>
        /// Hides the panel unless another detail has been shown since.
        /// </summary>
        public void Hide(TooltipDetail detail)
        {
            if (detail != shownDetail) return;

            shownDetail = null;
            panel.SetActive(false);
        }
    }
}
