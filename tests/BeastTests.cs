// The beast's turn, recon, meeting it, the fight hand-off and losing the region.
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using Host;
using UnityEngine;
using Xunit;
using Buff = BeastBreaker.Expedition.RegionStats.BeastBuffType;
using End = BeastBreaker.Expedition.RegionEndCondition;

namespace Tests
{
    /// <summary>
    /// Each test starts a tracking scene, drives it with text commands given to Run ("go x y z"
    /// moves the avatar, "press" presses a button), then checks the model, log and screen.
    /// </summary>
    public class BeastTests
    {
        static Vector3Int V(int x, int y, int z) => new Vector3Int(x, y, z);

        /// <summary>
        /// Autosave is always skipped, and a given beastAt is applied through MoveObject before
        /// RunUntilIdle, so every command sees the beast there.
        /// </summary>
        static TrackingScene Start(string scenario = "plain", Vector3Int? beastAt = null, bool conditions = false, bool newGamePlus = false)
        {
            var s = TrackingScene.Start(scenario, skipAutosave: true, conditions: conditions, newGamePlus: newGamePlus);
            if (beastAt != null) s.rvc.region.MoveObject(s.rvc.beast, beastAt.Value);
            EngineLoop.RunUntilIdle();
            return s;
        }

        [Fact]
        public void BeastWalksToAPoolLeavingTracksEatsItAndFrozenStays()
        {
            var s = Start();
            var rvc = s.rvc;
            // With every buff set to Level, whichever pool the beast eats changes only its level.
            foreach (var buff in rvc.stats.beastBuffs) buff.type = Buff.Level;
            s.Run("go 1 2 -3");
            Assert.Equal(V(0, -4, 4), rvc.beast.coords);
            Assert.Equal(RegionObjectType.Tracks, rvc.region.GetCell(V(0, -5, 5)).regionObject.type);
            for (int i = 0; i < 5; i++) s.Run(i % 2 == 0 ? "go 1 1 -2" : "go 1 2 -3");
            // One crystal and level 8 mean a single eaten pool: 5 plus 3, as in the
            // non-New-Game-Plus Level row of EatenPoolsBuffShowsAtOnce.
            Assert.Equal((2, 1, 8), (rvc.region.GetObjectCount(RegionObjectType.CorruptionPool), (int)rvc.stats.crystals, (int)rvc.beastStats.level));
            Assert.Contains("Sound: play event:/Beast/ConsumePool1", s.log);
            // The 0.2 shake that is logged when the beast lands on the party must be absent, as
            // the beast never reaches the avatar here.
            Assert.DoesNotContain(s.log, l => l.StartsWith("Shake: amplitude 0.2"));
            rvc.beast.isFrozen = true;
            s.Run("go 1 1 -2");
            Assert.Equal(V(0, 0, 0), rvc.beast.coords);
        }

        [Fact]
        public void BeastWithNoPathToItsNearestPoolStaysAndTheTurnsGoOn()
        {
            var s = Start(beastAt: V(4, -3, -1));
            var r = s.rvc.region;
            // Two obstacles close the last ways into (5,-5,0), the pool nearest to the beast.
            r.MoveObject(r.GetCell(V(-5, 2, 3)).regionObject, V(4, -4, 0));
            r.MoveObject(r.GetCell(V(0, 4, -4)).regionObject, V(4, -5, 1));
            s.Run("go 1 2 -3");
            s.Run("go 0 2 -2");
            Assert.Contains("Error: Beast failed to find path to next crystal!", s.log);
            // Two moves give turns 3, one per move counted from 1 (25 moves reach 26 in the
            // settlement test), so the pathless beast does not stop the turns.
            Assert.Equal((V(4, -3, -1), V(0, 2, -2), 3), (s.rvc.beast.coords, s.rvc.avatarCoords, (int)s.rvc.stats.turns));
        }

        /// <summary>
        /// Columns are buff, New Game Plus, starting aggro, then expected level, strength, defense,
        /// aggro and the beast's step: Strength takes 4 to 7 (14 in New Game Plus), Level takes 5
        /// to 8 (10), Aggro takes 4 to 3 and leaves 0 at 0, and Speed makes the step 2.
        /// </summary>
        [Theory]
        [InlineData(Buff.Strength, false, 4, 5, 7, 4, 4, 1)]
        [InlineData(Buff.Strength, true, 4, 5, 14, 4, 4, 1)]
        [InlineData(Buff.Defense, false, 4, 5, 4, 7, 4, 1)]
        [InlineData(Buff.Defense, true, 4, 5, 4, 14, 4, 1)]
        [InlineData(Buff.Level, false, 4, 8, 4, 4, 4, 1)]
        [InlineData(Buff.Level, true, 4, 10, 4, 4, 4, 1)]
        [InlineData(Buff.Speed, false, 4, 5, 4, 4, 4, 2)]
        [InlineData(Buff.Aggro, false, 4, 5, 4, 4, 3, 1)]
        [InlineData(Buff.Aggro, false, 0, 5, 4, 4, 0, 1)]
        public void EatenPoolsBuffShowsAtOnce(Buff type, bool ngp, int aggro, int lv, int str, int def, int agg, int speed)
        {
            var s = Start(beastAt: V(-1, 1, 0), newGamePlus: ngp);
            var rvc = s.rvc;
            // The buff goes to the beastBuffs entry that the pool at (0,0,0) names in
            // crystalIndex, so eating that pool applies it.
            rvc.stats.beastBuffs[((CorruptionPool)rvc.region.GetCell(V(0, 0, 0)).regionObject).crystalIndex].type = type;
            rvc.beastStats.aggro.SetAmount(aggro);
            // The beast ends this turn on (0,0,0), and Avoid closes the meeting prompt before the
            // stats are read.
            s.Run("go 0 0 0");
            s.Run("press Avoid");
            Assert.Contains($"Stats: Lv {lv}  Str {str}  Def {def}  Aggro {agg} |", s.Screen());
            Assert.Contains($"{type}: activated", s.Screen());
            s.Run("go 2 -2 0");
            // From (0,0,0), the beast's distance after one more turn is its per-turn step: 1 in
            // most rows, 2 with Speed.
            Assert.Equal(speed, rvc.region.GetDistance(V(0, 0, 0), rvc.beast.coords));
        }

        [Fact]
        public void ReconRevealsTheOneTraitThenTheDeckIsEmpty()
        {
            var s = Start(beastAt: V(4, -5, 1));
            var rvc = s.rvc;
            s.Run("go 1 2 -3");
            // Single throws unless the first turn activated exactly one buff.
            var buff = rvc.stats.beastBuffs.Single(b => b.wasActivated);
            // Moving onto the beast's starting cell runs recon, which marks that buff discovered
            // and reveals the Element.
            s.Run("go 4 -5 1");
            Assert.True(buff.wasDiscovered);
            Assert.Contains("Stamp: Learned Element!", s.log);
            Assert.Contains("Sound: play event:/Tracking/discoverBeastStat", s.log);
            Assert.Contains("Lv 5  Str 7  Def 4  Aggro 4 | Element: Earth | Strength: ???", s.Screen());
            // The next move brings the avatar close to the beast again, yet only one Learned stamp
            // appears and Recon shows 1/1, so nothing is left to reveal.
            Assert.Equal(1, rvc.region.GetDistance(rvc.beast.coords, V(5, -5, 0)));
            s.Run("go 5 -5 0");
            Assert.Single(s.log, l => l.StartsWith("Stamp: Learned"));
            Assert.Contains("Recon: 1/1", s.Screen());
        }

        [Fact]
        public void UnlockedConditionsLetReconRevealStrengthAndShowTheWardPotion()
        {
            var s = Start(conditions: true);
            s.rvc.beast.isFrozen = true;
            foreach (var c in new[] { "go 0 -3 3", "go 0 -4 4", "go -1 -4 5", "go 0 -4 4" }) s.Run(c);
            Assert.Contains("Stamp: Learned Strength!", s.log);
            // With conditions on, three recons reveal Element, Strength and Weakness, and each \w+
            // matches a revealed word where ??? would be.
            Assert.Matches(@"Recon: 3/3 .*\n[\s\S]*Element: Earth \| Strength: \w+ \| Weakness: \w+\n", s.Screen());
            s.Run("go 0 3 -3");
            Assert.Contains("Strength Potion, Ward Potion", s.Screen());
        }

        [Fact]
        public void BeastTakesTheNearestLureWithoutGainingACrystal()
        {
            var s = Start("rescue", V(3, 0, -3));
            s.Run("go 5 -4 -1");
            // The beast ends on (4,-1,-3), no lure remains and crystals stays 0, so a lure gives
            // no crystal.
            Assert.Equal((V(4, -1, -3), 0, 0), (s.rvc.beast.coords, s.rvc.region.GetObjectCount(RegionObjectType.Lure), (int)s.rvc.stats.crystals));
        }

        /// <summary>
        /// Only 0 and 3 crystals are tried: 0 gives the avoidable prompt and no end, 3 an ambush
        /// ending in FightInitiatedByBeast.
        /// </summary>
        [Theory]
        [InlineData(0, "The beast stumbled onto the party", "Avoid", End.None)]
        [InlineData(3, "The beast ambushes the party!", "Ok", End.FightInitiatedByBeast)]
        public void BeastOnThePartyAmbushesAtTheCrystalsShare(int crystals, string prompt, string button, End end)
        {
            var s = Start();
            s.rvc.stats.crystals.Gain(crystals);
            // (0,-4,4) is where the beast's first step lands in the first test, so the beast comes
            // onto the party this turn.
            s.Run("go 0 -4 4");
            Assert.True(s.rvc.beast.visibleSprite.flipX);
            Assert.Contains(s.log, l => l.StartsWith("Shake: amplitude 0.2"));
            Assert.Contains(prompt, s.Screen());
            s.Run("press " + button);
            Assert.Equal(end, s.rvc.endCondition);
        }

        [Fact]
        public void EnteringTheBeastsCellThenSneakAttackStartsTheBattle()
        {
            var s = Start();
            var rvc = s.rvc;
            s.Run("go 1 2 -3");
            s.Run("go 0 -4 4");
            Assert.Contains("You found the beast.", s.Screen());
            s.Run("press Avoid");
            Assert.Equal((End.None, V(0, -3, 3)), (rvc.endCondition, rvc.beast.coords));
            s.Run("go 0 -3 3");
            TrackingData d = null;
            // The handler is subscribed before the press so it captures the TrackingData sent with
            // the transition; if nothing fires, d stays null and the next assert throws.
            BeastBreaker.BBToolbox.I.sceneTransitioner.onTransition += (id, data) => d = data.GetData<TrackingData>();
            s.Run("press SneakAttack");
            Assert.Equal(End.FightInitiatedByPlayer, rvc.endCondition);
            Assert.Contains(s.log, l => l.StartsWith("Sound: stop ALLOWFADEOUT event:/Ambience/Plains "));
            Assert.Contains(s.log, l => l.StartsWith("Transition to Battle: ExpeditionData"));
            Assert.Equal((rvc.beastIdentity, rvc.beastStats, true, -1, 4), (d.beastIdentity, d.beastStats, d.didPlayerStartFight, d.clueIndex, d.stats.Length));
            // Consumables compare unequal yet hold the same items in order, so the battle gets a
            // separate copy.
            Assert.True(rvc.stats.consumables != d.consumables && rvc.stats.consumables.SequenceEqual(d.consumables));
            s.Run("go 1 2 -3");
            Assert.Equal(4, (int)rvc.stats.turns);
        }

        [Fact]
        public void SettlementFallsOnTurn26AndTheRegionIsLost()
        {
            var s = Start();
            // No pool can grant Speed, so the beast keeps a one-cell step.
            foreach (var buff in s.rvc.stats.beastBuffs) buff.type = Buff.Level;
            int failed = 0;
            s.rvc.onFailed += () => failed++;
            for (int i = 0; i < 25; i++) s.Run(i % 2 == 0 ? "go 1 3 -4" : "go -1 3 -2");
            Assert.Equal((End.SettlementDestroyed, 26, 1), (s.rvc.endCondition, (int)s.rvc.stats.turns, failed));
            Assert.Contains("[GameOver] Message: The beast destroyed", s.Screen());
            Assert.Contains(s.log, l => l.StartsWith("Sound: stop ALLOWFADEOUT event:/Music/Tracking "));
            Assert.Contains(s.log, l => l.StartsWith("Sound: start event:/Music/TrackingLose "));
            Assert.Contains("Dialogue trigger: FailedTrackingRegion", s.log);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LosingUncompletesTheQuestUnlessItCompletesOnLose(bool markCompleteOnLose)
        {
            var s = Start("rescue", V(4, -5, 1));
            var (r, quest, quests) = (s.rvc.region, s.rvc.expeditionData.quest, GlobalGameData.I.questManager);
            // With every pool and lure removed, the single move below ends the region with
            // SettlementDestroyed.
            foreach (var target in r.GetAllObjectsOfType(RegionObjectType.CorruptionPool).Concat(r.GetAllObjectsOfType(RegionObjectType.Lure))) r.DestroyObject(target);
            quest.markCompleteOnLose = markCompleteOnLose;
            // The quest is pre-marked complete, so the last check shows it stays only when
            // markCompleteOnLose is set.
            quests.completedQuests.Add(quest);
            s.Run("go 5 -4 -1");
            Assert.Equal((End.SettlementDestroyed, markCompleteOnLose), (s.rvc.endCondition, quests.completedQuests.Contains(quest)));
        }
    }
}
