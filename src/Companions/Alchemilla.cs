/*
 * Sends the companion to a cell where tracks were last seen, reveals that cell, then walks back.
 * If real tracks are still there it runs recon on them; otherwise it stamps a miss.
 * OnAvatarLeaveCell hides the cell at lastTargetedCoords again.
 */
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Alchemilla : Companion
	{
		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			var path = GetPathTo(region, targetCoords);

			// The click is accepted based on what the player last saw there (lastVisibleObj). The
			// check after the trip reads the current regionObject instead, so tracks that are no
			// longer there lead to the "Nothing here!" stamp.
			if (cell.lastVisibleObj != null &&
			    path != null &&
			    cell.lastVisibleObj.type is RegionObjectType.Tracks)
			{
				await Deselect(true);
				await TravelTo(path);

				await cell.SetVisible(true);

				// The cell is revealed before this check runs, so the player sees the cell's
				// actual contents whichever branch is taken.
				if (cell.regionObject != null && cell.regionObject.type is RegionObjectType.Tracks)
				{
					await character.PlayUseAbility();
					await RegionViewController.I.PerformRecon(targetCoords);
				}
				else
				{
					RegionViewController.I.Stamp("Nothing here!", targetCoords, RegionViewController.I.companionAbilityColor);
				}

				// Reverse works in place, so after this the list runs from the target back to the
				// start and is reused for the return trip.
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
			await region.GetCell(lastTargetedCoords).SetVisible(false);
		}

		public override bool IsValidTarget(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			return cell.lastVisibleObj != null && cell.lastVisibleObj.type is RegionObjectType.Tracks;
		}
	}
}
