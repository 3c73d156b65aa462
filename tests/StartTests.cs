// Start of the scene: the plain expedition opens with the party on the settlement.
using System.Linq;
using BeastBreaker.Expedition;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void PlainStartsWithThePartyOnTheSettlementAndListsTheCompanions()
        {
            var scene = TrackingScene.Start("plain", skipAutosave: true);
            var rvc = scene.rvc;

            Assert.Contains("Scene set up", scene.log);
            Assert.True(rvc.isOnSettlement);
            Assert.Equal(rvc.avatarCoords, rvc.party.currentCell.coords);

            foreach (var cell in rvc.region.GetCellsInRange(rvc.avatarCoords, 1))
            {
                var view = scene.CellView(cell.coords.x, cell.coords.y, cell.coords.z);
                Assert.True(cell.isVisible);
                Assert.False(view.unexplored.gameObject.activeSelf);
                Assert.False(view.fogOfWar.gameObject.activeSelf);
            }

            var menu = scene.PressableButtons().Select(b => b.GetComponent<CompanionButtonView>()).Where(v => v != null)
                .Select(v => v.nameStringEvent.text).ToArray();
            Assert.Equal(new[] { "Alchemilla", "Poppy", "Jonquil" }, menu);
            Assert.Equal(menu, rvc.chosenCompanions.Select(c => c.displayName).ToArray());

            var screen = scene.Screen();
            Assert.Contains($"party @ ({rvc.avatarCoords.x},{rvc.avatarCoords.y},{rvc.avatarCoords.z})", screen);
            Assert.Contains("Buttons: Alchemilla, Poppy, Jonquil", screen);
        }
    }
}
