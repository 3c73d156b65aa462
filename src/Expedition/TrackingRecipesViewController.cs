/*
 * Runs the crafting screen for tracking recipes. Show fills pooled recipe views with the biome's
 * craftable essences and consumables, hooks the buttons, waits for assets to load, fades in and
 * takes UI focus; Hide undoes those steps. Selecting a view stores its data as selectedItem and
 * updates the details pane, the craft button and at most one of four prompt objects. Crafting,
 * from confirm input or the craft button, re-checks the prompt's rules, spends materials unless
 * the screen is free, writes the item into the region stats, then either refreshes affordability
 * or closes. Update, OnCraft and RefreshItems rely on state that Show sets up first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;
using Vodeo.Localization;

namespace BeastBreaker.Expedition {
	public class TrackingRecipesViewController : MonoBehaviour {
		[SerializeField] private CanvasGroup canvasGroup = null!;

		[SerializeField] private PrefabPool essenceViewPool = null!;
		/// <summary>
		/// Number of essence slots spawned; slots past the biome's essence list are still spawned
		/// but blank, so with 6 slots and 4 essences the last 2 are empty.
		/// </summary>
		[SerializeField] private int essenceViewMax = 6;
		[SerializeField] private PrefabPool consumableViewPool = null!;
		/// <summary>
		/// Number of consumable slots spawned, padded with blank slots in the same way as the
		/// essence grid.
		/// </summary>
		[SerializeField] private int consumableViewMax = 10;
		
		[SerializeField] private TrackingRecipeView diviningRodView = null!;

		[SerializeField] private GameObject costWarning = null!;
		[SerializeField] private GameObject settlementWarning = null!;
		[SerializeField] private GameObject inventoryFullWarning = null!;
		[SerializeField] private GameObject craftPrompt = null!;
		[SerializeField] private ToggleButton craftButton = null!;
		[SerializeField] private ToggleButton backButton = null!;
		[SerializeField] private Button backgroundButton = null!;

		[SerializeField] private TrackingRecipeDetailsView detailsView = null!;

		[SerializeField] private ToggleButtonGroup toggleButtonGroup = null!;
		/// <summary>
		/// Canvas groups made non-interactable for as long as this screen is open; Hide makes them
		/// interactable again.
		/// </summary>
		[SerializeField] private CanvasGroup[] disableGroups = null!;

		/// <summary>
		/// False while Show is still loading and after Hide, so Update ignores confirm and cancel
		/// input in those periods.
		/// </summary>
		public bool isReady { get; private set; }
		public event Action? onOpened;
		public event Action? onClosed;
		
		private List<TrackingRecipeView>? essenceViews;
		private List<TrackingRecipeView>? consumableViews;

		/// <summary>
		/// Data of the last selected view; null after each Show until a view is picked.
		/// </summary>
		private object? selectedItem;
		/// <summary>
		/// Set by RefreshItems when consumable slots 0 and 1 are both filled; it only blocks
		/// consumables, never essences.
		/// </summary>
		private bool isInventoryFull;
		/// <summary>
		/// Comes from Show's canCraft argument; when false, items can still be selected and
		/// inspected, but OnCraft refuses and the settlement warning is shown.
		/// </summary>
		private bool isAtSettlement;
		/// <summary>
		/// When true every cost check passes, no materials are spent and one craft closes the
		/// screen.
		/// </summary>
		private bool isFree;
		
		/// <summary>
		/// Free mode always passes; otherwise the selected item's cost must not exceed materials
		/// cast to int, e.g. cost 5 with 7 materials passes and cost 8 fails. Any other selection,
		/// including null, fails.
		/// </summary>
		private bool canAffordSelectedItem => isFree || selectedItem switch {
			ConsumableData cons => cons.craftCost <= (int) VoSingleton<RegionViewController>.I.stats.materials,
			EssenceData ess => ess.craftCost <= (int) VoSingleton<RegionViewController>.I.stats.materials,
			_ => false,
		};

		private void Awake() {
			// Starting at alpha 0 and inactive lets Show's fade-in begin from fully transparent.
			this.canvasGroup.alpha = 0;
			this.gameObject.SetActive(false);
		}

		private void Update() {
			if (!this.isReady) {
				return;
			}

			// Confirm and cancel input go through the same handlers as the buttons, so they are
			// bound by the same checks.
			if (VodeoInput.I.IsConfirmButtonDown()) {
				this.OnCraft();
			}

			if (VodeoInput.I.IsCancelButtonDown()) {
				this.OnBack();
			}
		}

		//----------------------------------------------------------------------
		public async Task Show(bool canCraft = true, bool everythingIsFree = false) {
			// isReady goes false first so Update ignores input during the awaits below; it only
			// becomes true as the last step.
			this.isReady = false;
			this.isAtSettlement = canCraft;
			this.isFree = everythingIsFree;
			
			this.gameObject.SetActive(true);
			// These listeners are added on every Show and removed in Hide, so Show and Hide are
			// meant to alternate.
			this.backgroundButton.onClick.AddListener(this.OnBack);
			this.backButton.onConfirm += this.OnBack;
			this.craftButton.onConfirm += this.OnCraft;
			
			// With no selection, UpdatePrompt hides every prompt and OnCraft returns at once.
			this.selectedItem = null;

			// In New Game Plus the recipes come from the biome's ngpBaseBiome when one is set;
			// otherwise the selected expedition's own biome is used.
			var biome = GlobalGameData.I.avatarData.isNewGamePlus && GlobalGameData.I.selectedExpedition.biome.ngpBaseBiome != null
				            ? GlobalGameData.I.selectedExpedition.biome.ngpBaseBiome
				            : GlobalGameData.I.selectedExpedition.biome;
			var trackingData = biome.trackingData;

			// Views are built once and kept across Shows; their data stays as it was on the first
			// Show, and the isFree flag is passed to it again below.
			if (this.essenceViews == null || this.essenceViews.Count == 0) {
				this.essenceViews = new List<TrackingRecipeView>();
				for (int i = 0; i < this.essenceViewMax; i++) {
					var view = this.essenceViewPool.Spawn<TrackingRecipeView>();

					// Only the first craftableEssences.Length slots receive data; later slots stay
					// in the list with hidden contents, so the grid always has essenceViewMax
					// entries.
					if (i < trackingData.craftableEssences.Length) {
						view.SetData(trackingData.craftableEssences[i], this.isFree);
					}
					else {
						view.SetContentsVisible(false);
					}
					
					// Every slot is subscribed, blank or not; data that is neither consumable nor
					// essence reaches OnViewSelect's default case.
					view.onSelect += this.OnViewSelect;
					view.transform.SetAsLastSibling();
					this.essenceViews.Add(view);
				}
			}
			
			if (this.consumableViews == null || this.consumableViews.Count == 0) {
				// Consumables flagged hideUntilUnlockConditions stay blank until the player has
				// unlocked conditions or is in New Game Plus.
				var unlockedConditions = GlobalGameData.I.avatarData.unlockedConditions || GlobalGameData.I.avatarData.isNewGamePlus;
				
				this.consumableViews = new List<TrackingRecipeView>();
				for (int i = 0; i < this.consumableViewMax; i++) {
					var view = this.consumableViewPool.Spawn<TrackingRecipeView>();

					if (i < trackingData.craftableConsumables.Length) {
						var data = trackingData.craftableConsumables[i];
						if (!data.hideUntilUnlockConditions || unlockedConditions) {
							view.SetData(data, this.isFree);
						}
						else {
							view.SetContentsVisible(false);
						}
					}
					else {
						view.SetContentsVisible(false);
					}

					view.onSelect += this.OnViewSelect;
					view.transform.SetAsLastSibling();
					this.consumableViews.Add(view);
				}
			}

			foreach (var view in this.essenceViews) {
				if (view.data is EssenceData essence) view.SetData(essence, this.isFree);
			}
			foreach (var view in this.consumableViews) {
				if (view.data is ConsumableData consumable) view.SetData(consumable, this.isFree);
			}

			this.diviningRodView.SetContentsVisible(false);

			this.detailsView.Clear();
			// RefreshItems needs the view lists built above and also resets the prompts through
			// UpdatePrompt.
			this.RefreshItems();

			// Input is disabled while assets load and for two more frames afterwards, and is
			// re-enabled before the fade starts.
			VodeoInput.I.AddDisableRequest();
			await BBAssetManager.I.WaitUntilAllLoaded();
			await Await.NextUpdate();
			await Await.NextUpdate();
			VodeoInput.I.RemoveDisableRequest();
			
			// The fade is not awaited, so isReady becomes true while alpha is still rising.
			this.canvasGroup.DOFade(1, 0.1f);

			ToggleButtonGroup.LoseFocusAll();
			// The toggle list is rebuilt after the views exist, and the first essence slot becomes
			// the default selection, which needs essenceViewMax of at least 1.
			ToggleButtonGroup.RegisterPendingFocus(this.toggleButtonGroup, 99);
			this.toggleButtonGroup.BuildSortedToggleList();
			this.toggleButtonGroup.defaultSelection = this.essenceViews[0].GetComponent<ToggleButton>();
			foreach (var disableGroup in this.disableGroups) {
				disableGroup.interactable = false;
			}

			// onOpened fires before isReady is set, so its handlers run while Update still ignores
			// input.
			this.onOpened?.Invoke();
			this.isReady = true;
		}

		
		public void Hide() {
			// Input stops at once, but the object stays active until the 0.1 second fade-out
			// completes.
			this.isReady = false;
			
			this.canvasGroup.DOFade(0, 0.1f).onComplete = () => {
				this.gameObject.SetActive(false);
			};
			this.backgroundButton.onClick.RemoveListener(this.OnBack);
			
			this.backButton.onConfirm -= this.OnBack;
			this.craftButton.onConfirm -= this.OnCraft;
			
			this.toggleButtonGroup.LoseFocus();
			ToggleButtonGroup.UnregisterPendingFocus(this.toggleButtonGroup);
			foreach (var disableGroup in this.disableGroups) {
				disableGroup.interactable = true;
			}

			// onClosed fires immediately, before the fade-out has finished.
			this.onClosed?.Invoke();
		}

		private void RefreshItems() {
			// Only slots 0 and 1 are checked, the same two that GetNextItemSlot searches.
			this.isInventoryFull = VoSingleton<RegionViewController>.I.stats.consumables[0] != null && VoSingleton<RegionViewController>.I.stats.consumables[1] != null;

			// Materials are read once as int; with 7 materials, an item costing 7 is craftable and
			// one costing 8 is not.
			var materials = (int) VoSingleton<RegionViewController>.I.stats.materials;
			
			// Views with null data are skipped, so blank slots are never marked.
			foreach (var view in this.essenceViews!) {
				if (view.data != null) {
					var essenceData = (EssenceData) view.data;
					var canAfford = this.isFree || essenceData.craftCost <= materials;
					view.SetCanCraft(canAfford);
				}
			}

			foreach (var view in this.consumableViews!) {
				if (view.data != null) {
					var consumableData = (ConsumableData) view.data;
					var canAfford = this.isFree || consumableData.craftCost <= materials;
					// Consumables also need a free slot: with both slots filled, every consumable
					// shows as uncraftable, even in free mode.
					view.SetCanCraft(canAfford && !this.isInventoryFull);
				}
			}
			
			this.UpdatePrompt();
		}

		/// <summary>
		/// Hides all four prompts, then shows at most one, checked in this order: full inventory
		/// (consumables only), not at a settlement, cannot afford, otherwise the craft prompt. A
		/// consumable picked away from a settlement with a full inventory shows only the inventory
		/// warning.
		/// </summary>
		private void UpdatePrompt() {
			this.costWarning.SetActive(false);
			this.inventoryFullWarning.SetActive(false);
			this.settlementWarning.SetActive(false);
			this.craftPrompt.SetActive(false);

			if (this.selectedItem != null) {
				if (this.isInventoryFull && this.selectedItem is ConsumableData) {
					this.inventoryFullWarning.SetActive(true);
				}
				else if (!this.isAtSettlement) {
					this.settlementWarning.SetActive(true);
				}
				else if (!this.canAffordSelectedItem) {
					this.costWarning.SetActive(true);
				}
				else if (this.selectedItem != null) {
					this.craftPrompt.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Returns the first empty index of consumable slots 0 and 1 (1 when slot 0 holds an item
		/// and slot 1 is empty), or -1 when both are filled.
		/// </summary>
		private int GetNextItemSlot() {
			for (var i = 0; i < 2; i++) {
				if (VoSingleton<RegionViewController>.I.stats.consumables[i] == null) {
					return i;
				}
			}

			return -1;
		}

		//----------------------------------------------
		// Event Handlers
		//----------------------------------------------

		private void OnViewSelect(TrackingRecipeView view) {
			// cost stays null for data of any other type, which leaves the craft button disabled
			// unless the screen is free.
			int? cost;
			switch (view.data) {
				case ConsumableData cons:
					this.detailsView.SetData(cons);
					cost = cons.craftCost;
					break;

				case EssenceData ess:
					this.detailsView.SetData(ess);
					cost = ess.craftCost;
					break;

				default:
					this.detailsView.Clear();
					cost = null;
					break;
			}

			this.selectedItem = view.data;
			// The button reflects only cost; the settlement and inventory rules are shown by
			// UpdatePrompt and enforced in OnCraft.
			this.craftButton.interactable = this.isFree || (cost != null && cost <= (int) VoSingleton<RegionViewController>.I.stats.materials);
			
			this.UpdatePrompt();
		}

		private void OnCraft() {
			// The guards follow UpdatePrompt's order, so a craft only goes through when the craft
			// prompt would be the one showing.
			if (this.selectedItem == null) {
				return;
			}
			
			// isInventoryFull holds the value from the last RefreshItems, which runs again after
			// every paid craft.
			if (this.isInventoryFull && this.selectedItem is ConsumableData) {
				return;
			}

			if (!this.isAtSettlement || !this.canAffordSelectedItem) {
				return;
			}
			
			switch (this.selectedItem) {
				case ConsumableData consumableData:
					SoundController.I.PlayOneShot(consumableData.craftSound);

					if (!this.isFree) {
						// Spending materials is started without waiting; the item is handed over
						// straight away.
						AsyncUtils.FireAndForget(() => VoSingleton<RegionViewController>.I.stats.materials.Lose(consumableData.craftCost));
					}

					// The consumable goes into the first empty slot that GetNextItemSlot finds.
					VoSingleton<RegionViewController>.I.stats.consumables[this.GetNextItemSlot()] = consumableData;
					VoSingleton<RegionViewController>.I.stats.onUpdateItems?.Invoke();
					
					AsyncUtils.FireAndForget(() => GlobalGameData.I.dialogueManager.Trigger(Dialogue.DialogueScriptTrigger.OnItemCrafted));
					break;

				case EssenceData essenceData:
					SoundController.I.PlayOneShot(essenceData.craftSound);

					if (!this.isFree) {
						AsyncUtils.FireAndForget(() => VoSingleton<RegionViewController>.I.stats.materials.Lose(essenceData.craftCost));
					}

					// An essence replaces whatever essence the stats already held.
					VoSingleton<RegionViewController>.I.stats.essence = essenceData;
					VoSingleton<RegionViewController>.I.stats.onUpdateItems?.Invoke();
					
					AsyncUtils.FireAndForget(() => GlobalGameData.I.dialogueManager.Trigger(Dialogue.DialogueScriptTrigger.OnItemCrafted));
					break;
			}

			// Free mode allows one craft and then closes; paid mode stays open and recomputes
			// affordability and inventory state for the next craft.
			if (this.isFree) {
				this.Hide();
			}
			else {
				this.RefreshItems();
			}
		}

		private void OnBack() {
			this.Hide();
		}
	}
}
