/*
 * Lists the elements a beast kind can have; BeastIdentity stores one.
 */
namespace BeastBreaker.Beasts
{
    public enum BeastElement
    {
        None,
        Earth
    }
}
