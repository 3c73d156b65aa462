/*
 * Marks a visible beast for tracking. The beast is set to always visible, and the sonar object is
 * activated and parented under it so the sonar moves with the beast.
 */
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Cinnabar : Companion
	{
		public GameObject sonar;

		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);

			if (cell.isVisible &&
			    cell.regionObject != null &&
			    cell.regionObject.type is RegionObjectType.Beast)
			{
				await Deselect(true);

				var beast = cell.regionObject as Beast;

				beast.alwaysVisible = true;

				sonar.SetActive(true);
				// With worldPositionStays false, the sonar keeps its local offset, so it sits at
				// the same spot relative to whichever beast it is attached to.
				sonar.transform.SetParent(beast.transform, false);
			}
			else
			{
				ShowError(errorString, targetCoords);
			}
		}

		public override bool IsValidTarget(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			return cell.isVisible &&
			       cell.regionObject != null &&
			       cell.regionObject.type is RegionObjectType.Beast;
		}
	}
}
