/*
 * Scouts an open cell. The companion walks to a cell with no blocking object, reveals it and its
 * neighbors, waits for the ability animation, and walks back. OnAvatarLeaveCell rebuilds the same
 * cell-plus-neighbors list from lastTargetedCoords and hides each one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Jonquil : Companion
	{
		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			var path = GetPathTo(region, targetCoords);

			// A cell qualifies if it is empty or its object does not block paths. GetPathTo must
			// also return a path; a null path falls to ShowError.
			if ((cell.regionObject == null || !cell.regionObject.blocksPath) && path != null)
			{
				await Deselect(true);
				await TravelTo(path);

				await character.PlayUseAbility();
				// The list starts with the target and then adds all its neighbors, so it has one
				// entry more than cell.neighbors.
				var affectedCells = new List<RegionCell> { cell };
				affectedCells.AddRange(cell.neighbors);

				foreach (var affectedCell in affectedCells)
				{
					await affectedCell.SetVisible(true);
				}

				// Waiting here lets the ability animation finish before the return trip starts.
				await character.WaitForAnimation(TrackingCharacter.UseAbility);

				path.Reverse();
				await TravelTo(path, false);
			}
			else
			{
				ShowError(errorString, targetCoords);
			}
		}

		public override async Task OnAvatarLeaveCell(Region region)
		{
			var cell = region.GetCell(lastTargetedCoords);

			var affectedCells = new List<RegionCell> { cell };
			affectedCells.AddRange(cell.neighbors);

			foreach (var affectedCell in affectedCells)
			{
				await affectedCell.SetVisible(false);
			}
		}

		public override bool IsValidTarget(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			return cell.regionObject == null || !cell.regionObject.blocksPath;
		}
	}
}
