/*
 * Runs a two-phase tutorial on the region map. Init registers the phases and waits for onStarted.
 * onStarted replaces the beast fight with OnFightBeastOverride, removes Strength, Weakness and
 * Element from the reveal deck and adds Weakness back, then starts phase 1. Phase 1 hides the
 * companions, plays an intro, and on a trait reveal adds Element, plays a recon dialogue and
 * advances. Phase 2 plays a crafting dialogue and shows a prompt when the crafting screen first
 * opens; once slot 0 holds a consumable, it clears the fight override and plays the go-fight
 * dialogue.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Expedition.Tutorials {
	public class ConditionsTutorialTrackingController : TutorialController {
		[SerializeField] private Canvas canvas = null!;
		
		[SerializeField] private AssetReferenceDialogueData tryFightBeastConvo1 = null!;
		[SerializeField] private AssetReferenceDialogueData tryFightBeastConvo2 = null!;

		[SerializeField] private ConditionsTutorialTrackingPhase1 phase1 = null!;
		[SerializeField] private ConditionsTutorialTrackingPhase2 phase2 = null!;
		
		public override bool shouldShowScoringScreen => true;

		//----------------------------------------------------------------------
		protected override void Init() {
			this.SetupPhases(this.phase1, this.phase2);

			this.canvas.worldCamera = Camera.main;

			VoSingleton<RegionViewController>.I.onStarted += this.OnStarted;
		}

		private void OnDestroy() {
			// The region controller may already be destroyed during teardown, so it is checked
			// before unsubscribing.
			if (VoSingleton<RegionViewController>.I == null) {
				return;
			}
			
			VoSingleton<RegionViewController>.I.onStarted -= this.OnStarted;
		}

		//----------------------------------------------------------------------
		private void OnStarted() {
			// Until phase 2 sees a consumable in slot 0, an attempt to fight the beast runs
			// OnFightBeastOverride instead.
			VoSingleton<RegionViewController>.I.beast.fightBeastOverride = this.OnFightBeastOverride;
			
			VoSingleton<RegionViewController>.I.revealDeck.Remove(RegionViewController.RevealDetail.Strength);
			VoSingleton<RegionViewController>.I.revealDeck.Remove(RegionViewController.RevealDetail.Weakness);
			VoSingleton<RegionViewController>.I.revealDeck.Remove(RegionViewController.RevealDetail.Element);
			VoSingleton<RegionViewController>.I.revealDeck.Add(RegionViewController.RevealDetail.Weakness);

			this.NextPhase();
		}

		public override Task ShowConvo(AssetReferenceDialogueData dialogueData) {
			return VoSingleton<RegionViewController>.I.dialogueController!.PlayDialogue(dialogueData);
		}

		//----------------------------------------------
		// Event Handlers
		//----------------------------------------------
		private async Task OnFightBeastOverride() {
			// Replaces a fight: it hides each cell within range 1 of the avatar in turn, runs the
			// exit of the object under the avatar, starts moving the avatar to a settlement
			// without waiting, and may play a dialogue.
			var region = VoSingleton<RegionViewController>.I.region;
			// The settlement is the one closest to Vector3Int.zero, not to the avatar.
			var settlement = region.GetClosestObject(Vector3Int.zero, RegionObjectType.Settlement);

			// The object is read from the avatar's cell before anything moves, so its exit hook
			// runs for the cell being left.
			var leavingObj = region.GetCell(VoSingleton<RegionViewController>.I!.avatarCoords).regionObject;
			
			foreach (var cell in region.GetCellsInRange(VoSingleton<RegionViewController>.I!.avatarCoords, 1)) {
				await cell.SetVisible(false);
			}
			if (leavingObj != null) {
				await leavingObj.OnAvatarExit(region);
			}
			
			AsyncUtils.FireAndForget(() => VoSingleton<RegionViewController>.I.GotoCoords(settlement.coords));

			// A dialogue that is already playing is not interrupted; phase index 0 uses the first
			// convo and any later phase uses the second.
			if (!VoSingleton<RegionViewController>.I!.dialogueController!.isPlayingDialogue) {
				AsyncUtils.FireAndForget(() => this.ShowConvo(this.currentPhaseIndex == 0 ? this.tryFightBeastConvo1 : this.tryFightBeastConvo2));
			}
		}
	}
	
	//----------------------------------------------------------------------
	[Serializable]
	internal class ConditionsTutorialTrackingPhase1 : TutorialPhase {
		public AssetReferenceDialogueData introDialogue = null!;
		public AssetReferenceDialogueData reconDialogue = null!;
		
		public override async void OnBegin() {
			VoSingleton<RegionViewController>.I.onBeastTraitRevealed += this.OnTraitRevealed;
			VoSingleton<RegionViewController>.I.companions!.gameObject.SetActive(false);
			await this.ShowConvo(this.introDialogue);
		}
		
		public override void OnEnd() {
			VoSingleton<RegionViewController>.I.onBeastTraitRevealed -= this.OnTraitRevealed;
		}
		
		/// <summary>
		/// The revealed detail is not checked: the first reveal raised adds Element, waits for the
		/// recon dialogue to finish and then advances.
		/// </summary>
		private async void OnTraitRevealed(RegionViewController.RevealDetail revealDetail) {
			VoSingleton<RegionViewController>.I.revealDeck.Add(RegionViewController.RevealDetail.Element);
			await this.ShowConvo(this.reconDialogue);
			this.NextPhase();
		}
	}
	
	//----------------------------------------------------------------------
	[Serializable]
	internal class ConditionsTutorialTrackingPhase2 : TutorialPhase {
		public AssetReferenceDialogueData craftingConvo = null!;
		public TutorialPrompt craftPrompt = null!;
		public AssetReferenceDialogueData goFightDialogue = null!;

		public override void OnBegin() {
			// Both handlers are removed here in OnEnd and also by the handlers themselves, so
			// either path leaves no subscription behind.
			VoSingleton<RegionViewController>.I.recipesViewController!.onOpened += this.OnOpenCraftingScreen;
			VoSingleton<RegionViewController>.I.stats!.onUpdateItems += this.OnUpdateItems;
		}

		public override void OnEnd() {
			VoSingleton<RegionViewController>.I.recipesViewController!.onOpened -= this.OnOpenCraftingScreen;
			VoSingleton<RegionViewController>.I.stats!.onUpdateItems -= this.OnUpdateItems;
		}

		private async void OnUpdateItems() {
			// Acts only once slot 0 holds a consumable, then unsubscribes; clearing
			// fightBeastOverride stops OnFightBeastOverride from replacing the fight.
			if (VoSingleton<RegionViewController>.I.stats!.consumables[0] != null) {
				VoSingleton<RegionViewController>.I.stats.onUpdateItems -= this.OnUpdateItems;
				VoSingleton<RegionViewController>.I.beast.fightBeastOverride = null;
				AsyncUtils.FireAndForget(() => this.craftPrompt.Hide());
				await this.ShowConvo(this.goFightDialogue);
			}
		}

		private async void OnOpenCraftingScreen() {
			// Unsubscribing first means the crafting dialogue plays only on the first opening; the
			// prompt appears after that dialogue ends.
			VoSingleton<RegionViewController>.I.recipesViewController!.onOpened -= this.OnOpenCraftingScreen;
			await this.ShowConvo(this.craftingConvo);
			AsyncUtils.FireAndForget(() => this.craftPrompt.Show());
		}
	}
}
