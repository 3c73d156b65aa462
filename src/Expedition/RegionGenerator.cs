/*
 * Builds a random region from a seed. Each configured object type is placed a random number of
 * times on random valid cells, and the layout is then checked for playability. Generate seeds
 * Unity's global random state once, and retries continue from that state without reseeding.
 * TryGenerating starts over with a fresh region in three cases: an object has no valid cell, a
 * passable cell can't be reached from the first settlement, or the first beast can't reach every
 * corruption pool. Once maxGenerationAttempts is reached it throws RegionGenerationException.
 * Objects are spawned only in a region that passes both checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.RegionObjects;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Expedition {
    /// <summary>
    /// Thrown only by TryGenerating, after the attempt limit is reached.
    /// </summary>
    class RegionGenerationException : Exception {
        public RegionGenerationException() { }
        public RegionGenerationException(string message) : base(message) { }
        public RegionGenerationException(string message, Exception inner) : base(message, inner) { }
    }
    
    public class DefaultRegionGenerator : MonoBehaviour, IRegionGenerator {
        [Serializable]
        public class GenerateObject {
            public RegionObjectType type;
            public int minCount = 1;
            public int maxCount = 1;
        }

        public List<GenerateObject> objects;
        public int gridSize = 5;

        /// <summary>
        /// The count starts at 0 and the throw happens at 50, so at most 50 regions are built.
        /// </summary>
        int maxGenerationAttempts = 50;

        public async Task<Region> Generate(int randomSeed) {
            UnityEngine.Random.InitState(randomSeed);
            return await TryGenerating();
        }

        async Task<Region> TryGenerating(int numAttempts = 0) {
            // Each retry recurses with numAttempts + 1 and awaits the result, so the whole chain
            // resolves to the first region that passes.
            if (numAttempts >= maxGenerationAttempts) { throw new RegionGenerationException($"Could not generate region after {numAttempts} attempts"); }

            var region = new Region(gridSize);

            var tasks = new List<Task>();
            foreach (var generateObject in objects) {
                var min = generateObject.minCount;
                var max = generateObject.maxCount;
                // The int overload excludes its upper bound, so one is added to make maxCount
                // reachable: minCount 1 and maxCount 3 give 1, 2 or 3.
                var quantity = UnityEngine.Random.Range(min, max + 1);
                for (var i = 0; i < quantity; i++) {
                    var objectViewPrefab = VoSingleton<RegionViewController>.I.objectPrefabs[generateObject.type];
                    // A null pick means no cell passed the prefab's IsValidCell, and a new attempt
                    // starts from an empty region.
                    var validCell = region.allCells.PickRandom(c => objectViewPrefab.IsValidCell(c, region));

                    if (validCell == null) {
                        Debug.LogWarning($"{numAttempts}: Couldn't spawn {objectViewPrefab.name}! Regenerating!");
                        return await TryGenerating(numAttempts + 1);
                    }

                    // Placements are started without awaiting and then awaited together below.
                    tasks.Add(region.SetObjectPrefab(objectViewPrefab, validCell.coords));
                }
            }

            await Task.WhenAll(tasks);

            // The path checks run only after every placement task finished, so they see the full
            // layout.
            if (!CanSettlementReachAllCells(region)) {
                Debug.LogWarning($"{numAttempts}: Settlement can't reach all cells! Regenerating!");
                return await TryGenerating(numAttempts + 1);
            }

            if (!CanBeastReachAllCrystals(region)) {
                Debug.LogWarning($"{numAttempts}: Beast can't reach all crystals! Regenerating!");
                return await TryGenerating(numAttempts + 1);
            }

            await region.SpawnAllObjects();

            return region;
        }

        bool CanSettlementReachAllCells(Region region) {
            var settlementCells = region.GetAllCellsWithObject(RegionObjectType.Settlement);
            if (settlementCells.Count == 0) {
                Debug.LogWarning($"No settlement!");
                // A missing settlement counts as passing, so it does not force regeneration.
                return true;
            }
            // Only the first settlement found is used as the start cell.
            var startCell = settlementCells[0];

            foreach (var cellA in region.allCells) {
                if (cellA == startCell) { continue; }
                // Cells whose object blocks paths or beast paths are skipped as destinations.
                if (cellA.regionObject != null && (cellA.regionObject.blocksPath || cellA.regionObject.blocksPathOfBeast)) { continue; }

                // Runs one path search per remaining cell and fails on the first cell without a
                // path.
                var path = region.GetPath(startCell, cellA);
                if (path == null) {
                    return false;
                }
            }
            return true;
        }

        bool CanBeastReachAllCrystals(Region region) {
            var beastCells = region.GetAllCellsWithObject(RegionObjectType.Beast);
            if (beastCells.Count == 0) {
                Debug.LogWarning($"No beast!");
                return true;
            }
            var startCell = beastCells[0];

            var checkCells = region.GetAllCellsWithObject(RegionObjectType.CorruptionPool);
            foreach (var cellB in checkCells) {
                // The extra type arguments are passed to GetPath for the beast check only; the
                // settlement check passes none.
                var path = region.GetPath(startCell, cellB, null, typeof(Settlement), typeof(SpawnSite), typeof(Character), typeof(Clue));

                if (path == null) {
                    return false;
                }
            }
            return true;
        }
    }
}
