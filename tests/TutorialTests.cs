// The three tutorials, each played from the start to the fight it allows.
using System.Linq;
using BeastBreaker.Expedition;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays each tutorial scene from its start to the battle it allows, stepping through the
    /// phases with commands. At each step it checks the current dialogue line, the avatar's
    /// position, the "phase N of M" log lines and the state of the views. The scene field is set at
    /// the start of each test, and the Run, Line, At and Fight helpers all read it; xUnit creates a
    /// new instance for each test. Fight moves onto a cell, sneak-attacks, and asserts that a
    /// battle transition was logged.
    /// </summary>
    public class TutorialTests
    {
        /// <summary>
        /// Null until a test calls TrackingScene.Start, so the helpers cannot be used before that.
        /// </summary>
        TrackingScene scene;

        void Run(params string[] commands) { foreach (var c in commands) scene.Run(c); }
        /// <summary>
        /// This is empty when no dialogue is showing, which the conditions test checks with
        /// IsNullOrEmpty.
        /// </summary>
        string Line => scene.rvc.dialogueController.lineText.text;
        /// <summary>
        /// Compares against cube coordinates, whose three parts sum to zero, as in (2, -1, -1).
        /// </summary>
        bool At(int x, int y, int z) => scene.rvc.avatarCoords == new Vector3Int(x, y, z);

        void Fight(int x, int y, int z)
        {
            Run($"go {x} {y} {z}", "press SneakAttack");
            Assert.Contains("Scene transition: Battle", scene.log);
        }

        [Fact]
        public void Tutorial1TeachesBerriesReconAndCraftingThenAllowsTheFight()
        {
            scene = TrackingScene.Start("tutorial1", skipAutosave: true);
            var rvc = scene.rvc;
            // At the start the whole map is visible, but the beast is hidden and frozen, its stats
            // view is fully transparent and the companions are hidden.
            Assert.True(rvc.region.allCells.All(c => c.isVisible));
            Assert.False(rvc.beast.gameObject.activeSelf);
            Assert.True(rvc.beast.isFrozen);
            Assert.Equal(0, rvc.beastStatsView.GetComponent<CanvasGroup>().alpha);
            Assert.False(rvc.companions.gameObject.activeSelf);
            Assert.Equal("Alchemilla: Welcome! Let's gather food.", Line);
            Run("confirm");
            Assert.Contains("BerryPrompt: Move onto berries.", scene.Screen());

            Run("go 2 0 -2");
            Assert.Equal("Poppy: Berries! Pick up one more.", Line);
            // Picking up the second berry brings on the beast's introduction.
            Run("confirm", "go 1 1 -2", "go 0 2 -2");
            Assert.Equal("Jonquil: The beast! Learn about it.", Line);
            Assert.Equal(new Vector3Int(-2, 1, 1), rvc.beast.coords);
            Assert.True(rvc.beast.visibleSprite.flipX);
            // Both the stats view and the corruption pools view fade in to alpha 1 here.
            Assert.Equal((1f, 1f), (rvc.beastStatsView.GetComponent<CanvasGroup>().alpha, rvc.trackingCorruptionPoolsViewController.GetComponent<CanvasGroup>().alpha));

            Run("confirm");
            Assert.Contains("Tutorial TrackingTutorial1Controller: phase 2 of 4", scene.log);
            // In phase 2, recon is allowed only next to the beast, and the beast has moved to (-2,
            // 2, 0).
            Assert.True(rvc.onlyAllowAdjacentRecon);
            Assert.Equal(new Vector3Int(-2, 2, 0), rvc.beast.coords);
            Assert.Contains("ReconPrompt: Move next to the beast.", scene.Screen());
            Run("go 0 1 -1");
            Assert.Equal("Alchemilla: We learned something!", Line);
            Run("confirm");
            Assert.Contains("Tutorial TrackingTutorial1Controller: phase 3 of 4", scene.log);

            Run("go 0 0 0", "go 0 1 -1");
            Assert.Equal("Alchemilla: Not yet!", Line);
            // The move is refused, and the avatar ends at (2, -1, -1) rather than the cell it
            // asked for.
            Assert.True(At(2, -1, -1));

            // The confirm that closes a crafting dialogue must not craft the selected recipe.
            Run("confirm", "go 1 -2 1", "go 2 -1 -1");
            Assert.Equal("Poppy: Here we craft.", Line);
            Assert.Contains("CraftEssencePrompt: Craft an essence.", scene.Screen());
            Run("confirm");
            Assert.Equal("Poppy: Craft an essence.", Line);
            Assert.Null(rvc.stats.essence);
            // The first confirm only changes the line; no essence exists yet and 3 materials are
            // still on hand.
            Assert.Equal(3, (int)rvc.stats.materials);

            // The second confirm closes the dialogue, and Craft then makes the essence, which
            // moves the tutorial into phase 4.
            Run("confirm", "press Craft");
            Assert.Contains("Tutorial TrackingTutorial1Controller: phase 4 of 4", scene.log);
            Assert.Equal("Fire Essence", rvc.stats.essence.displayName);
            Assert.Equal("Jonquil: Ready. Let's fight!", Line);
            Assert.DoesNotContain("CraftEssencePrompt", scene.Screen());
            // Back leaves the crafting screen, and two moves lead toward the fight cell (-2, 1,
            // 1).
            Run("confirm", "press Back", "go 0 -1 1", "go -1 0 1");
            Fight(-2, 1, 1);
        }

        [Fact]
        public void Tutorial2RefusesShortMovesAndSendsThePartyBackUntilTheBeastFeeds()
        {
            scene = TrackingScene.Start("tutorial2", skipAutosave: true);
            var rvc = scene.rvc;
            Assert.False(rvc.companions.gameObject.activeSelf);
            Assert.Equal("Jonquil: Thick fog. Find the beast.", Line);

            Run("confirm", "go 0 -2 2");
            Assert.Equal("Jonquil: Go further from the village.", Line);
            // The refused move leaves the party at (0, -3, 3).
            Assert.True(At(0, -3, 3));

            Run("confirm", "go 2 -1 -1");
            Assert.Equal("Poppy: There it is!", Line);
            Run("confirm", "go 2 0 -2");
            Assert.Equal("Alchemilla: Too soon!", Line);
            // An early approach reveals nothing: every cell within range 1 of the target stays
            // hidden.
            Assert.True(rvc.region.GetCellsInRange(new Vector3Int(2, 0, -2), 1).All(c => !c.isVisible));

            Run("confirm");
            // Confirming sends the party back to (0, -3, 3) and starts phase 2.
            Assert.True(At(0, -3, 3));
            Assert.Contains("Tutorial TrackingTutorial2Controller: phase 2 of 2", scene.log);
            Assert.Equal("Alchemilla: It fed. Fight it now.", Line);
            Assert.Null(rvc.beast.fightBeastOverride);
            Run("confirm", "go 1 -1 0");
            // The fight now takes place on the same cell that was refused before.
            Fight(2, 0, -2);
        }

        [Fact]
        public void ConditionsTutorialRevealsWeaknessFirstAndHoldsTheFightUntilAPotion()
        {
            scene = TrackingScene.Start("conditions", skipAutosave: true);
            var rvc = scene.rvc;
            Assert.Equal(1, rvc.revealDeck.count);
            Assert.False(rvc.companions.gameObject.activeSelf);
            Assert.Equal("Alchemilla: Get close to learn its weakness.", Line);

            Run("confirm", "go 1 4 -5");
            Assert.Contains("Stamp: Learned Weakness!", scene.log);
            // Learning the first stat leaves the reveal deck count unchanged at 1.
            Assert.Equal(1, rvc.revealDeck.count);
            Assert.Equal("Alchemilla: Now we know its weakness!", Line);
            Run("confirm", "go 0 4 -4");
            Assert.Contains("Tutorial ConditionsTutorialTrackingController: phase 2 of 2", scene.log);
            Assert.Contains("Stamp: Learned Element!", scene.log);

            Run("go -1 4 -3");
            Assert.Equal("Alchemilla: Craft a potion first.", Line);
            // The approach is refused until a potion exists, and the avatar is placed back at (0,
            // -3, 3).
            Assert.True(At(0, -3, 3));
            Run("confirm");
            Assert.Equal("Poppy: A potion can use that.", Line);
            Run("confirm");
            Assert.Contains("CraftPrompt: Craft a potion.", scene.Screen());

            Run("press Back", "go 1 -4 3", "go 4 -5 1", "go 0 -3 3");
            // Returning to (0, -3, 3) after leaving crafting shows no dialogue line.
            Assert.True(string.IsNullOrEmpty(Line));
            Run("press Health Potion", "press Craft");
            Assert.Equal("Health Potion", rvc.stats.consumables[0].displayName);
            Assert.Null(rvc.beast.fightBeastOverride);
            Assert.Equal("Alchemilla: Good. Now fight!", Line);
            Assert.DoesNotContain("Craft a potion.", scene.Screen());
            Run("confirm", "press Back");
            Fight(1, -1, 0);
            // The battle transition's log line names the Health Potion, so the crafted potion goes
            // into the fight.
            Assert.Contains(scene.log, l => l.StartsWith("Transition to Battle") && l.Contains("Health Potion"));
        }
    }
}
