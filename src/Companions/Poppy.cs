/*
 * Harvests materials around an open cell. The companion moves there, then destroys every Material
 * object on the cell and its neighbors. It stamps the sum of their materialValue, adds that sum to
 * region.stats.materials, and walks back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Poppy : Companion
	{
		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			// When the target is the avatar's own cell, the path is just that one cell and
			// GetPathTo is not asked.
			var path = targetCoords == RegionViewController.I.avatarCoords
				           ? new List<RegionCell> { cell }
				           : GetPathTo(region, targetCoords);

			if ((cell.regionObject == null || !cell.regionObject.blocksPath) && path != null)
			{
				await Deselect(true);
				await TravelTo(path);

				await character.PlayUseAbility();
				var affectedCells = new List<RegionCell> { cell };
				affectedCells.AddRange(cell.neighbors);

				// This is the running total of materialValue. For example, neighbors holding
				// values 1, 2 and 3 give 6, stamped as "+6 materials!". With no materials it stays
				// 0, and 0 is still stamped and gained.
				var countFood = 0;

				foreach (var affectedCell in affectedCells)
				{
					if (affectedCell.regionObject == null) continue;

					// Only objects of type Material are counted and destroyed; any other object is
					// left on its cell.
					if (affectedCell.regionObject is RegionObjects.Material materialObj)
					{
						// The value is added before the object is destroyed on the next line.
						countFood += materialObj.materialValue;
						await region.DestroyObject(affectedCell.regionObject);
					}
				}

				RegionViewController.I.Stamp($"+{countFood} materials!", targetCoords,
				                             RegionViewController.I.companionAbilityColor);

				await region.stats.materials.Gain(countFood);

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
			return cell.regionObject == null || !cell.regionObject.blocksPath;
		}
	}
}
