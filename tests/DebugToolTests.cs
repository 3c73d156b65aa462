// The debug tools: the debug key opens the view, each tool runs from its button and popups.
using System.Linq;
using BeastBreaker.DebugTools;
using BeastBreaker.Expedition;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DebugToolTests
    {
        static readonly string[] Tools = { "Freeze Beast", "Reactivate Companion", "Reveal Map", "Set Materials", "Switch Companion" };

        static TrackingScene Open()
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            scene.Run("debug");
            return scene;
        }

        static DebugToolViewController[] Views() => Object.FindObjectsByType<DebugToolViewController>(FindObjectsSortMode.None);

        [Fact]
        public void DebugKeyOpensTheViewOnceWithTheFiveToolsAndClosesIt()
        {
            var scene = Open();
            var view = Assert.Single(Views());
            Assert.Equal(Tools, view.currentTools.Select(t => t.name));
            Assert.Contains("Buttons: Alchemilla, Poppy, Jonquil, " + string.Join(", ", Tools), scene.Screen());

            scene.Run("debug");
            Assert.Empty(Views());
            Assert.DoesNotContain("Freeze Beast", scene.Screen());

            scene.Run("debug");
            Assert.Same(view, Assert.Single(Views()));
            Assert.Equal(Tools.Length, view.currentTools.Count);
        }

        [Fact]
        public void FreezeBeastStopsTheBeastAndUnfreezeLetsItMove()
        {
            var scene = Open();
            var beast = scene.rvc.beast;
            Assert.True(scene.Press("Freeze Beast"));
            scene.Run("press Choice 1");
            Assert.True(beast.isFrozen);
            Assert.Contains("<color=yellow>Beast frozen!</color>", scene.log);

            var start = beast.coords;
            scene.Run("go 2 0 -2");
            Assert.Equal(new Vector3Int(2, 0, -2), scene.rvc.avatarCoords);
            Assert.Equal(start, beast.coords);

            scene.Run("press Freeze Beast");
            scene.Run("press Choice 2");
            Assert.False(beast.isFrozen);
            scene.Run("go 2 -1 -1");
            Assert.NotEqual(start, beast.coords);
        }

        [Fact]
        public void ReactivateCompanionMakesTheUsedCompanionUsableInTheMenu()
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            scene.Run("press Poppy");
            scene.Run("go 2 0 -2");
            Assert.Contains("Poppy (used)", scene.Screen());

            scene.Run("debug");
            scene.Run("press Reactivate Companion");
            Assert.Contains("Choice x3", scene.Screen());
            scene.Run("press Choice 2");
            Assert.DoesNotContain("(used)", scene.Screen());
            Assert.True(scene.Press("Poppy"));
        }

        [Fact]
        public void RevealMapMakesEveryCellVisible()
        {
            var scene = Open();
            Assert.Contains(scene.rvc.region.allCells, c => !c.isVisible);
            scene.Run("press Reveal Map");
            Assert.All(scene.rvc.region.allCells, c => Assert.True(c.isVisible));
            Assert.DoesNotContain(scene.Screen().Split('\n'), l => l.StartsWith("z") && l.Contains('?'));
        }

        [Fact]
        public void SetMaterialsReplacesTheAmountWithTheEnteredNumberOnly()
        {
            var scene = Open();
            scene.Run("go 2 0 -2");
            Assert.Equal(1, scene.rvc.region.stats.materials.amount);

            scene.Run("press Set Materials");
            scene.Run("type lots");
            scene.Run("confirm");
            Assert.Contains("Warning: Debug value \"lots\" is not a whole number", scene.log);
            Assert.True(Views()[0].isValuePopupOpen);

            scene.Run("type 7");
            scene.Run("press ConfirmValue");
            Assert.False(Views()[0].isValuePopupOpen);
            Assert.Equal(7, scene.rvc.region.stats.materials.amount);
            Assert.Contains("Materials: 7", scene.Screen());
        }

        [Fact]
        public void SwitchCompanionPutsALoadedCompanionInTheSlotAndRebuildsTheMenu()
        {
            var scene = Open();
            scene.Run("press Switch Companion");
            scene.Run("press Choice 3");
            Assert.Equal(10, scene.PressableButtons().Count(b => b.name == "Choice"));
            scene.Run("press Choice 5");

            Assert.Equal(new[] { "Alchemilla", "Poppy", "Granny" }, scene.rvc.chosenCompanions.Select(c => c.displayName));
            Assert.Contains("Buttons: Alchemilla, Poppy, Granny", scene.Screen());
        }
    }
}
