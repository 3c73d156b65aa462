/*
 * Brings a settlement's shop to the companion. A retinue view appears at the targeted settlement
 * and follows a path to the companion's own cell. The settlement's base shop then opens, and the
 * retinue walks the reversed path back and hides.
 */
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using Expedition;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Dandy : Companion
	{
		public DandyRetinueView retinue;

		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			// The first test relies on regionObject converting to bool. The pattern match checks
			// the type and also binds settlement for the shop call.
			if (cell.regionObject && cell.regionObject is Settlement settlement)
			{
				var settlementCell = cell;
				var dandyCell = region.GetCell(coords);

				// Targeting a settlement on the companion's own cell only deselects, and no
				// retinue trip runs.
				if (targetCoords != dandyCell.coords)
				{
					await Deselect(true);
					await character.PlayUseAbility();

					retinue.transform.position = RegionViewController.I.view.GetViewForCell(settlementCell).transform.position;
					await retinue.Show();

					// The path runs from the settlement to the companion. IsValidTarget judged the
					// target by lastVisibleObj, but this branch needs the cell's current object to
					// be a Settlement.
					var path = region.GetPath(settlementCell, dandyCell);
					await retinue.MoveTo(path);

					await settlement.ShowBaseShop(false);

					// Reversed in place, so the same cells now lead the retinue from the companion
					// back to the settlement.
					path.Reverse();
					await retinue.MoveTo(path);

					retinue.Hide();
				}
				else
				{
					await Deselect(false);
				}
			}
			else
			{
				ShowError(errorString, targetCoords);
			}
		}

		public override bool IsValidTarget(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			return cell.lastVisibleObj != null && cell.lastVisibleObj.type is RegionObjectType.Settlement;
		}
	}
}
