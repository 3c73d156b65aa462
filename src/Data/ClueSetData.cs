using UnityEngine;

namespace BeastBreaker.Data
{
    /// <summary>
    /// The clues of one quest; the clue objects on the map are named after this asset.
    /// </summary>
    public class ClueSetData : ScriptableObject
    {
    }
}
