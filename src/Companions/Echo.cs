/*
 * Flies the companion onto a cell with a path-blocking object. From there it reveals every cell
 * that Tower.GetVisibleCells returns for that spot, then flies back. OnAvatarLeaveCell hides that
 * same set, recomputed from lastTargetedCoords. The isFlying flag keeps a looping ability
 * animation running during both flights.
 */
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Echo : Companion
	{
		bool isFlying;

		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			// GetPathTo gets an always-true object filter here, because the target cell itself
			// must hold a blocking object.
			var path = GetPathTo(region, targetCoords, (obj) => true);

			if (cell.regionObject != null && cell.regionObject.blocksPath && path != null)
			{
				await Deselect(true);

				// The flag is set before the loop starts, since the loop ends as soon as it reads
				// false. It is cleared only after TravelTo finishes.
				isFlying = true;
				PlayFlyingAnimation();
				await TravelTo(path, true);
				isFlying = false;

				await character.PlayUseAbility();

				var viewCells = Tower.GetVisibleCells(region, targetCoords);

				foreach (var viewCell in viewCells)
				{
					await viewCell.SetVisible(true);
				}

				path.Reverse();

				isFlying = true;
				PlayFlyingAnimation();
				await TravelTo(path, false);
				isFlying = false;
			}
			else
			{
				ShowError(errorString, targetCoords);
			}
		}

		/// <summary>
		/// This method is async void, so it runs without being awaited. It repeats PlayUseAbility
		/// until isFlying is false. The flag is rechecked only after each play ends, so one extra
		/// play can run after landing.
		/// </summary>
		private async void PlayFlyingAnimation()
		{
			while (isFlying)
			{
				await character.PlayUseAbility();
			}
		}

		public override async Task OnAvatarLeaveCell(Region region)
		{
			var viewCells = Tower.GetVisibleCells(region, lastTargetedCoords);

			foreach (var viewCell in viewCells)
			{
				await viewCell.SetVisible(false);
			}
		}

		public override bool IsValidTarget(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			return cell.regionObject != null && cell.regionObject.blocksPath;
		}
	}
}
