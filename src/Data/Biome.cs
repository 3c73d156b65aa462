/*
 * Names the biomes; BiomeData picks one through its biome field.
 */
namespace BeastBreaker.Data
{
    public enum Biome
    {
        Plains,
        Tutorial
    }
}
