/*
 * Holds the state of one hex: its coordinates, links to adjacent cells, the object on it and
 * whether it is seen. Changes are announced through two async callbacks that views subscribe to.
 * SetObject is the only writer of the object, and SetVisible the only writer of canSee and
 * wasVisible. SetObject runs through SetVisible, so every non-prefab placement also refreshes
 * visibility.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Expedition
{
    public class RegionCell
    {
        public Region region { get; private set; }
        public Vector3Int coords { get; private set; }
        public List<RegionCell> neighbors { get; private set; }
        public RegionObject regionObject { get; private set; } 
        public bool canSee { get; private set; }
        public bool alwaysVisible { get; set; }
        /// <summary>
        /// Visible if the cell or its object is marked always visible, or if the cell is currently
        /// seen.
        /// </summary>
        public bool isVisible => alwaysVisible || canSee || (regionObject != null && regionObject.alwaysVisible);
        /// <summary>
        /// Only ever set to true, so it records that the cell has been seen at least once.
        /// </summary>
        public bool wasVisible { get; private set; }
        public RegionObject lastVisibleObj { get; private set; }
        public AsyncCallback onChangeVisibility = new();
        public AsyncCallback onChangeObject = new();
        
     
        public RegionCell(Region region, Vector3Int coords)
        {
            this.region = region; 
            this.coords = coords;
            this.neighbors = new();
        }
        
        public async Task SetVisible(bool flag)
        {
            this.canSee = flag;
            if (flag)
            {
                lastVisibleObj = this.regionObject;
                wasVisible = true;
            }
            // Listeners run before OnBecomeVisible. Note that isVisible can be true even when flag
            // is false, if the cell or its object is always visible.
            await onChangeVisibility?.Invoke();
            if (isVisible && regionObject != null)
            {
                await regionObject.OnBecomeVisible(region);
            }
        }

        public async Task SetObject(RegionObject regionObject, bool isPrefab = false)
        {
            this.regionObject = regionObject;
            // Prefabs keep their coords untouched and raise no callbacks; the cell just stores the
            // reference.
            if (regionObject != null && !isPrefab) this.regionObject.coords = coords;
            if (isVisible) lastVisibleObj = regionObject; 
            if (!isPrefab)
            {
                // Re-runs visibility for the new occupant, so lastVisibleObj and OnBecomeVisible
                // follow it, and then tells listeners that the object changed.
                await SetVisible(isVisible);
                await onChangeObject?.Invoke();
            }
        }

        public Vector2 GetPixelPosition()
        {
            Vector2 total = Vector2.zero;

            // z is omitted because it follows from x and y.
            total += VoHelp2D.GetVector(120f, coords.x);
            total += VoHelp2D.GetVector(60f, coords.y);

            return total;
        }

        public Vector3 GetWorldPosition()
        {
            return RegionViewController.I.view.CoordsToWorld(coords);
        }
        
        public PartyFormation GetPartyFormation()
        {
            if (regionObject == null) return null;
            return regionObject.GetComponent<PartyFormation>();
        }
    }
}
