namespace BeastBreaker
{
    /// <summary>FMOD parameters of the biome ambience events (set by name).</summary>
    public enum AmbienceParameter
    {
        InSettlement,
        InTower
    }
}
