namespace BeastBreaker.UI
{
    /// <summary>
    /// Text of one tooltip.
    /// </summary>
    public class TooltipDetail
    {
        public string title;
        public string description;
    }
}
