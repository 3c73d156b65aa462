/*
 * Companion identifiers that dialogue scripts name and DialogueManager matches against each chosen
 * companion's id.
 */
namespace BeastBreaker.Data
{
    public enum CompanionId
    {
        Alchemilla,
        Cinnabar,
        Dandy,
        Echo,
        Granny,
        Jonquil,
        Mallow,
        Poppy,
        Tempest,
        Umbra
    }
}
