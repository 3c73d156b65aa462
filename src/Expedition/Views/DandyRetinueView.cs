using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using UnityAsync;
using UnityEngine;

namespace Expedition
{
    /// <summary>
    /// Dandy's retinue walking between the settlement and Dandy on the map.
    /// </summary>
    public class DandyRetinueView : MonoBehaviour
    {
        public float stepSeconds = 0.1f;

        public async Task Show()
        {
            gameObject.SetActive(true);
            // Lets the retinue appear for a frame before it starts walking.
            await Await.NextUpdate();
        }

        /// <summary>
        /// Walks from the first cell of the path (where it stands) to the last, one cell a step.
        /// </summary>
        public async Task MoveTo(List<RegionCell> path)
        {
            int start = path.Count > 1 ? 1 : 0;
            for (int i = start; i < path.Count; i++)
            {
                await Await.Seconds(stepSeconds);
                var cellView = RegionViewController.I.view.GetViewForCell(path[i]);
                transform.position = cellView.transform.position;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
