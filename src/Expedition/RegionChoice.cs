/*
 * Ways the player can engage in a region; the zero value is None.
 */
namespace BeastBreaker.Expedition
{
	public enum RegionChoice
	{
		None = 0,
		Avoid = 1,
		SneakAttack = 2,
		Ambush = 3,
	}
}
