namespace BeastBreaker.Beasts
{
    /// <summary>
    /// A strength or weakness of the beast that applies in battle under a condition.
    /// </summary>
    public class BeastModifier
    {
        public enum Type
        {
            None,
            Strength,
            Weakness
        }

        public Type type = Type.None;
        public BeastConditionType conditionType;
    }
}
