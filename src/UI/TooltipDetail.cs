namespace BeastBreaker.UI
{
    /// <summary>
    /// Text of one tooltip.
    /// </summary>
    public class TooltipDetail
    {
        public string title;
        public string description;

        public TooltipDetail()
        {
        }

        public TooltipDetail(string title, string description)
        {
            this.title = title;
            this.description = description;
        }

        public override string ToString() => $"{title}: {description}";
    }
}
