namespace BeastBreaker.Data
{
    /// <summary>A potion: up to two are carried into the fight.</summary>
    public class ConsumableData : CraftableData
    {
        /// <summary>Blank in the recipe list until conditions are unlocked (or New Game Plus).</summary>
        public bool hideUntilUnlockConditions;
    }
}
