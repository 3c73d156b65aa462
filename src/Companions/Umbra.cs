/*
 * Moves the beast to a track cell. The companion walks to a cell that was once visible and still
 * holds tracks, then plays its ability. It starts moving the region's beast onto that cell, shakes
 * the camera, and walks back.
 */
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Companions
{
	public class Umbra : Companion
	{
		public ShakeDefinition shake;

		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			var path = GetPathTo(region, targetCoords);

			// The target must have been visible at some point (wasVisible) and must still hold
			// tracks now. IsValidTarget only checks lastVisibleObj.
			if (cell.wasVisible &&
			    cell.regionObject != null &&
			    cell.regionObject.type is RegionObjectType.Tracks &&
			    path != null)
			{
				await Deselect(true);
				await TravelTo(path);

				await character.PlayUseAbility();

				// FireAndForget starts the beast's move without awaiting it. The shake, the
				// animation wait and the return trip therefore overlap with the beast moving.
				AsyncUtils.FireAndForget(() => cell.region.MoveObject(RegionViewController.I.beast, cell.coords));

				WorldCamera.I.shaker.Shake(shake);
				await character.WaitForAnimation(TrackingCharacter.UseAbility);

				path.Reverse();
				await TravelTo(path, false);
			}
			else
			{
				ShowError(errorString, targetCoords);
			}
		}

		public override bool IsValidTarget(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			return cell.lastVisibleObj != null && cell.lastVisibleObj.type is RegionObjectType.Tracks;
		}
	}
}
