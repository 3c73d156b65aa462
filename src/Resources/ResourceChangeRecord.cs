namespace BeastBreaker.Resources
{
    /// <summary>
    /// One change of a Resource, passed to its callbacks after the amount has changed.
    /// </summary>
    public class ResourceChangeRecord
    {
        /// <summary>Actual change after clamping; negative for a loss.</summary>
        public int changeAmount;
    }
}
