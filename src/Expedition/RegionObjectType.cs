/*
 * Kinds of objects placed on region cells.
 */
namespace BeastBreaker.Expedition
{
	public enum RegionObjectType
	{
		None = 0,
		Beast = 1,
		CorruptionPool = 2,
		Settlement = 3,
		Tower = 5,
		Obstacle = 6,
		/// <summary>
		/// The values do not follow declaration order: Material1 is 4, which falls between
		/// Settlement and Tower.
		/// </summary>
		Material1 = 4,
		Material2 = 7,
		Material3 = 8,
		Lure = 9,
		Tracks = 10,
		Clue = 11,
		Character = 12,
		Obstacle2 = 13,
		Pit = 14,
		SpawnSite = 15,
	}
}
