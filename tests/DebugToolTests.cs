// The debug tools: the debug key opens the view, each tool runs from its button and popups.
using System.Linq;
using BeastBreaker.DebugTools;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DebugToolTests
    {
        /// <summary>
        /// Starts a plain scene without autosave, runs the given commands and then presses the
        /// debug key, so the tools view is open on return.
        /// </summary>
        static TrackingScene Open(params string[] commands)
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            foreach (var c in commands.Append("debug")) scene.Run(c);
            return scene;
        }

        /// <summary>
        /// FindObjectsByType skips inactive objects by default, so this returns only views that are
        /// currently shown.
        /// </summary>
        static DebugToolViewController[] Views() => Object.FindObjectsByType<DebugToolViewController>(FindObjectsSortMode.None);

        [Fact]
        public void DebugKeyOpensTheViewOnceWithTheFiveToolsAndClosesIt()
        {
            var scene = Open();
            // The five tool buttons follow the three companion buttons.
            var view = Assert.Single(Views());
            Assert.Contains("Buttons: Alchemilla, Poppy, Jonquil, Freeze Beast, Reactivate Companion, Reveal Map, Set Materials, Switch Companion\n", scene.Screen());
            // After a second press the view is gone from the active objects. A third press shows
            // the same instance again, so the view is hidden and reused rather than rebuilt.
            scene.Run("debug");
            Assert.Empty(Views());
            Assert.DoesNotContain("Freeze Beast", scene.Screen());
            scene.Run("debug");
            Assert.Same(view, Assert.Single(Views()));
        }

        [Fact]
        public void FreezeBeastStopsTheBeastAndUnfreezeLetsItMove()
        {
            var scene = Open();
            var beast = scene.rvc.beast;
            var start = beast.coords;
            scene.Run("press Freeze Beast");
            // Choice 1 freezes the beast, so a party move leaves it in place; Choice 2 lets it
            // move again.
            scene.Run("press Choice 1");
            scene.Run("go 2 0 -2");
            Assert.Equal(start, beast.coords);

            scene.Run("press Freeze Beast");
            scene.Run("press Choice 2");
            scene.Run("go 2 -1 -1");
            Assert.NotEqual(start, beast.coords);
        }

        [Fact]
        public void ReactivateCompanionMakesTheUsedCompanionUsableInTheMenu()
        {
            // Poppy is used at (2,0,-2) before the tools are opened.
            var scene = Open("press Poppy", "go 2 0 -2");
            Assert.Contains("Poppy (used)", scene.Screen());
            scene.Run("press Reactivate Companion");
            // Choice 2 clears the used state, and no button keeps the "(used)" label.
            scene.Run("press Choice 2");
            Assert.DoesNotContain("(used)", scene.Screen());
        }

        [Fact]
        public void RevealMapMakesEveryCellVisible()
        {
            var scene = Open();
            scene.Run("press Reveal Map");
            Assert.All(scene.rvc.region.allCells, c => Assert.True(c.isVisible));
        }

        [Fact]
        public void SetMaterialsReplacesTheAmountWithTheEnteredNumberOnly()
        {
            // The party moves to (-1,2,-1) before the tools are opened.
            var scene = Open("go -1 2 -1");
            scene.Run("press Set Materials");
            scene.Run("type lots");
            // A non-number is rejected with a warning, and the value popup stays open for another
            // entry.
            scene.Run("confirm");
            Assert.Contains("Warning: Debug value \"lots\" is not a whole number", scene.log);
            Assert.True(Views()[0].isValuePopupOpen);

            // A whole number replaces the materials amount.
            scene.Run("type 7");
            scene.Run("press ConfirmValue");
            Assert.Contains("Materials: 7 |", scene.Screen());
        }

        [Fact]
        public void SwitchCompanionPutsAUsableCompanionInTheSlotAndTheMapStillMoves()
        {
            var scene = Open();
            // The map is revealed first so the later Tempest target and move are available.
            scene.Run("press Reveal Map");
            scene.Run("press Switch Companion");
            // Choice 2 then Choice 9 put Tempest into the middle slot in place of Poppy.
            scene.Run("press Choice 2");
            scene.Run("press Choice 9");
            Assert.Contains("Buttons: Alchemilla, Tempest, Jonquil", scene.Screen());

            // After the debug view closes, Tempest on (0,0,0) destroys the pool, and normal
            // movement still works afterwards.
            scene.Run("debug");
            scene.Run("press Tempest");
            scene.Run("go 0 0 0");
            Assert.Contains("Stamp: Pool destroyed!", scene.log);
            Assert.Contains("O Pit (0,0,0)", scene.Screen());
            Assert.Contains("Buttons: Alchemilla, Tempest (used), Jonquil", scene.Screen());
            scene.Run("go 2 0 -2");
            Assert.Contains("party @ (2,0,-2)", scene.Screen());
        }
    }
}
