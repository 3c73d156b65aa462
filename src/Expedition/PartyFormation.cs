/*
 * Holds editor-set 2D points for a skipper and party members, three by default.
 */
using UnityEngine;

namespace BeastBreaker.Expedition {
    public class PartyFormation : MonoBehaviour {
        public Vector2 skipperPoint;
        public Vector2[] partyPoints = new Vector2[3];
    }
}
