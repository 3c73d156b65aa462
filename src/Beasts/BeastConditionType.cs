namespace BeastBreaker.Beasts
{
    /// <summary>When a beast modifier applies. Values outside the list mean "hidden".</summary>
    public enum BeastConditionType
    {
        Always,
        HasUsedConsumable,
        HasNoEssence,
        Fed
    }
}
