using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Holder under a cell view for the object shown there.
    /// </summary>
    public class RegionObjectView : MonoBehaviour
    {
        public RegionObject regionObject { get; private set; }

        /// <summary>
        /// Parents and activates the object at this cell. Null only drops the reference: the
        /// object may have moved to another cell and must stay alive.
        /// </summary>
        public void SetObject(RegionObject obj)
        {
            if (obj == null)
            {
                regionObject = null;
                return;
            }

            regionObject = obj;
            obj.transform.SetParent(transform, false);
            obj.transform.localPosition = Vector3.zero;
            obj.gameObject.SetActive(true);
        }
    }
}
