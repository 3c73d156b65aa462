/*
 * Keeps a single marker, made from markerPrefab on first use, and on each call moves it onto the
 * given cell's view and shows it.
 */
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Marks the cell where the ritual takes place.
    /// </summary>
    public class RitualLocationViewController : MonoBehaviour
    {
        public GameObject markerPrefab;

        private GameObject marker;

        public void SpawnRitualLocation(RegionCell cell)
        {
            if (marker == null)
            {
                marker = Instantiate(markerPrefab);
                // true keeps the marker's world position while it is reparented under this object.
                marker.transform.SetParent(transform, true);
            }

            marker.transform.position = RegionViewController.I.view.GetViewForCell(cell).transform.position;
            marker.SetActive(true);
        }
    }
}
