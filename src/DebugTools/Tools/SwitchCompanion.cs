/*
 * Replaces one chosen companion through two popups: first the slot to replace, then a companion
 * from all CompanionData assets loaded under the "CompanionData" key. The new companion's tracking
 * prefab is instantiated in the ExpeditionLogic group. Only after the Regions group finishes
 * loading is the companion written into the slot, its character added to the party and the updated
 * list handed to the companion controller.
 */
using System.Linq;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.DebugTools.Tools
{
	public class SwitchCompanion: DebugTool
	{
		public override string name => "Switch Companion";
		public override bool isToggle => false;

		public SwitchCompanion(DebugToolViewController viewController) : base(viewController) {}

		public override void Execute()
		{
			string[] options = RegionViewController.I.chosenCompanions
				.Select(x => x.displayName)
				.ToArray();
			viewController.ShowChoicePopup(options).Then(OnCompanionChosen);
		}

		/// <summary>
		/// choice is the slot index in chosenCompanions, and the closure keeps it until the second
		/// popup answers.
		/// </summary>
		private async void OnCompanionChosen(int choice)
		{
			var companions = await Addressables.LoadAssetsAsync<CompanionData>("CompanionData", null).Task;
			string[] options = companions
				.Select(x => x.displayName)
				.ToArray();
			viewController.ShowChoicePopup(options).Then
			(
				async newChoice =>
				{
					var companion = await BBAssetManager.I.Instantiate<Companion>
					(
						companions[newChoice].trackingPrefab,
						BBAssetGroup.ExpeditionLogic,
						$"tracking prefab for companion \"{companions[newChoice].name}\""
					);
					// Its tracking character loads in the Regions group.
					await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Regions);
					// Writing the slot in place keeps the other chosen companions at their
					// indexes.
					RegionViewController.I.chosenCompanions[choice] = companion;
					RegionViewController.I.party.AddCharacter(companion.character);
					RegionViewController.I.companions.SetCompanions(RegionViewController.I.chosenCompanions);
				}
			);
		}
	}
}
