// Pad and keyboard navigation between the map cursor and the side panels, and the ritual location.
using System.Linq;
using BeastBreaker.Expedition;
using GalnefenInputUtility;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NavigationTests
    {
        [Fact]
        public void PadCursorShowsOverTheMapWithinTheRegionExtentsAndHidesForAMouse()
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            var (rvc, cursor) = (scene.rvc, scene.rvc.cursor);
            int size = rvc.region.size;
            Assert.True(cursor.isEnabled);
            scene.Run("stick 0 100");
            // Pushing the stick up stops the cursor at the height of the row one step beyond the
            // region's size; pushing down does the same at the bottom. The 3 is the decimal
            // precision of the comparison.
            Assert.Equal(rvc.view.CoordsToWorld(new Vector3Int(0, size + 1, -size - 1)).y, cursor.transform.position.y, 3);
            scene.Run("stick 0 -100");
            Assert.Equal(rvc.view.CoordsToWorld(new Vector3Int(0, -size - 1, size + 1)).y, cursor.transform.position.y, 3);

            scene.Run("hover -1 4 -3");
            Assert.Contains("[TileInfo] Name: Watchtower", scene.Screen());
            // The mouse flag is set only for one short wait and then restored. Meanwhile the pad
            // cursor hides and the tile info goes away.
            PlatformState.isUsingMouse = true;
            try { scene.Run("wait 0.1"); } finally { PlatformState.isUsingMouse = false; }
            Assert.False(cursor.gameObject.activeSelf);
            Assert.DoesNotContain("[TileInfo]", scene.Screen());
        }

        [Theory]
        [InlineData("stick -100 0", "Stats")]
        [InlineData("stick 100 0", "Beast")]
        [InlineData("left", "Stats")]
        [InlineData("right", "Beast")]
        public void APanelTakesFocusFromTheMapUntilNavigatedAway(string command, string panel)
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            var (rvc, start) = (scene.rvc, scene.rvc.avatarCoords);
            scene.Run(command);
            // A stick push also pins the cursor at the x of the edge cell (±size, ∓size, 0) on
            // that side; the arrow keys are not checked for this.
            int s = rvc.region.size * (panel == "Stats" ? -1 : 1);
            if (command.StartsWith("stick")) Assert.Equal(rvc.view.CoordsToWorld(new Vector3Int(s, -s, 0)).x, rvc.cursor.transform.position.x, 3);
            Assert.Contains($"Focus: {panel}", scene.Screen());
            // Pressing back toward the map keeps focus on the panel, and the hidden cursor ignores
            // go.
            scene.Run(panel == "Stats" ? "right" : "left");
            Assert.Contains($"Focus: {panel}", scene.Screen());
            Assert.False(rvc.cursor.gameObject.activeSelf);
            scene.Run("go 2 0 -2");
            Assert.Equal(start, rvc.avatarCoords);

            // Only cancel returns focus to the map, after which the cursor shows and go moves the
            // party again.
            scene.Run("cancel");
            Assert.DoesNotContain("Focus:", scene.Screen());
            Assert.True(rvc.cursor.gameObject.activeSelf);
            scene.Run("go 2 0 -2");
            Assert.Equal(new Vector3Int(2, 0, -2), rvc.avatarCoords);
        }

        [Fact]
        public void RitualLocationMarksACellWithoutSettlementObstacleOrPool()
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            var (rvc, ritual) = (scene.rvc, scene.rvc.ritualLocationViewController);
            var banned = new[] { RegionObjectType.Settlement, RegionObjectType.Obstacle, RegionObjectType.Obstacle2, RegionObjectType.CorruptionPool };

            // The Select is lazy, so the 100 spawns and their checks all run once, when Count
            // enumerates it.
            var picked = Enumerable.Range(0, 100).Select(_ =>
            {
                rvc.SpawnRitualLocation();
                // Each spawn leaves exactly one marker, placed on the position of a cell that
                // holds no banned object.
                var marker = Assert.Single(ritual.transform.Cast<Transform>());
                var cell = rvc.view.GetCellAtPoint(marker.position);
                Assert.True(cell.regionObject == null || !banned.Contains(cell.regionObject.type));
                Assert.Equal(scene.CellView(cell.coords.x, cell.coords.y, cell.coords.z).transform.position, marker.position);
                return cell;
            }).Distinct();
            // More than 20 distinct cells across 100 spawns shows the placement varies.
            Assert.True(picked.Count() > 20);
        }
    }
}
