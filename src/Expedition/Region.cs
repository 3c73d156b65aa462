/*
 * Models a hexagonal region as a dictionary of cells keyed by cube coordinates, where x+y+z is
 * always 0 and every cell lies within `size` steps of the origin. It answers range, distance,
 * nearest-object and path queries over those cells. Objects go through two phases: SetObjectPrefab
 * first stores prefabs on cells with no side effects, then SpawnAllObjects swaps each stored
 * prefab for an inactive instance and sets objectsSpawned. After that, SpawnObject, MoveObject and
 * DestroyObject change cells through RegionCell.SetObject, so listeners hear of each change.
 * GetPath runs an A* search over the same neighbour offsets the constructor uses to link cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Expedition
{
    public class Region
    {
        /// <summary>
        /// The six unit steps to adjacent hexes. Each sums to zero, so adding one to valid cube
        /// coordinates stays on the plane, and consecutive entries are themselves adjacent
        /// directions around the hex.
        /// </summary>
        public static Vector3Int[] neighborDirs = new Vector3Int[]
        {
            new Vector3Int(0, -1, 1),
            new Vector3Int(1, -1, 0),
            new Vector3Int(1, 0, -1),
            new Vector3Int(0, 1, -1),
            new Vector3Int(-1, 1, 0),
            new Vector3Int(-1, 0, 1)
        };
        public int size { get; }
        public RegionStats stats { get; }
        /// <summary>
        /// Builds a new list on every access, so loops over it walk a snapshot and each use scans
        /// the whole map again.
        /// </summary>
        public List<RegionCell> allCells => map.Values.ToList();
        /// <summary>
        /// Decides whether GetPath may enter a cell holding the given object; when one is supplied
        /// it replaces the object's blocksPath test.
        /// </summary>
        public delegate bool PathCellValidator(RegionObject obj);
        
        private readonly Dictionary<Vector3Int, RegionCell> map;
        /// <summary>
        /// False until SpawnAllObjects finishes. It only decides which spawn method logs an error;
        /// it blocks neither call.
        /// </summary>
        private bool objectsSpawned;
        
        public Region(int size)
        {
            this.size = size;
            stats = new();
            map = new();
            
            // A region of size n holds 3n(n+1)+1 cells: size 0 gives just the origin, size 2 gives
            // 19.
            List<Vector3Int> coordsAll = GetCoordsInRange(Vector3Int.zero, size);
            foreach(var coord in coordsAll)
            {
                RegionCell cell = new RegionCell(this, coord);
                map[coord] = cell;
            }
            
            // Setup neighbors
            foreach(var cell in allCells)
            {
                foreach(var dir in neighborDirs)
                {
                    RegionCell neighbor = GetCell(cell.coords + dir);
                    if (neighbor != null)
                    {
                        cell.neighbors.Add(neighbor);
                    }
                }
            }
        }
        public RegionCell GetCell(Vector3Int coords)
        {
            // Returns null for any coordinate outside the region, which the constructor and
            // GetPath use as the "no neighbour" signal.
            if (!map.ContainsKey(coords)) return null;
            return map[coords];
        }

        public int GetObjectCount(RegionObjectType type)
        {
            return GetAllObjectsOfType(type).Count;
        }

        public List<RegionObject> GetAllObjectsOfType(RegionObjectType type)
        {
            List<RegionCell> cells = allCells.Where(c => c.regionObject != null && c.regionObject.type == type).ToList();
            List<RegionObject> result = new();
            foreach (var cell in cells)
            {
                result.Add(cell.regionObject);
            }
            return result;
        }
        
        public List<RegionCell> GetAllCellsWithObject(RegionObjectType type)
        {
            return allCells.Where(c => c.regionObject != null && c.regionObject.type == type).ToList();
        }
        
        public bool IsObjectInRange(Vector3Int center, int distance, RegionObjectType objectType)
        {
            return GetCellsInRange(center, distance).Any(c => c.regionObject != null && c.regionObject.type == objectType);
        }
        
        /// <summary>
        /// Keeps the matching cell with the smallest hex distance. Because the comparison is
        /// strict, ties keep the first cell met in dictionary order; no match, or an empty type
        /// list, returns null.
        /// </summary>
        public RegionObject GetClosestObject(Vector3Int center, params RegionObjectType[] types)
        {
            var allMatching = allCells.Where(c => c.regionObject != null && types.Contains(c.regionObject.type)).ToList();
            int minDistance = int.MaxValue;
            RegionObject closestObj = null;
            foreach (var cell in allMatching)
            {
                int distance = GetDistance(cell.coords, center);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestObj = cell.regionObject;
                }
            }
            return closestObj;
        }

        public List<RegionCell> GetCellsInRange(Vector3Int center, int distance)
        {
            List<RegionCell> result = new();
            // These coordinates are already filtered to the region, so GetCell never returns null
            // here; empty and occupied cells are both returned.
            var coords = GetCoordsInRange(center, distance);
            foreach (var coord in coords)
            {
                result.Add(GetCell(coord));
            }
            return result;
        }
        public List<Vector3Int> GetCoordsInRange(Vector3Int center, int distance)
        {
            List<Vector3Int> result = new();
            // Brute-forces the (2d+1)^3 offset cube and keeps only offsets summing to zero, which
            // are exactly the hexes within d steps. For example, d = 1 yields the centre plus its
            // six neighbours, minus any that fall outside the region.
            for (int dx = -distance; dx <= distance; dx++)
            {
                for (int dy = -distance; dy <= distance; dy++)
                {
                    for (int dz = -distance; dz <= distance; dz++)
                    {
                        if (dx + dy + dz == 0) // Valid cell - sum is 0
                        {
                            Vector3Int newCoords = center + new Vector3Int(dx, dy, dz);
                            if (IsValidCoords(newCoords)) result.Add(newCoords);
                        }
                    }
                }
            }
            return result;
        }

        public int GetDistance(Vector3Int coords1, Vector3Int coords2)
        {
            // Hex distance in cube coordinates is the largest axis difference: from (0,0,0) to
            // (2,-1,-1) it is max(2,1,1) = 2.
            return Mathf.Max(Mathf.Abs(coords1.x - coords2.x), Mathf.Abs(coords1.y - coords2.y), Mathf.Abs(coords1.z - coords2.z));
        }

        public bool IsValidCoords(Vector3Int coords)
        {
            // Rejects off-plane points first; the per-axis bounds then cut the plane into a
            // hexagon of radius size.
            if (coords.x + coords.y + coords.z != 0) return false;
            if (coords.x < -this.size || coords.x > this.size) return false;
            if (coords.y < -this.size || coords.y > this.size) return false;
            if (coords.z < -this.size || coords.z > this.size) return false;
            return true;
        }
        
        public RegionObject SpawnObject(RegionObject prefab, Vector3Int coords)
        {
            // Only logs; the object is still created, deactivated and placed.
            if (!objectsSpawned) Debug.LogError($"Trying to spawn object during setup! Use {nameof(SetObjectPrefab)} instead.");
            RegionObject newObj = UnityEngine.Object.Instantiate(prefab);
            newObj.gameObject.SetActive(false);
            RegionCell cell = GetCell(coords);
            // Placement is not awaited here, so callers can't rely on the object being on its cell
            // when this returns.
            AsyncUtils.FireAndForget(() => cell.SetObject(newObj));
            return newObj;
        }
        
        /// <summary>
        /// Put in an object during setup. 
        /// </summary>
        public async Task SetObjectPrefab(RegionObject prefab, Vector3Int coords)
        {
            if (objectsSpawned) Debug.LogError($"Trying to set object prefab after they have all been spawned. Use {nameof(SpawnObject)} instead.");
            // With isPrefab set, the cell only records the reference: it neither writes coords
            // into the prefab nor raises visibility or object callbacks.
            await GetCell(coords).SetObject(prefab, true);
        } 
        
        public async Task SpawnAllObjects()
        {
            if (objectsSpawned) Debug.LogError("Objects already spawned!");
            List<Task> tasks = new();
            foreach (var cell in allCells)
            {
                if (cell.regionObject == null) continue;
                // Replaces the prefab a cell holds with an inactive copy; SetObject then writes
                // the copy's coords and raises the cell's callbacks. All cells run concurrently,
                // and objectsSpawned flips only after every one has finished.
                RegionObject newObj = UnityEngine.Object.Instantiate(cell.regionObject);
                newObj.gameObject.SetActive(false);
                tasks.Add(cell.SetObject(newObj));
            }

            await Task.WhenAll(tasks);
            objectsSpawned = true;
        }
        
        public async Task MoveObject(RegionObject obj, Vector3Int coords)
        {
            // Relies on obj.coords naming the cell the object occupies now. The old cell is
            // cleared before the new one is set, so listeners see the object leave and then
            // arrive.
            await GetCell(obj.coords).SetObject(null);
            await GetCell(coords).SetObject(obj);
        }
        
        public async Task DestroyObject(RegionObject obj)
        {
            await GetCell(obj.coords).SetObject(null);
            // The cell is emptied first, so it is already empty by the time OnDestroyed is
            // awaited.
            await obj.OnDestroyed(this);
        }
        
        /// <summary>
        /// The "avoid" param means what types to avoid when finding a path. 
        /// </summary>
        public List<RegionCell> GetPath(RegionCell start, RegionCell end, PathCellValidator validator = null, params Type[] avoidTypes)
        {
            // A* bookkeeping: g counts steps from start, f is g plus the heuristic, and parent
            // links each reached cell to the cell it was reached from. Closed cells are never
            // revisited.
            var closed = new HashSet<RegionCell>();
            var open = new HashSet<RegionCell>();
            var parent = new Dictionary<RegionCell, RegionCell>();
            var g = new Dictionary<RegionCell, float>();
            var f = new Dictionary<RegionCell, float>();
            
            open.Add(start);
            g[start] = 0;
            f[start] = GetHeuristicEstimate(start, end);

            int safety = 0;
            // Each pass expands one cell. The search does not stop on reaching end; it runs until
            // the open set empties or 100 expansions have run.
            while (open.Count > 0 && safety < 100)
            {
                safety++;
                float minF = float.MaxValue;
                RegionCell lowestFCell = null;
                // Linear scan for the lowest f; on ties the first cell enumerated wins.
                foreach (var cell in open)
                {
                    if (f[cell] < minF)
                    {
                        minF = f[cell];
                        lowestFCell = cell;
                    }
                }
                
                open.Remove(lowestFCell);
                closed.Add(lowestFCell);
                
                foreach (var dir in neighborDirs)
                {
                    var neighbor = GetCell(lowestFCell.coords + dir);
                    if (neighbor == null) continue;
                    // Only occupied cells are tested. If a validator is given it decides alone,
                    // otherwise blocksPath does; avoidTypes then rejects by exact runtime type, so
                    // subclasses of a listed type pass. The end cell gets the same tests, so an
                    // end holding a rejected object yields no path.
                    if (neighbor.regionObject != null)
                    {
                        if (validator != null)
                        {
                            if (!validator(neighbor.regionObject)) continue;
                        }
                        else
                        {
                            if (neighbor.regionObject.blocksPath) continue;
                        }

                        if (avoidTypes.Contains(neighbor.regionObject.GetType())) continue;
                    }

                    if (closed.Contains(neighbor)) continue;
                    
                    // Each step costs one, so shorter routes score lower and are preferred.
                    float tentativeG = g[lowestFCell] + 1f;
                    if (!open.Contains(neighbor))
                    {
                        open.Add(neighbor);
                    }
                    else if (tentativeG >= g[neighbor])
                    {
                        // A route that is no shorter to an already open cell keeps the old parent.
                        continue;
                    }
                    
                    // Runs both for a newly opened cell and for an open cell reached by a shorter
                    // route.
                    parent[neighbor] = lowestFCell;
                    g[neighbor] = tentativeG;
                    f[neighbor] = tentativeG + GetHeuristicEstimate(neighbor, end);
                }
                
            }

            if (safety >= 100) Debug.LogError("Got stuck in infinite loop in GetPath()");
            // No parent entry for end means the search never reached it.
            if (!parent.ContainsKey(end)) return null;
            
            List<RegionCell> final = new();
            RegionCell pos = end;
            // Walks parent links back from end to the start, which has no parent; reversing puts
            // start first and end last, e.g. [start, step, end] for a two-step route.
            while (pos != null)
            {
                final.Add(pos);
                if (parent.ContainsKey(pos))
                {
                    pos = parent[pos];
                }
                else
                {
                    pos = null;
                }
            }
            final.Reverse();
            return final;
        }
        /// <summary>
        /// Pixel distance; neighbouring cells are one unit apart, so it never overestimates the
        /// steps left.
        /// </summary>
        private float GetHeuristicEstimate(RegionCell a, RegionCell b)
        {
            return (a.GetPixelPosition() - b.GetPixelPosition()).magnitude;
        }
    }
}
