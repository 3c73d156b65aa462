/*
 * Destroys a visible corruption pool. The companion turns toward the pool and plays its ability.
 * An explosion particle effect and a camera shake fire at the pool's position. The matching beast
 * buff is then flagged as discovered and the pool handles its own destruction. Awake keeps the
 * explosion idle until that moment.
 */
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using UnityEngine;

namespace BeastBreaker.Companions
{
	public class Tempest : Companion
	{
		public ParticleSystem explosion;
		public ShakeDefinition shake;

		/// <summary>
		/// Clearing playOnAwake and stopping the system keeps the explosion from firing when the
		/// companion spawns. The main module's setters write through to the particle system, so
		/// assigning through the local copy takes effect.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			var expMain = explosion.main;
			expMain.playOnAwake = false;
			explosion.Stop();
		}

		public override async Task OnClickCoords(Region region, Vector3Int targetCoords)
		{
			// coords is overwritten with the target on every click, before the validity check
			// runs.
			coords = targetCoords;
			var cell = region.GetCell(targetCoords);

			if (cell.isVisible &&
			    cell.regionObject != null &&
			    cell.regionObject.type is RegionObjectType.CorruptionPool)
			{
				await Deselect(true);
				var targetPos = RegionViewController.I.view.GetViewForCell(cell).transform.position;
				// The character faces right exactly when the pool's view lies to the right of it
				// on x.
				character.SetFacing(targetPos.x > character.transform.position.x);

				await character.PlayUseAbility();
				explosion.transform.position = targetPos;
				explosion.Play();
				WorldCamera.I.shaker.Shake(shake);

				var corruptionPool = cell.regionObject as RegionObjects.CorruptionPool;
				// crystalIndex picks the beastBuffs entry tied to this pool. That entry is
				// flagged, and onUpdateBuff is notified with it, before the pool is destroyed.
				region.stats.beastBuffs[corruptionPool.crystalIndex].wasDiscovered = true;
				region.stats.onUpdateBuff?.Invoke(region.stats.beastBuffs[corruptionPool.crystalIndex]);

				await corruptionPool.OnDestroyedByCompanion(region);

				RegionViewController.I.Stamp("Pool destroyed!", targetCoords,
				                             RegionViewController.I.companionAbilityColor);

				// The method returns only after the ability animation has finished.
				await character.WaitForAnimation(TrackingCharacter.UseAbility);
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
			return cell.isVisible &&
			       cell.regionObject != null &&
			       cell.regionObject.type is RegionObjectType.CorruptionPool;
		}
	}
}
