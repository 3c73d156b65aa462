/*
 * Builds a fixed tutorial region from new Region(3). A local Add helper looks up each type's
 * prefab in RegionViewController.I.objectPrefabs and resolves a cell. It then queues
 * SetObjectPrefab on that cell without awaiting it. All queued placements are awaited together
 * before SpawnAllObjects runs. The seed is not used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Expedition;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Expedition.Tutorials
{
	public class Tutorial2Generator : MonoBehaviour, IRegionGenerator
	{
		public async Task<Region> Generate(int seed)
		{
			var region = new Region(3);

			var tasks = new List<Task>();

			// If coords is null, a random cell is picked where the prefab's IsValidCell passes. If
			// no cell is found, a warning is logged and the object is skipped; nothing is thrown.
			void Add(RegionObjectType type, Vector3Int? coords)
			{
				var objectPrefab = RegionViewController.I.objectPrefabs[type];
				RegionCell cell;
				if (coords != null) cell = region.GetCell(coords.Value);
				else cell = region.allCells.PickRandom(c => objectPrefab.IsValidCell(c, region));

				if (cell == null)
				{
					Debug.LogWarning($"Couldn't spawn {objectPrefab.name}!");
					return;
				}

				tasks.Add(region.SetObjectPrefab(objectPrefab, cell.coords));
			}

			// Each coordinate triple sums to zero, and no component goes beyond 3 in magnitude.
			// For example, (-2, -1, 3) gives -2 - 1 + 3 = 0.
			Add(RegionObjectType.Material1, new(-2, -1, 3));
			Add(RegionObjectType.Material1, new(-2, 0, 2));
			Add(RegionObjectType.Material1, new(-1, 3, -2));
			Add(RegionObjectType.Material1, new(2, -1, -1));
			Add(RegionObjectType.Material1, new(3, -3, 0));
			Add(RegionObjectType.Material2, new(0, 1, -1));
			Add(RegionObjectType.Material3, new(1, -1, 0));
			Add(RegionObjectType.Obstacle, new(-3, 3, 0));
			Add(RegionObjectType.Obstacle, new(-2, 1, 1));
			Add(RegionObjectType.Obstacle, new(1, -2, 1));
			Add(RegionObjectType.Obstacle, new(1, 2, -3));
			Add(RegionObjectType.Obstacle, new(2, 1, -3));
			Add(RegionObjectType.Obstacle, new(3, -1, -2));
			Add(RegionObjectType.Tower, new(0, -1, 1));
			Add(RegionObjectType.Tower, new(0, 2, -2));
			Add(RegionObjectType.CorruptionPool, new(-3, 2, 1));
			Add(RegionObjectType.CorruptionPool, new(1, -3, 2));
			Add(RegionObjectType.CorruptionPool, new(3, 0, -3));
			Add(RegionObjectType.Settlement, new(0, -3, 3));
			Add(RegionObjectType.Beast, new(1, 1, -2));

			// Every placement must finish before SpawnAllObjects runs.
			await Task.WhenAll(tasks);

			await region.SpawnAllObjects();

			return region;
		}
	}
}
