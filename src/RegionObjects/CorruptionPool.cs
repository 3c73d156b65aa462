/*
 * A pool linked by crystalIndex to one entry of the region's beast buffs. Init sets that index and
 * the buff indicator sprite, and must run before any of the handlers. Being seen or stepped on
 * marks the buff as discovered. Destruction by a companion removes the pool and marks the buff as
 * destroyed; when canSpawnCaveEntrance is set, it also spawns a Pit at the same coords.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.RegionObjects
{
	public class CorruptionPool: RegionObject
	{
		public SpriteRenderer indicatorSpriteRenderer;
		public bool canSpawnCaveEntrance;
		public int crystalIndex { get; set;  }

		public void Init(int crystalIndex)
		{
			this.crystalIndex = crystalIndex;
			indicatorSpriteRenderer.sprite = RegionViewController.I.GetBeastBuffSprite(RegionViewController.I.stats.beastBuffs[crystalIndex].type);
		}

		public override async Task OnAvatarEnter(Region region)
		{
			await base.OnAvatarEnter(region);
			RegionStats.BeastBuff buff = region.stats.beastBuffs[crystalIndex];
			// This flag means onUpdateBuff fires for discovery only the first time, whether the
			// pool was seen or stepped on.
			if (!buff.wasDiscovered)
			{
				buff.wasDiscovered = true;
				region.stats.onUpdateBuff?.Invoke(buff);
			}
		}

		public override async Task OnBecomeVisible(Region region)
		{
			// Becoming visible counts as discovery, so it runs the same path as an avatar
			// entering.
			await OnAvatarEnter(region); // on discovered
		}

		public async Task OnDestroyedByCompanion(Region region)
		{
			await region.DestroyObject(this);
			RegionStats.BeastBuff buff = region.stats.beastBuffs[crystalIndex];
			buff.wasDestroyed = true;
			region.stats.onUpdateBuff?.Invoke(buff);
			if (canSpawnCaveEntrance)
			{
				// If the biome has no Pit prefab, the buff stays destroyed and only an error is
				// logged.
				if (RegionViewController.I.objectPrefabs.TryGetValue(RegionObjectType.Pit, out RegionObject prefab))
				{
					region.SpawnObject(prefab, coords);
				}
				else
				{
					Debug.LogError("Cannot spawn pit! Biome does not have a prefab of type Pit");
				}
			}
		}
	}
}
