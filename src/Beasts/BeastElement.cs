namespace BeastBreaker.Beasts
{
    public enum BeastElement
    {
        None,
        Fire,
        Water,
        Earth,
        Air
    }
}
