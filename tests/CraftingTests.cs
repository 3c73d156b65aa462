// Crafting at the settlement: recipes, prompts, spending, free mode.
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using BeastBreaker.RegionObjects;
using Galnefen;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CraftingTests
    {
        /// <summary>
        /// Each test assigns this before use; Stats and the helpers read through it.
        /// </summary>
        TrackingScene scene;
        RegionStats Stats => scene.rvc.stats;

        void Run(params string[] cs) { foreach (var c in cs) scene.Run(c); }

        /// <summary>
        /// Starts a fresh plain scene without autosave and sets materials to the given amount. It
        /// then moves onto the settlement (0,3,-3) first so the recipes are open before the given
        /// commands run.
        /// </summary>
        void Open(int materials, params string[] cs)
        {
            scene = TrackingScene.Start("plain", skipAutosave: true);
            Stats.materials.SetAmount(materials);
            Run(cs.Prepend("go 0 3 -3").ToArray());
        }

        /// <summary>
        /// Lists the active recipe slots under "Essences" for pool 0 and under "Consumables" for
        /// any other value. A slot without data yields "".
        /// </summary>
        string[] Names(int pool) => scene.rvc.recipesViewController.transform.Find(pool == 0 ? "Essences" : "Consumables").Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<TrackingRecipeView>()).Select(v => v.data != null ? v.nameText.text : "").ToArray();

        /// <summary>
        /// Single throws unless exactly one of the four prompt objects is active, so this also
        /// checks that prompts are exclusive.
        /// </summary>
        string Prompt => new[] { "InventoryFullWarning", "SettlementWarning", "CostWarning", "CraftPrompt" }
            .Single(n => scene.rvc.recipesViewController.transform.Find(n).gameObject.activeSelf);

        [Fact]
        public void CraftingAPotionSpendsMaterialsFillsASlotAndBackCloses()
        {
            scene = TrackingScene.Start("plain", skipAutosave: true);
            // The route visits cells away from the settlement before returning to it.
            Run("go 0 2 -2", "go -1 2 -1", "go 0 1 -1", "go 0 2 -2", "go 0 3 -3");
            Assert.Equal(new[] { "Fire Essence", "Frost Essence", "", "", "", "" }, Names(0));
            Assert.Equal(new[] { "Health Potion", "Strength Potion", "", "" }, Names(1).Take(4));

            // Selecting a recipe shows its cost and description and raises the craft prompt.
            Run("press Health Potion");
            Assert.Contains("Health Potion | Cost: 2 | Description: Health Potion for the fight.", scene.Screen());
            Assert.Equal("CraftPrompt", Prompt);
            Run("press Craft");
            Assert.Contains("Sound: play event:/Tracking/Craft", scene.log);
            Assert.Contains("Dialogue trigger: OnItemCrafted", scene.log);
            Assert.Contains("Materials: 2 | Crystals: 0/3 | Recon: 0/1 | Item1: Health Potion | Item2: -", scene.Screen());

            // Back closes the recipes view, and a Talk button now sits among the companion
            // buttons.
            Run("press Back");
            Assert.False(scene.rvc.recipesViewController.gameObject.activeSelf);
            Assert.Contains("Buttons: Alchemilla, Poppy, Talk, Jonquil", scene.Screen());
        }

        [Fact]
        public void FullSlotsWarnBeforeCostAndTooFewMaterialsCraftNothing()
        {
            // With 4 materials, two Health Potions fill the first two slots. Choosing a third
            // recipe then raises the full-inventory warning, not the cost warning.
            Open(4, "press Health Potion", "confirm", "confirm", "press Strength Potion");
            Assert.Equal(new[] { "Health Potion", "Health Potion" }, Stats.consumables.Take(2).Select(c => c.displayName));
            Assert.Equal("InventoryFullWarning", Prompt);
            // After dismissing that warning, Fire Essence cannot be afforded. The cost warning
            // appears and no Craft button is offered.
            Run("confirm", "press Fire Essence");
            Assert.Equal("CostWarning", Prompt);
            Assert.DoesNotContain(scene.PressableButtons(), b => b.name == "Craft");
            Run("confirm");
            // Confirming the cost warning crafts nothing: only the two earlier craft sounds exist,
            // and no essence is held.
            Assert.Equal(2, scene.log.Count(l => l == "Sound: play event:/Tracking/Craft"));
            Assert.Null(Stats.essence);
            Run("cancel");
            Assert.False(scene.rvc.recipesViewController.isReady);
        }

        [Fact]
        public void AnEssenceReplacesTheOldOne()
        {
            // Seven materials pay for both essences and end at 0; the second essence replaces the
            // first.
            Open(7, "press Fire Essence", "press Craft", "press Frost Essence", "press Craft");
            Assert.Equal("Frost Essence", Stats.essence.displayName);
            Assert.Contains("Materials: 0 |", scene.Screen());
        }

        [Fact]
        public void FreeModeShowsUnlockedRecipesSpendsNothingAndClosesAfterOneCraft()
        {
            scene = TrackingScene.Start("plain", skipAutosave: true);
            // Unlocking conditions and calling ShowBaseShop(true) directly opens the shop in free
            // mode. The call is started without being awaited, and its result is checked after the
            // screen command.
            GlobalGameData.I.avatarData.unlockedConditions = true;
            Stats.materials.SetAmount(5);
            AsyncUtils.FireAndForget(() => ((Settlement)scene.rvc.region.GetCell(scene.rvc.avatarCoords).regionObject).ShowBaseShop(true));
            Run("screen");
            Assert.Contains("Name: Fire Essence | Cost: Free", scene.Screen());
            // Free mode lists Ward Potion in the third consumable slot.
            Assert.Equal("Ward Potion", Names(1)[2]);
            // Crafting here yields Fire Essence, leaves the 5 materials untouched and closes the
            // view after that one craft.
            Run("press Craft");
            Assert.Equal("Fire Essence", Stats.essence.displayName);
            Assert.Equal(5, Stats.materials.amount);
            Assert.False(scene.rvc.recipesViewController.gameObject.activeSelf);
        }
    }
}
