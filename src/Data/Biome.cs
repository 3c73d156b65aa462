namespace BeastBreaker.Data
{
    public enum Biome
    {
        Plains,
        Tutorial,
        Forest,
        Mountains,
        Swamp
    }
}
