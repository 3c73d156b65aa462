using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Marks the cell where the ritual takes place.
    /// </summary>
    public class RitualLocationViewController : MonoBehaviour
    {
        public GameObject markerPrefab;

        public GameObject marker { get; private set; }
        public RegionCell ritualCell { get; private set; }

        public void SpawnRitualLocation(RegionCell cell)
        {
            ritualCell = cell;

            if (marker == null)
            {
                marker = Instantiate(markerPrefab);
                marker.transform.SetParent(transform, true);
            }

            marker.transform.position = RegionViewController.I.view.GetViewForCell(cell).transform.position;
            marker.SetActive(true);
        }
    }
}
