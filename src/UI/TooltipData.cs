namespace BeastBreaker.UI
{
    /// <summary>
    /// Global tooltip state: the switch that silences tooltips and the one shown now.
    /// </summary>
    public static class TooltipData
    {
        public static bool disableTooltips;

        /// <summary>
        /// The tooltip on screen, or null.
        /// </summary>
        public static TooltipDetail shownTooltip { get; private set; }
        public static object shownBy { get; private set; }

        public static void Show(TooltipDetail detail, object owner)
        {
            shownTooltip = detail;
            shownBy = owner;
        }

        /// <summary>
        /// Hides the tooltip if the owner is the one showing it.
        /// </summary>
        public static void Hide(object owner)
        {
            if (shownBy != owner) return;
            shownTooltip = null;
            shownBy = null;
        }
    }
}
