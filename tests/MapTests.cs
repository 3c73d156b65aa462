// Map jobs and rules.
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using Host;
using UnityEngine;
using Xunit;
using Ty = BeastBreaker.Expedition.RegionObjectType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{    public class MapTests
    {
        /// <summary>
        /// Settlement cell where the party starts on the plain map.
        /// </summary>
        static readonly Vector3Int Home = new(0, 3, -3);
        /// <summary>
        /// Autosave is skipped unless a test asks for it.
        /// </summary>
        static TrackingScene S(bool skip = true) => TrackingScene.Start("plain", skipAutosave: skip);
        static RegionCellView V(TrackingScene s, RegionCell c) => s.rvc.view.GetViewForCell(c);
        /// <summary>
        /// Checks only the object's own active flag, not its parents'.
        /// </summary>
        static bool On(Component c) => c.gameObject.activeSelf;
        /// <summary>
        /// True if the text appears in any log line or on the current screen.
        /// </summary>
        static bool Has(TrackingScene s, string t) => s.log.Any(l => l.Contains(t)) || s.Screen().Contains(t);
        static bool Seen(TrackingScene s, int x, int y, int z) => s.rvc.region.GetCell(new(x, y, z)).isVisible;
        /// <summary>
        /// Takes the first settlement, if there is one, and requires every other cell to either
        /// hold a path-blocking object or be reachable from it. With no settlement the check passes
        /// trivially.
        /// </summary>
        static bool Reach(Region r) => r.GetAllCellsWithObject(Ty.Settlement).Take(1).All(a => r.allCells.All(c => c == a || (c.regionObject?.blocksPath ?? false) || r.GetPath(a, c) != null));

        [Theory, InlineData(false), InlineData(true)]
        public void Starting(bool skip)
        {
            // Any autosave log line moves the camera away. The centring check below can then hold
            // only if the camera is placed after that line.
            TrackingScene.Echo = l => { if (l.Contains("utosave")) Camera.main.transform.position = new Vector3(5, 5, -10); };
            TrackingScene s;
            // The hook is cleared even if start-up throws, so later tests do not inherit it.
            try { s = S(skip); } finally { TrackingScene.Echo = null; }
            // Cells within distance 1 of the settlement, the only ones that start explored.
            var ring = s.rvc.region.GetCellsInRange(Home, 1);
            Assert.StartsWith(skip ? "Skipping tracking autosave" : "Autosaved tracking", s.log[0]);
            Assert.True(s.log.Any(l => l.StartsWith("Sound: start event:/Music/Tracking ")) && s.log.Any(l => l.StartsWith("Sound: start event:/Ambience/Plains ")));
            Assert.True(Has(s, "Name: Thornback") && Has(s, "Turns: 1 | Materials: 0 | Crystals: 0/3 | Recon: 0/1 ")
                && Has(s, "PoolEntry: ??? | PoolEntry: ??? | PoolEntry: ???\n") && Has(s, "Buttons: Alchemilla, Poppy, Jonquil\n"));
            // The camera is centred in x and y on the (0,0,0) cell; z is ignored.
            var (c, cam) = (s.CellView(0, 0, 0).transform.position, s.rvc.regionCamera.transform.position);
            Assert.Equal((c.x, c.y), (cam.x, cam.y));
            // Every cell view is active, and its unexplored overlay is hidden exactly for the ring
            // around the settlement.
            Assert.All(s.rvc.region.allCells, c => Assert.True(V(s, c).gameObject.activeInHierarchy && On(V(s, c).unexplored) != ring.Contains(c)));
        }

        [Fact]
        public void GeneratingRetryingAndThrowing()
        {
            // Object types in cell order, with null for empty cells, so two layouts compare as
            // strings.
            string Layout(Region x) => string.Join(";", x.allCells.Select(c => c.regionObject?.type));
            // Two scenes built from the same seed must produce the same layout, and that layout
            // must be reachable.
            var (first, s) = (Layout(S().rvc.region), S());
            Assert.True(first == Layout(s.rvc.region) && Reach(s.rvc.region));
            var objects = GameAssets.Prefabs["prefab/generator/default"].GetComponent<DefaultRegionGenerator>().objects;
            // Every configured object count falls within its range, and at least one ranged object
            // reaches its maximum.
            foreach (var o in objects) Assert.InRange(s.rvc.region.GetObjectCount(o.type), o.minCount, o.maxCount);
            Assert.Contains(objects, o => o.minCount < o.maxCount && s.rvc.region.GetObjectCount(o.type) == o.maxCount);
            // A bare generator with grid size 1 and one entry each for settlement, beast and pool,
            // plus three obstacles, all keeping their default counts.
            var gen = new GameObject().AddComponent<DefaultRegionGenerator>();
            var types = new[] { Ty.Settlement, Ty.Beast, Ty.CorruptionPool, Ty.Obstacle, Ty.Obstacle, Ty.Obstacle };
            (gen.gridSize, gen.objects) = (1, types.Select(t => new DefaultRegionGenerator.GenerateObject { type = t }).ToList());
            Assert.True(Reach(gen.Generate(2).Result)); // seed 2 retries after both checks
            // Requiring three of the first obstacle entry makes every attempt fail. Generate
            // returns a task, so the error arrives wrapped in Exception.InnerException.
            gen.objects[3].maxCount = gen.objects[3].minCount = 3;
            Assert.Equal("Could not generate region after 50 attempts", gen.Generate(0).Exception.InnerException.Message);
            // The retries log why a layout was rejected, for both the settlement and the beast.
            Assert.True(Has(s, "Settlement can't reach") && Has(s, "Beast can't reach"));
            TrackingScene.Echo = l => // a first region without a beast makes the scene retry; its tutorial starts once
            {
                // Skipping autosave sets the beast count to 0, so the first region has no beast.
                // The failure line then sets it back to 1 for the retry.
                var beast = GameAssets.Prefabs["prefab/generator/default"].GetComponent<DefaultRegionGenerator>().objects[1];
                if (l.StartsWith("Skipping tracking") || l.StartsWith("Map generation failed")) beast.minCount = beast.maxCount = l[0] == 'S' ? 0 : 1;
            };
            try { s = TrackingScene.Start("conditions", skipAutosave: true); } finally { TrackingScene.Echo = null; }
            Assert.True(Has(s, "Map generation failed. Retrying") && s.rvc.beast != null && Has(s, "Name: Thornback"));
            // Despite the retry, the tutorial's first phase is logged exactly once.
            Assert.Single(s.log, "Tutorial ConditionsTutorialTrackingController: phase 1 of 2");
        }

        [Fact]
        public void Moving()
        {
            var s = S();
            s.Run("go 0 4 -4");
            // Captured after the first go; the party is still home, so this is the starting
            // explored ring, plus the fog of (0,2,-2).
            var (before, fog, walked) = (s.rvc.region.GetCellsInRange(Home, 1), s.CellView(0, 2, -2).fogOfWar, new List<(Vector3Int, float)>());
            // Records the party's cell and that fog's alpha at the end of every frame of the walk.
            System.Action f = () => walked.Add((s.rvc.party.currentCell.coords, fog.color.a));
            EngineLoop.onEndFrame += f;
            s.Run("go 1 4 -5");
            EngineLoop.onEndFrame -= f;
            // The fog fades through values between 0 and 0.6 and ends at 0.6.
            Assert.True(s.rvc.stats.turns.amount == 2 && Has(s, "BlockedThicket") && walked.Any(w => w.Item2 is > 0f and < 0.6f) && fog.color.a == 0.6f);
            // The walk passes Home, then (1,3,-4), then (1,4,-5).
            Assert.Equal(new Vector3Int[] { Home, new(1, 3, -4), new(1, 4, -5) }, walked.Select(w => w.Item1).Distinct());
            var after = s.rvc.region.GetCellsInRange(s.rvc.avatarCoords, 1);
            // A cell stays unexplored only if it lies outside both rings. It is clear of fog and
            // visible only if it is in the current ring or is Home.
            Assert.All(s.rvc.region.allCells, c => Assert.Equal((!after.Contains(c) && !before.Contains(c), after.Contains(c) || c.coords == Home),
                (On(V(s, c).unexplored), !On(V(s, c).fogOfWar) && c.isVisible)));
            walked.Clear();
            EngineLoop.onEndFrame += f;
            s.Run("go -4 -1 5"); // ten steps by the shortest route
            EngineLoop.onEndFrame -= f;
            // Ten steps visit 11 distinct cells, counting the start.
            Assert.Equal(11, walked.Select(w => w.Item1).Distinct().Count());
        }

        [Fact]
        public void Hovering()
        {
            var s = S();
            // Empty, unexplored and object cells each give their own tile-info name. The highlight
            // follows the cursor each time.
            foreach (var (c, text) in new[] { ("0 0 0", "Unexplored"), ("1 2 -3", "Empty"), ("0 4 -4", "Thicket | Description: Blocks the way.") })
            {
                s.Run("hover " + c);
                Assert.True(Has(s, "[TileInfo] Name: " + text) && s.rvc.tileHighlight.transform.position == s.rvc.cursor.transform.position);
            }
            // The picture still belongs to the last hovered cell, the thicket.
            Assert.StartsWith("sprite/Thicket/", s.rvc.tileInfoView.transform.Find("Sprite").GetComponent<UnityEngine.UI.Image>().sprite.name);
            // Hovering (6,-6,0) removes the tile info and hides the highlight.
            s.Run("hover 6 -6 0");
            Assert.False(Has(s, "[TileInfo]") || s.rvc.tileHighlight.activeSelf);
            s = TrackingScene.Start("rescue", skipAutosave: true);
            s.Run("go -1 0 1"); // the character at (-2,0,2) comes into sight
            s.rvc.cursor.transform.position = s.CellView(-2, 0, 2).transform.position;
            EngineLoop.RunFrame(); // its sprite is still loading when the cursor leaves the map
            s.Run("hover 6 -6 0");
            // The late sprite must not switch the image back on.
            Assert.False(s.rvc.tileInfoView.transform.Find("Sprite").GetComponent<UnityEngine.UI.Image>().enabled);
        }

        [Fact]
        public void ObjectsOnEntry()
        {
            var s = S();
            // Entering (1,0,-1) logs a discovery.
            s.Run("go 1 0 -1");
            Assert.True(Has(s, ": discovered"));
            s.Run("go -1 4 -3");
            // The watchtower reveals distant cells such as (-1,-1,2), but not (-1,-2,3). Stepping
            // off it loses that sight again.
            Assert.True(Has(s, "ClimbTower") && Has(s, "InTower=1") && Seen(s, -1, 1, 0) && Seen(s, -1, -1, 2) && !Seen(s, -1, -2, 3));
            s.Run("go -1 3 -2");
            Assert.True(Has(s, "InTower=0") && !Seen(s, -1, 1, 0));
            s.Run("go -1 2 -1");
            // The material is collected and its object disappears from the screen.
            Assert.True(Has(s, "+1 materials!") && s.rvc.stats.materials.amount == 1 && !Has(s, "Material1 (-1,2,-1)"));
            s.Run("go 0 3 -3");
            var beast = s.rvc.beast.coords;
            // Entering the settlement opens its shop. Closing it with Back lets the beast move,
            // and re-entering opens the shop again.
            Assert.True(Has(s, "InSettlement=1") && Has(s, "Buttons: Back"));
            s.Run("press Back");
            Assert.NotEqual(beast, s.rvc.beast.coords);
            s.Run("go 0 3 -3");
            Assert.True(Has(s, "Buttons: Back"));
        }

        [Fact]
        public void RandomSprites()
        {
            var all = S().rvc.region.allCells.Select(c => c.regionObject).OfType<Obstacle>().ToList();
            foreach (var o in all)
            {
                var (v, f) = (o.visibleSprite.GetComponent<RandomSprite>(), o.fogSprite.GetComponent<RandomSprite>());
                // The fog sprite copies the visible sprite's index, flip and hide choices, and
                // flipX follows doFlip. Only Obstacle2 is hidden. The sprite name comes from the
                // display name and index 0 or 1, giving "a" or "b".
                Assert.Equal((v.pickedSpriteIndex, v.doFlip, v.doHide, v.doFlip, o.type == Ty.Obstacle2, v.doHide ? "blank" : $"sprite/{o.displayName}/{"ab"[v.pickedSpriteIndex]}"),
                    (f.pickedSpriteIndex, f.doFlip, f.doHide, o.visibleSprite.flipX, v.doHide, o.visibleSprite.sprite.name));
            }
            // Across all obstacles, only 5 or 6 sprite-and-flip combinations occur.
            Assert.InRange(all.Select(o => (o.visibleSprite.sprite, o.visibleSprite.flipX)).Distinct().Count(), 5, 6);
        }

        [Fact]
        public void RegionRules()
        {
            var (p, r) = (S().rvc.objectPrefabs, new Region(2));
            // A size-2 region whose ring around the centre alternates obstacle and spawn site in
            // neighborDirs order.
            for (int i = 0; i < 6; i++) r.SetObjectPrefab(p[i % 2 == 0 ? Ty.Obstacle : Ty.SpawnSite], Region.neighborDirs[i]);
            var (a, b) = (r.GetCell(new(2, -2, 0)), r.GetCell(Vector3Int.zero));
            // Without extra arguments, the path from corner (2,-2,0) to the centre runs through
            // (1,-1,0): 3 cells.
            Assert.Equal(new[] { a, r.GetCell(new(1, -1, 0)), b }, r.GetPath(a, b));
            // With an Obstacle predicate and SpawnSite given, the path grows to 4 cells; with a
            // null predicate and the same type, there is no path.
            Assert.Equal(4, r.GetPath(a, b, o => o is Obstacle, typeof(SpawnSite)).Count);
            Assert.Null(r.GetPath(a, b, null, typeof(SpawnSite)));
            // The corner has 3 in-grid neighbours, so there are 4 cells within range 1 counting
            // itself. The centre to (2,-1,-1) has distance max(2,1,1) = 2.
            Assert.Equal((4, 2), (r.GetCellsInRange(a.coords, 1).Count, r.GetDistance(b.coords, new(2, -1, -1))));
            // The closest of the two types from the corner is a spawn site, and with no beast
            // placed the search returns null.
            Assert.True(r.GetClosestObject(a.coords, Ty.Obstacle, Ty.SpawnSite).type == Ty.SpawnSite && r.GetClosestObject(a.coords, Ty.Beast) == null);
        }
    }
}
