namespace BeastBreaker.Data
{
    /// <summary>An essence: one is carried into the fight. Not a ConsumableData.</summary>
    public class EssenceData : CraftableData
    {
    }
}
