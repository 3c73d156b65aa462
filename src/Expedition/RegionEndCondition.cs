/*
 * Reasons a region ends; None, value 0, is the default.
 */
namespace BeastBreaker.Expedition
{
	public enum RegionEndCondition
	{
		None = 0,
		Quit = 1,
		SettlementDestroyed = 2,
		FightInitiatedByPlayer = 3,
		FightInitiatedByBeast = 4,
		UsedAllResources = 5,
	}
}
