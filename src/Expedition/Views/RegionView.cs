using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Lays out one RegionCellView per cell. Positions use the same hex basis as
    /// RegionCell.GetPixelPosition (x at 120 degrees, y at 60 degrees), one unit between adjacent
    /// cell centres. The x axis is mirrored so that (size, -size, 0) lies on the right edge, as the
    /// cursor extents in RegionViewController expect.
    /// </summary>
    public class RegionView : MonoBehaviour
    {
        /// <summary>
        /// Spawns the cell views as its children, so its transform is the map origin for
        /// CoordsToWorld. Keep it at local zero under this view.
        /// </summary>
        public PrefabPool cellPool;
        public VoStampManager.StampInfo stampInfo;

        public Region region { get; private set; }

        private readonly Dictionary<RegionCell, RegionCellView> views = new();

        private Transform mapRoot => cellPool.transform;

        /// <summary>
        /// Map-local position of a cell centre; works for coordinates outside the map too.
        /// </summary>
        public Vector3 CoordsToWorld(Vector3Int coords)
        {
            Vector2 pixel = Vector2.zero;
            pixel += VoHelp2D.GetVector(120f, coords.x);
            pixel += VoHelp2D.GetVector(60f, coords.y);

            return new Vector3(-pixel.x, pixel.y, 0f);
        }

        /// <summary>
        /// Nearest cell whose centre lies within a hex radius of the world point, else null.
        /// </summary>
        public RegionCell GetCellAtPoint(Vector3 worldPoint)
        {
            float maxDistance = 1f / Mathf.Sqrt(3f);
            float bestSqr = maxDistance * maxDistance;
            RegionCell best = null;

            foreach (var pair in views)
            {
                Vector3 centre = pair.Value.transform.position;
                float dx = centre.x - worldPoint.x;
                float dy = centre.y - worldPoint.y;
                float sqr = dx * dx + dy * dy;
                if (sqr <= bestSqr)
                {
                    bestSqr = sqr;
                    best = pair.Key;
                }
            }

            return best;
        }

        public RegionCellView GetViewForCell(RegionCell cell)
        {
            if (cell == null) return null;
            return views.TryGetValue(cell, out var view) ? view : null;
        }

        public void ShowRegion(Region region)
        {
            this.region = region;
            views.Clear();
            cellPool.DespawnAll();

            foreach (var cell in region.allCells)
            {
                var cellView = cellPool.Spawn<RegionCellView>();
                views[cell] = cellView;
                cellView.SetCell(cell, this);
            }
        }

        /// <summary>
        /// Centres the region camera over the map, keeping its distance along z.
        /// </summary>
        public void AlignCameraToRegion()
        {
            Vector3 centre = mapRoot.TransformPoint(CoordsToWorld(Vector3Int.zero));
            var cameraTransform = RegionViewController.I.regionCamera.transform;
            Vector3 current = cameraTransform.position;
            cameraTransform.position = new Vector3(centre.x, centre.y, current.z);
        }
    }
}
