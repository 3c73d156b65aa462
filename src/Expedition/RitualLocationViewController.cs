using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Marks the cell where the ritual takes place.
    /// </summary>
    public class RitualLocationViewController : MonoBehaviour
    {
        /// <summary>
        /// Marker shown on the cell; when left empty a plain object is created.
        /// </summary>
        public GameObject markerPrefab;

        public GameObject marker { get; private set; }
        public RegionCell ritualCell { get; private set; }

        public void SpawnRitualLocation(RegionCell cell)
        {
            ritualCell = cell;
            if (cell == null) return;

            if (marker == null)
            {
                marker = markerPrefab != null ? Instantiate(markerPrefab) : new GameObject("RitualLocation");
                marker.transform.SetParent(transform, true);
            }

            var cellView = RegionViewController.I.view.GetViewForCell(cell);
            marker.transform.position = cellView != null
                ? cellView.transform.position
                : RegionViewController.I.view.transform.TransformPoint(RegionViewController.I.view.CoordsToWorld(cell.coords));
            marker.SetActive(true);
        }
    }
}
