// Quests on the map: a clue for another quest, and a rescue.
using System.Linq;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives a TrackingScene through text commands such as "go", "hover", "press" and "confirm",
    /// then checks its log, its screen text, the region's objects and the game data. Of lists a
    /// region's objects of one type. GoTo moves onto the single object of a type. Fight listens for
    /// the scene transition, sneak-attacks the beast and returns the TrackingData handed over. The
    /// tests check three things: a picked-up clue counts only once its overlay is confirmed, and it
    /// travels with the fight; clue generation is skipped when no quest needs clues; and the fight
    /// waits until the hidden character is rescued.
    /// </summary>
    public class QuestTests
    {
        static System.Collections.Generic.List<RegionObject> Of(TrackingScene s, RegionObjectType t) => s.rvc.region.GetAllObjectsOfType(t);

        /// <summary>
        /// Single throws unless the region holds exactly one object of the type, so this works only
        /// for unique targets.
        /// </summary>
        static void GoTo(TrackingScene s, RegionObjectType t)
        {
            var c = Of(s, t).Single().coords;
            s.Run($"go {c.x} {c.y} {c.z}");
        }

        static TrackingData Fight(TrackingScene s)
        {
            TrackingData data = null;
            // The handler is added before the move and the attack, so it catches the transition
            // they cause; if no transition fires, data stays null.
            BBToolbox.I.sceneTransitioner.onTransition += (id, d) => data = d.GetData<TrackingData>();
            GoTo(s, RegionObjectType.Beast);
            s.Run("press SneakAttack");
            return data;
        }

        [Fact]
        public void AFoundClueCountsAfterTheOverlayAndGoesWithTheFight()
        {
            var s = TrackingScene.Start("clue", skipAutosave: true);
            var expedition = GlobalGameData.I.avatarData.availableExpeditions[0];
            // Hovering shows the tile's info without moving onto it, so the clue is still there
            // when "go" later collects it.
            foreach (var c in new[] { "go -3 4 -1", "hover -4 4 0" }) s.Run(c);
            Assert.Contains("[TileInfo] Name: Old Map", s.Screen());

            s.Run("go -4 4 0");
            Assert.Contains("Sound: play event:/Tracking/CollectClue", s.log);
            Assert.Empty(Of(s, RegionObjectType.Clue));
            Assert.Contains("[FoundClueView] Message: Found a clue to Old Ruins! (1/3)", s.Screen());
            // While the found-clue overlay is open, the count is still zero; the confirm below
            // commits it.
            Assert.Equal(0, expedition.cluesFound);

            s.Run("confirm");
            Assert.Equal(1, expedition.cluesFound);
            Assert.Contains("Dialogue trigger: FoundTrackingClue", s.log);
            var data = Fight(s);
            Assert.True(data.didFindClue);
            Assert.Same(expedition.quest, data.clueQuest);
            // The first clue of the quest has index 0, shown to the player as (1/3).
            Assert.Equal(0, data.clueIndex);
        }

        [Fact]
        public void WithoutAQuestNeedingCluesClueGenerationIsSkipped()
        {
            // During startup, the echo hook sets every expedition's cluesFound to 3, the total
            // shown in the clue test, so that when clues are generated no quest still needs one.
            TrackingScene.Echo = l => { if (l.StartsWith("Skipping tracking")) foreach (var e in GlobalGameData.I.avatarData.availableExpeditions) e.cluesFound = 3; };
            TrackingScene s;
            // The finally block clears the hook even if Start throws, so it cannot affect other
            // tests.
            try { s = TrackingScene.Start("clue", skipAutosave: true); } finally { TrackingScene.Echo = null; }
            Assert.Contains("Skipping clue generation since there are no quests in need of clues", s.log);
            Assert.Empty(Of(s, RegionObjectType.Clue));
        }

        [Fact]
        public void TheBeastWaitsUntilTheHiddenCharacterIsRescued()
        {
            var s = TrackingScene.Start("rescue", skipAutosave: true);
            var character = (Character)Of(s, RegionObjectType.Character).Single();
            Assert.Equal("???", character.displayName);
            // The hidden character is marked by a child transform that carries a TrackingCharacter
            // component.
            Assert.Contains(character.transform.Cast<Transform>(), t => t.GetComponent<TrackingCharacter>() != null);
            Assert.Empty(Of(s, RegionObjectType.Clue));

            GoTo(s, RegionObjectType.Beast);
            Assert.Contains("someone still needs rescuing. Not yet!", s.Screen());
            s.Run("press Ok");
            // After the refusal is dismissed, no battle transition has been logged.
            Assert.DoesNotContain("Scene transition: Battle", s.log);

            GoTo(s, RegionObjectType.Character);
            Assert.Contains("Sound: play event:/Tracking/Rescue", s.log);
            // Rescuing removes the character from the region.
            Assert.Empty(Of(s, RegionObjectType.Character));
            Assert.Contains("[Dialogue] Granny: Oh! You found me.", s.Screen());
            // Two confirms close the rescue dialogue before the fight is tried again.
            foreach (var c in new[] { "confirm", "confirm" }) s.Run(c);
            Assert.NotNull(Fight(s));
        }
    }
}
