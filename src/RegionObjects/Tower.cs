/*
 * A tower that reveals cells along each neighbor direction and sets the in-tower ambience while
 * the avatar stands on it. Leaving hides the same cells again and resets the ambience.
 * GetVisibleCells casts one ray per direction in Region.neighborDirs, and each ray stops at a null
 * cell or after the first cell whose object blocks sight.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityEngine;

namespace BeastBreaker.RegionObjects
{
	public class Tower: RegionObject
	{
		[SerializeField]
		[FMODUnity.EventRef]
		private string climbSound;

		public override async Task OnAvatarEnter(Region region)
		{
			await base.OnAvatarEnter(region);
			SoundController.I.PlayOneShot(climbSound);
			SoundController.I.SetAmbienceParameter(RegionViewController.I.expeditionData.biome.ambienceTrack, AmbienceParameter.InTower, 1f);
			// Passing false skips each adjacent cell, so entering or leaving neither reveals nor
			// hides those cells.
			foreach (RegionCell c in GetVisibleCells(region, coords, false))
			{
				await c.SetVisible(true);
			}
		}

		public override async Task OnAvatarExit(Region region)
		{
			await base.OnAvatarExit(region);
			SoundController.I.SetAmbienceParameter(RegionViewController.I.expeditionData.biome.ambienceTrack, AmbienceParameter.InTower, 0f);
			foreach (RegionCell c in GetVisibleCells(region, coords, false))
			{
				await c.SetVisible(false);
			}
		}

		public static List<RegionCell> GetVisibleCells(Region region, Vector3Int coords, bool includeFirstNeighbor = true)
		{
			var output = new List<RegionCell>();
			foreach (Vector3Int dir in Region.neighborDirs)
			{
				var isFirst = true;
				Vector3Int currentCoords = coords + dir;
				RegionCell currentCell = region.GetCell(currentCoords);
				// A null cell from GetCell ends the ray.
				while (currentCell != null)
				{
					// For example, with a sight-blocking object three cells out, the ray adds
					// cells 1 to 3, or 2 to 3 without the first neighbor, and then stops; the
					// blocking cell itself is included.
					if (!isFirst || includeFirstNeighbor)
						output.Add(currentCell);
					if (currentCell.regionObject != null && currentCell.regionObject.blocksSight)
						break;
					currentCoords += dir;
					currentCell = region.GetCell(currentCoords);
					isFirst = false;
				}
			}

			return output;
		}
	}
}
