/*
 * Builds the fixed region for tutorial 1. It places four materials, two obstacles, a settlement
 * and the beast at set coordinates, and marks every cell as always visible. Prefab assignments and
 * visibility changes are all started first and then awaited together, and objects are spawned only
 * after both groups finish.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Expedition.Tutorials
{
    public class Tutorial1Generator : MonoBehaviour, IRegionGenerator
    {
        public async Task<Region> Generate(int seed)
        {
            Region region = new Region(2);

            List<Task> setPrefabTasks = new List<Task>();
            // Given null coordinates, it picks a random cell the prefab accepts; if no cell is
            // found it logs a warning and adds no task.
            void SpawnObj(RegionObjectType type, Vector3Int? coords)
            {
                RegionObject objectPrefab = VoSingleton<RegionViewController>.I.objectPrefabs[type];
                RegionCell cell = coords.HasValue ? region.GetCell(coords.Value) :
                    region.allCells.PickRandom(c => objectPrefab.IsValidCell(c, region));

                if (cell == null)
                {
                    Debug.LogWarning($"Couldn't spawn {objectPrefab.name}!");
                    return;
                }

                setPrefabTasks.Add(region.SetObjectPrefab(objectPrefab, cell.coords));
            }

            SpawnObj(RegionObjectType.Material1, new Vector3Int(0, 2, -2));
            SpawnObj(RegionObjectType.Material1, new Vector3Int(0, -2, 2));
            SpawnObj(RegionObjectType.Material1, new Vector3Int(1, -2, 1));
            SpawnObj(RegionObjectType.Material1, new Vector3Int(2, 0, -2));
            SpawnObj(RegionObjectType.Obstacle, new Vector3Int(1, 0, -1));
            SpawnObj(RegionObjectType.Obstacle, new Vector3Int(1, -1, 0));

            SpawnObj(RegionObjectType.Settlement, new Vector3Int(2, -1, -1));
            // This is the first entry of the controller's beast path.
            SpawnObj(RegionObjectType.Beast, new Vector3Int(-2, 1, 1));

            List<Task> setVisibleTasks = new List<Task>();
            foreach (RegionCell cell in region.allCells)
            {
                cell.alwaysVisible = true;
                setVisibleTasks.Add(cell.SetVisible(true));
            }
            
            // Every task is already running, so these awaits only wait for them to finish before
            // objects are spawned.
            await Task.WhenAll(setPrefabTasks);
            await Task.WhenAll(setVisibleTasks);

            await region.SpawnAllObjects();
            return region;
        }
    }
}
