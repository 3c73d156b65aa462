/*
 * Names the four statistics that StatTracker counts.
 */
namespace BeastBreaker.Shared.StatTracking
{
    public enum StatId
    {
        SpacesMoved,
        BeastRevealed,
        MaterialsGained,
        CrystalsScourged
    }
}
