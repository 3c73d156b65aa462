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
			// First popup picks which slot in chosenCompanions to replace.
			string[] options = RegionViewController.I.chosenCompanions
				.Select(x => x.displayName)
				.ToArray();
			viewController.ShowChoicePopup(options).Then(OnCompanionChosen);
		}

		private async void OnCompanionChosen(int choice)
		{
			// Loads every asset labelled CompanionData for the second popup, whose index selects
			// from this list.
			var companions = await Addressables.LoadAssetsAsync<CompanionData>("CompanionData", null).Task;
			string[] options = companions
				.Select(x => x.displayName)
				.ToArray();
			viewController.ShowChoicePopup(options).Then
			(
				async newChoice =>
				{
					GameObject companionGo = await BBAssetManager.I.Load<GameObject>
					(
						companions[newChoice].trackingPrefab,
						BBAssetGroup.ExpeditionLogic,
						$"tracking prefab for companion \"{companions[newChoice].name}\""
					);
					// The slot gets the Companion component of the loaded prefab asset, not an
					// instantiated copy.
					RegionViewController.I.chosenCompanions[choice] = companionGo.GetComponent<Companion>();
					// The controller is reset with the whole updated list.
					RegionViewController.I.companions.SetCompanions(RegionViewController.I.chosenCompanions);
				}
			);
		}
	}
}
