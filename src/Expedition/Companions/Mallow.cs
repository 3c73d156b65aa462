/*
 * Turns a visible material into a consumable. The companion walks to the material and destroys it.
 * It then writes the consumable for that material's value (1, 2 or 3) into slot 2 of the stats'
 * consumables, notifies onUpdateItems, and walks back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.RegionObjects;
using UnityEngine;

namespace BeastBreaker.Expedition.Companions
{
	public class Mallow : Companion
	{
		[SerializeField] private ConsumableData oneMaterialConsumable;
		[SerializeField] private ConsumableData twoMaterialConsumable;
		[SerializeField] private ConsumableData threeMaterialConsumable;

		/// <summary>
		/// These are the object types accepted as targets. The set is built in Start, so Start must
		/// run before IsValidTarget or OnClickCoords is called.
		/// </summary>
		HashSet<RegionObjectType> objectTypes;

		void Start()
		{
			objectTypes = new()
			              {
				              RegionObjectType.Material1,
				              RegionObjectType.Material2,
				              RegionObjectType.Material3
			              };
		}

		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			var cell = region.GetCell(targetCoords);
			var path = GetPathTo(region, targetCoords);

			if (cell.isVisible &&
			    cell.regionObject != null &&
			    objectTypes.Contains(cell.regionObject.type) &&
			    path != null)
			{
				await Deselect(true);
				await TravelTo(path);
				await character.PlayUseAbility();

				// The reference is kept so the switch can read materialValue after DestroyObject
				// has removed the object from the region.
				var material = (RegionObjects.Material)cell.regionObject;

				await region.DestroyObject(cell.regionObject);

				// Slot 2 is replaced rather than added to, so any consumable already there is
				// lost. For example, a value-2 material stores twoMaterialConsumable. Any other
				// value only logs an error and leaves the slot as it was, even though the material
				// is already destroyed.
				switch (material.materialValue)
				{
					case 1:
						RegionViewController.I.stats.consumables[2] = (oneMaterialConsumable);
						break;
					case 2:
						RegionViewController.I.stats.consumables[2] = (twoMaterialConsumable);
						break;
					case 3:
						RegionViewController.I.stats.consumables[2] = (threeMaterialConsumable);
						break;
					default:
						Debug.LogError($"Materials object has invalid materialValue: {material.materialValue}");
						break;
				}

				// This is called even when the default case ran; listeners are optional because of
				// the null-conditional.
				RegionViewController.I.stats.onUpdateItems?.Invoke();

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

			return cell.isVisible &&
			       cell.regionObject != null &&
			       objectTypes.Contains(cell.regionObject.type);
		}
	}
}
