namespace BeastBreaker.UI
{
    /// <summary>
    /// Global tooltip state: the switch that silences tooltips.
    /// </summary>
    public static class TooltipData
    {
        public static bool disableTooltips;
    }
}
