namespace BeastBreaker.Resources
{
    /// <summary>
    /// One change of a Resource, passed to its callbacks after the amount has changed.
    /// </summary>
    public class ResourceChangeRecord
    {
        /// <summary>Actual change after clamping; negative for a loss.</summary>
        public int changeAmount;
        public int previousAmount;
        public int newAmount;
        /// <summary>The flag given to Gain; views may skip their animation when false.</summary>
        public bool animate = true;
    }
}
