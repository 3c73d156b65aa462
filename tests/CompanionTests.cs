// Companions on the plain map (fixed seed; party starts on the settlement (0,3,-3)).
using System.Linq;
using BeastBreaker;
using BeastBreaker.Characters;
using BeastBreaker.Expedition;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CompanionTests
    {
        /// <summary>
        /// Starts the "plain" map with the comma-separated party and then runs the
        /// semicolon-separated commands in order. With the default empty cmds, Split still yields
        /// one empty string, so Run receives a single empty command.
        /// </summary>
        static TrackingScene S(string party, string cmds = "") => Do(TrackingScene.Start("plain", party.Split(','), true), cmds);
        /// <summary>
        /// Returns the same scene so that a setup call and later command batches can chain.
        /// </summary>
        static TrackingScene Do(TrackingScene s, string cmds) { foreach (var c in cmds.Split(';')) s.Run(c); return s; }
        /// <summary>
        /// Null when no companion is selected; the tests rely on this after a cancel and after a
        /// successful use.
        /// </summary>
        static Companion Sel(TrackingScene s) => s.rvc.companions.selectedCompanion;

        /// <summary>
        /// First throws if no chosen companion has this display name, so a typo in a test fails
        /// loudly.
        /// </summary>
        static Companion C(TrackingScene s, string name) => s.rvc.chosenCompanions.First(c => c.displayName == name);
        /// <summary>
        /// Parses "x y z" into cube coordinates and reports whether that cell is currently visible.
        /// </summary>
        static bool Seen(TrackingScene s, string xyz) { var a = xyz.Split(' ').Select(int.Parse).ToArray(); return s.rvc.region.GetCell(new Vector3Int(a[0], a[1], a[2])).isVisible; }
        /// <summary>
        /// Builds the log line expected for a rejected target. It reads the companion's errorString
        /// field by reflection and adds the "Stamp: " prefix that the log uses.
        /// </summary>
        static string Err(Companion c) => "Stamp: " + typeof(Companion).GetField("errorString", (System.Reflection.BindingFlags)36).GetValue(c);
        /// <summary>
        /// Searches every CompanionButtonView in the scene for the one whose name text matches;
        /// First throws if there is none.
        /// </summary>
        static CompanionButtonView Btn(TrackingScene s, string name) => Object.FindObjectsByType<CompanionButtonView>(FindObjectsSortMode.None).First(b => b.nameStringEvent.text == name);

        [Fact]
        public void MenuPromptAimCancelUse()
        {
            var s = S("Echo,Granny");
            var b = Btn(s, "Echo");
            // Before anything is pressed, Echo's button shows its ability name and an icon that is
            // both enabled and has a sprite.
            Assert.Equal(("Fly Over", true), (b.abilityStringEvent.text, b.icon.enabled && b.icon.sprite != null));
            s.Run("press Echo");
            Assert.Contains("[Companions] Header: Echo | Ability: Look far from an obstacle.", s.Screen());
            Assert.Same(C(s, "Echo"), Sel(s));
            // Selecting a companion puts at least one child carrying a CharacterSpriteCollection
            // under the companion parent.
            Assert.Contains(s.rvc.companions.view.companionParent.Cast<Transform>(), t => t.GetComponent<CharacterSpriteCollection>() != null);
            var cur = BBToolbox.I.cursor;
            // Hovering (0,4,-4) is a valid aim and leaves the cursor enabled; hovering (1,2,-3)
            // disables it.
            s.Run("hover 0 4 -4");
            Assert.True(cur.isAiming && !cur.isDisabled);
            s.Run("hover 1 2 -3");
            Assert.True(cur.isDisabled);
            // Cancel clears the selection, and the screen's last line goes back to the plain
            // button list.
            s.Run("press Cancel");
            Assert.Null(Sel(s));
            Assert.EndsWith("Buttons: Echo, Granny\n", s.Screen());

            // A go while Granny is selected leaves her selected, and the cancel that follows
            // leaves her unused.
            Do(s, "press Granny;go 0 2 -2");
            Assert.Same(C(s, "Granny"), Sel(s));
            s.Run("cancel");
            Assert.False(C(s, "Granny").wasUsed);
            // Echo aimed at (0,4,-4) is used up, and its button gains the "(used)" label.
            Do(s, "press Echo;go 0 4 -4");
            Assert.True(C(s, "Echo").wasUsed);
            Assert.Contains("Buttons: Echo (used), Granny", s.Screen());
        }

        // party (first acts), moves, bad target, target, expected log/screen, move after, cell shown then hidden
        [Theory]
        [InlineData("Alchemilla", "go 1 2 -3;go 0 2 -2;go 1 1 -2;go 2 0 -2;go 1 1 -2;go 2 0 -2;go 2 -1 -1;go 2 0 -2", "0 4 -4", "1 -1 0", "Stamp: Learned Element!", "go 1 1 -2", "1 -1 0")]
        [InlineData("Cinnabar,Umbra", "go 1 2 -3;go 1 1 -2;go 1 2 -3;go 1 1 -2;go 2 0 -2;go 1 0 -1;press Umbra;go 1 -1 0", "0 4 -4", "1 -1 0", "B Beast (0,0,0)", "go 2 0 -2", null)]
        [InlineData("Echo", "", "1 2 -3", "0 4 -4", "3 Material3 (0,1,-1)", "go 1 2 -3", "0 1 -1")]
        [InlineData("Jonquil", "", "0 4 -4", "1 1 -2", null, "go -1 3 -2", "1 1 -2")]
        [InlineData("Poppy", "go -1 3 -2", "0 4 -4", "-1 3 -2", "Stamp: +1 materials!|Materials: 1", null, null)]
        [InlineData("Tempest", "go 0 2 -2;go 1 1 -2;go 1 0 -1", "1 -1 0", "0 0 0", "Shake: amplitude 0.8|Level: destroyed|O Pit (0,0,0)|Stamp: Pool destroyed!", null, null)]
        [InlineData("Umbra", "go 1 2 -3;go 1 1 -2;go 1 2 -3;go 1 1 -2;go 2 0 -2;go 1 0 -1", "0 4 -4", "1 -1 0", "Shake: amplitude 0.5|B Beast (1,-1,0)", null, null)]
        [InlineData("Mallow", "go -1 3 -2", "0 4 -4", "-1 2 -1", "Item3: Berry Tart", null, null)]
        public void AbilityRejectsBadTargetThenWorks(string party, string before, string bad, string good, string expect, string after, string shown)
        {
            var s = S(party, before);
            // The companion under test is always the first chosen one. In the "Cinnabar,Umbra"
            // row, the before commands have already used Umbra.
            var c = s.rvc.chosenCompanions[0];
            s.Run("press " + c.displayName);
            s.Run("go " + bad);
            // A rejected target logs the companion's error and then the cannot-use sound as the
            // final two lines. It leaves the companion unused and still selected, so the good
            // target can follow directly.
            Assert.Equal(new[] { Err(c), "Sound: play event:/Tracking/cannotUseCompanionSound" }, s.log.TakeLast(2));
            Assert.False(c.wasUsed);
            s.Run("go " + good);
            Assert.True(c.wasUsed);
            Assert.Null(Sel(s));
            // The shown cell must be visible right after use and hidden again after the follow-up
            // move, which proves the reveal is temporary.
            if (shown != null) Assert.True(Seen(s, shown));
            if (after != null) s.Run(after);
            // Each expected fragment may appear either in the log or on the screen, so both are
            // searched together. A null expect checks nothing.
            foreach (var e in expect?.Split('|') ?? new string[0]) Assert.Contains(e, string.Join("\n", s.log) + s.Screen());
            if (shown != null) Assert.False(Seen(s, shown));
        }

        [Fact]
        public void DandyBringsTheShopButOnlyDeselectsOnTheSettlement()
        {
            // The party starts on the settlement, so targeting (0,3,-3) here deselects Dandy
            // without spending it.
            var s = S("Dandy", "press Dandy;go 0 3 -3");
            var dandy = (BeastBreaker.Companions.Dandy)C(s, "Dandy");
            Assert.False(dandy.wasUsed);
            Assert.Null(Sel(s));
            Do(s, "go 1 2 -3;press Dandy;go 0 4 -4");
            // Away from the settlement at (1,2,-3), aiming at (0,4,-4) is rejected. The error is
            // second to last because the cannot-use sound follows it.
            Assert.Equal(Err(dandy), s.log[^2]);
            s.Run("go 0 3 -3");
            // Targeting the settlement uses Dandy. The retinue appears on the party's cell
            // (1,2,-3) and the recipes view opens.
            Assert.True(dandy.wasUsed && dandy.retinue.gameObject.activeSelf);
            Assert.Equal(s.CellView(1, 2, -3).transform.position, dandy.retinue.transform.position);
            Assert.Contains("[Recipes]", s.Screen());
            // Back hides the retinue and returns it to the settlement cell's position.
            s.Run("press Back");
            Assert.False(dandy.retinue.gameObject.activeSelf);
            Assert.Equal(s.CellView(0, 3, -3).transform.position, dandy.retinue.transform.position);
        }

        [Fact]
        public void CraftingGivesPoppyABubble()
        {
            // The walk away and back ends on the settlement, where a Health Potion is crafted and
            // the shop is closed.
            var s = S("Poppy,Jonquil", "go 0 2 -2;go 0 1 -1;go 0 2 -2;go 0 3 -3;press Health Potion;press Craft;press Back");
            // Only Poppy receives a dialogue script after the craft, and the Talk button appears
            // right after her button.
            Assert.NotNull(C(s, "Poppy").dialogueScript);
            Assert.Null(C(s, "Jonquil").dialogueScript);
            Assert.Contains("Buttons: Poppy, Talk, Jonquil", s.Screen());
            // Talking shows Poppy's line, clears her script and hides her button's speech bubble.
            s.Run("press Talk");
            Assert.Contains("[Dialogue] Poppy: That smells strong!", s.Screen());
            Assert.Null(C(s, "Poppy").dialogueScript);
            Assert.False(Btn(s, "Poppy").speechBubble.gameObject.activeSelf);
        }

        [Fact]
        public void PointingShowsTheTooltipButNotForTheBubbleOrAUsedCompanion()
        {
            // Same setup as the bubble test, ending with the pointer on the Talk button, which
            // must produce no tooltip.
            var s = S("Poppy,Jonquil", "go 0 2 -2;go 0 1 -1;go 0 2 -2;go 0 3 -3;press Health Potion;press Craft;press Back;point Talk");
            Assert.DoesNotContain("[Tooltip]", s.Screen());
            s.Run("point Poppy");
            Assert.Contains("[Tooltip] Title: Poppy | Forage: Gather materials around a cell.", s.Screen());
            // Once Poppy is used, pointing at her no longer shows a tooltip.
            Do(s, "press Poppy;go 0 2 -2;point Poppy");
            Assert.DoesNotContain("[Tooltip]", s.Screen());
        }

        [Fact]
        public void StatsCountIntoTheFight()
        {
            var s = S("Alchemilla,Poppy,Umbra");
            // At the start, CrystalsScourged is already 3 while every other stat is 0.
            Assert.Equal("SpacesMoved: 0, BeastRevealed: 0, MaterialsGained: 0, CrystalsScourged: 3", string.Join(", ", s.rvc.statTracker.allStats));
            Do(s, "press Poppy;go -1 3 -2;go 1 2 -3;go 0 2 -2;go 1 1 -2;go 2 0 -2;go 1 1 -2;go 2 0 -2;go 2 -1 -1;press Alchemilla;go 1 -1 0;press Umbra;go 1 -1 0;go 1 -1 0;press SneakAttack");
            // The stats carried into the fight are read from the last "Transition to Battle" log
            // line, written after SneakAttack.
            Assert.Contains("stats=[SpacesMoved: 3, BeastRevealed: 1, MaterialsGained: 1, CrystalsScourged: 2]", s.log.Last(l => l.StartsWith("Transition to Battle")));
        }
    }
}
