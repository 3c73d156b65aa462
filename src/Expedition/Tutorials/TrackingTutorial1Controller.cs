/*
 * Runs a four-phase scripted tracking tutorial on top of the region view. Init hands the phases to
 * the base controller and subscribes to the region view's start and crafting-screen events. Once
 * the region starts, the beast's movement is replaced by a fixed looping path and its fight action
 * by a return to the settlement, and the first phase begins. Each phase subscribes to region
 * events in OnBegin, unsubscribes in OnEnd and calls NextPhase when its goal is met. Two material
 * pickups reveal the beast, a revealed trait leads to crafting, essence leads to the last phase,
 * and that phase clears the fight override.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityAsync;
using Galnefen;
using DG.Tweening;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.AssetManagement;
using BeastBreaker.Resources;

namespace BeastBreaker.Expedition.Tutorials
{
    public class TrackingTutorial1Controller : TutorialController
    {
        /// <summary>
        /// Its world camera is set to the main camera in Init, since a serialized reference cannot
        /// point at the scene camera ahead of time.
        /// </summary>
        [SerializeField] private Canvas canvas;
        [SerializeField] private AssetReferenceDialogueData tryFightBeastConvo;
        [SerializeField] private AssetReferenceDialogueData craftingConvoA;
        [SerializeField] private AssetReferenceDialogueData craftingConvoB;

        [SerializeField] private Tutorial1Phase1 phase1;
        [SerializeField] private Tutorial1Phase2 phase2;
        [SerializeField] private Tutorial1Phase3 phase3;
        [SerializeField] private Tutorial1Phase4 phase4;

        /// <summary>
        /// Eight coordinates whose components each sum to zero, visited in a loop by
        /// OnMoveOverride; the first entry is the cell where Tutorial1Generator spawns the beast.
        /// </summary>
        private Vector3Int[] beastPath = new Vector3Int[]
        {
            new Vector3Int(-2, 1, 1),
            new Vector3Int(-2, 2, 0),
            new Vector3Int(-1, 2, -1),
            new Vector3Int(0, 1, -1),
            new Vector3Int(0, 0, 0),
            new Vector3Int(0, -1, 1),
            new Vector3Int(-1, -1, 2),
            new Vector3Int(-2, 0, 2),
        };

        /// <summary>
        /// Starts at 0, the beast's spawn cell, so the first move goes to index 1.
        /// </summary>
        private int beastPathIndex;
        /// <summary>
        /// Makes craftingConvoA play only on the first opening of the crafting screen, whatever the
        /// phase.
        /// </summary>
        private bool hasOpenedCraftingScreen;

        public override bool shouldShowScoringScreen => true;

        protected override void Init()
        {
            // The four phases are passed in order 1 to 4.
            SetupPhases(phase1, phase2, phase3, phase4);
            canvas.worldCamera = Camera.main;
            // The beast overrides are installed only when the region reports it has started, not
            // here.
            VoSingleton<RegionViewController>.I.onStarted += OnStarted;
            VoSingleton<RegionViewController>.I.recipesViewController.onOpened += OnOpenCraftingScreen;
        }

        private void OnDestroy()
        {
            // During teardown the region view singleton may already be gone, and dereferencing it
            // to unsubscribe would throw.
            if (VoSingleton<RegionViewController>.I == null)
            {
                return;
            }

            VoSingleton<RegionViewController>.I.onStarted -= OnStarted;
            VoSingleton<RegionViewController>.I.recipesViewController.onOpened -= OnOpenCraftingScreen;
        }

        private void OnStarted()
        {
            // With both overrides in place, NextPhase enters phase 1.
            VoSingleton<RegionViewController>.I.beast.moveOverride = OnMoveOverride;
            VoSingleton<RegionViewController>.I.beast.fightBeastOverride = OnFightBeastOverride;

            NextPhase();
        }

        private Vector3Int? OnMoveOverride()
        {
            // The index wraps with modulo, so the beast loops forever: from index 7, (7 + 1) % 8 =
            // 0 returns (-2, 1, 1) again.
            beastPathIndex = (beastPathIndex + 1) % beastPath.Length;
            return beastPath[beastPathIndex];
        }

        /// <summary>
        /// Replaces a fight with a scripted retreat. It runs the exit handler of any object on the
        /// avatar's cell and sends the avatar to the settlement nearest the origin. Both are
        /// fire-and-forget, so tryFightBeastConvo starts without waiting for them.
        /// </summary>
        private async Task OnFightBeastOverride()
        {
            Region region = VoSingleton<RegionViewController>.I.region;
            RegionObject settlement = region.GetClosestObject(Vector3Int.zero, RegionObjectType.Settlement);
            RegionObject leavingObj = region.GetCell(VoSingleton<RegionViewController>.I.avatarCoords).regionObject;
            if (leavingObj != null)
            {
                AsyncUtils.FireAndForget(() =>leavingObj.OnAvatarExit(region));
            }

            AsyncUtils.FireAndForget(() =>VoSingleton<RegionViewController>.I.GotoCoords(settlement.coords, true));

            await ShowConvo(tryFightBeastConvo);
        }

        /// <summary>
        /// Async void event handler. On the first opening it plays craftingConvoA and, if phase 3
        /// is current, follows it with craftingConvoB once A has finished. On a later opening in
        /// phase 3 it plays only B.
        /// </summary>
        private async void OnOpenCraftingScreen()
        {
            if (!hasOpenedCraftingScreen)
            {
                hasOpenedCraftingScreen = true;
                await ShowConvo(craftingConvoA);
            }

            if (currentPhase is Tutorial1Phase3)
            {
                // Unsubscribing before the await keeps a reopening during the conversation from
                // playing craftingConvoB a second time.
                VoSingleton<RegionViewController>.I.recipesViewController.onOpened -= OnOpenCraftingScreen;
                await ShowConvo(craftingConvoB);
            }
        }

        public override Task ShowConvo(AssetReferenceDialogueData dialogueData)
        {
            // Returns the dialogue task, so callers can await the end of the conversation.
            return VoSingleton<RegionViewController>.I.dialogueController.PlayDialogue(dialogueData);
        }
    }

    /// <summary>
    /// Phase 1 hides the beast and its panels and waits for material pickups before revealing the
    /// beast.
    /// </summary>
    [Serializable]
    internal sealed class Tutorial1Phase1 : TutorialPhase
    {
        public AssetReferenceDialogueData introConvo;
        public AssetReferenceDialogueData firstBerryConvo;
        public AssetReferenceDialogueData beastAppearConvo;
        public TutorialPrompt berryPrompt;

        private int collectedBerries;

        public override async void OnBegin()
        {
            // Both panels are made invisible without being disabled; the second pickup fades them
            // back in.
            VoSingleton<RegionViewController>.I.beastStatsView.GetComponent<CanvasGroup>().alpha = 0;
            VoSingleton<RegionViewController>.I.trackingCorruptionPoolsViewController.GetComponent<CanvasGroup>().alpha = 0;
            VoSingleton<RegionViewController>.I.companions.gameObject.SetActive(false);
            VoSingleton<RegionViewController>.I.beast.gameObject.SetActive(false);
            // The beast is frozen and removed from its cell, so it neither moves nor occupies that
            // cell until it is put back on the second pickup.
            VoSingleton<RegionViewController>.I.beast.isFrozen = true;
            AsyncUtils.FireAndForget(() =>VoSingleton<RegionViewController>.I.region.GetCell(VoSingleton<RegionViewController>.I.beast.coords)
                .SetObject(null, false));

            // Subscribing before the intro conversation means pickups made during it are still
            // counted.
            VoSingleton<RegionViewController>.I.stats.materials.onGain += OnGainMaterials;
            await ShowConvo(introConvo);
            // The berry prompt appears only after the intro conversation ends.
            AsyncUtils.FireAndForget(() =>berryPrompt.Show());
        }

        public override void OnEnd()
        {
            VoSingleton<RegionViewController>.I.stats.materials.onGain -= OnGainMaterials;
        }

        /// <summary>
        /// Counts every material gain. The first plays firstBerryConvo and the second reveals the
        /// beast. From the third on, only the prompt is hidden.
        /// </summary>
        private async Task OnGainMaterials(ResourceChangeRecord record)
        {
            AsyncUtils.FireAndForget(() =>berryPrompt.Hide());
            collectedBerries++;
            if (collectedBerries == 1)
            {
                AsyncUtils.FireAndForget(() =>berryPrompt.Hide());
                await ShowConvo(firstBerryConvo);
            }
            else if (collectedBerries == 2)
            {
                VoSingleton<RegionViewController>.I.beast.gameObject.SetActive(true);
                // Places the beast object back into its current cell and turns it to face left.
                AsyncUtils.FireAndForget(() =>VoSingleton<RegionViewController>.I.region.GetCell(VoSingleton<RegionViewController>.I.beast.coords)
                    .SetObject(VoSingleton<RegionViewController>.I.beast, false));
                VoSingleton<RegionViewController>.I.region.GetCell(VoSingleton<RegionViewController>.I.beast.coords).regionObject.FaceLeft();
                await Await.Seconds(0.5f);
                // Not awaited, so this fade runs alongside the beast stats fade below.
                VoSingleton<RegionViewController>.I.trackingCorruptionPoolsViewController.GetComponent<CanvasGroup>().DOFade(1, 1);
                // Waits for the one-second fade-in so both panels are fully visible before the
                // conversation starts.
                await new WaitForTween(VoSingleton<RegionViewController>.I.beastStatsView.GetComponent<CanvasGroup>().DOFade(1, 1));
                await Await.Seconds(0.5f);
                await ShowConvo(beastAppearConvo);
                // The phase advances only after beastAppearConvo finishes.
                NextPhase();
            }
        }
    }

    /// <summary>
    /// Phase 2 lets the beast move, limits recon to adjacent cells and waits for the first trait
    /// reveal.
    /// </summary>
    [Serializable]
    internal sealed class Tutorial1Phase2 : TutorialPhase
    {
        public AssetReferenceDialogueData traitRevealedConvo;
        public TutorialPrompt reconPrompt;

        public override async void OnBegin()
        {
            VoSingleton<RegionViewController>.I.onlyAllowAdjacentRecon = true;
            VoSingleton<RegionViewController>.I.onBeastTraitRevealed += OnTraitRevealed;
            // Unfrozen, the beast now moves, with its moves supplied by the controller's
            // moveOverride.
            VoSingleton<RegionViewController>.I.beast.isFrozen = false;
            AsyncUtils.FireAndForget(() =>reconPrompt.Show());
        }

        public override void OnEnd()
        {
            VoSingleton<RegionViewController>.I.onBeastTraitRevealed -= OnTraitRevealed;
        }

        /// <summary>
        /// Any trait reveal ends the phase, once traitRevealedConvo has finished.
        /// </summary>
        private async Task OnTraitRevealed(RegionViewController.RevealDetail revealDetail)
        {
            AsyncUtils.FireAndForget(() =>reconPrompt.Hide());
            await ShowConvo(traitRevealedConvo);
            NextPhase();
        }
    }

    /// <summary>
    /// Phase 3 waits until the player holds essence, showing a crafting prompt on the first opening
    /// of the crafting screen.
    /// </summary>
    [Serializable]
    internal sealed class Tutorial1Phase3 : TutorialPhase
    {
        public TutorialPrompt craftEssencePrompt;

        public override async void OnBegin()
        {
            VoSingleton<RegionViewController>.I.recipesViewController.onOpened += OnOpenCraftingScreen;
            VoSingleton<RegionViewController>.I.stats.onUpdateItems += OnUpdateItems;

            // If essence already exists when the phase begins, the phase advances at once.
            if (VoSingleton<RegionViewController>.I.stats.essence != null)
            {
                NextPhase();
            }
        }

        public override void OnEnd()
        {
            VoSingleton<RegionViewController>.I.recipesViewController.onOpened -= OnOpenCraftingScreen;
            VoSingleton<RegionViewController>.I.stats.onUpdateItems -= OnUpdateItems;
        }

        /// <summary>
        /// Checked on every item update; unsubscribing before NextPhase stops later updates from
        /// advancing again.
        /// </summary>
        private void OnUpdateItems()
        {
            if (VoSingleton<RegionViewController>.I.stats.essence != null)
            {
                VoSingleton<RegionViewController>.I.stats.onUpdateItems -= OnUpdateItems;
                AsyncUtils.FireAndForget(() =>craftEssencePrompt.Hide());
                NextPhase();
            }
        }

        private async void OnOpenCraftingScreen()
        {
            // Unsubscribes first, so the prompt is shown only on the first opening during this
            // phase.
            VoSingleton<RegionViewController>.I.recipesViewController.onOpened -= OnOpenCraftingScreen;
            AsyncUtils.FireAndForget(() =>craftEssencePrompt.Show());
        }
    }

    /// <summary>
    /// Phase 4 restores the beast's normal fight action and plays a closing conversation.
    /// </summary>
    [Serializable]
    internal sealed class Tutorial1Phase4 : TutorialPhase
    {
        public AssetReferenceDialogueData convo;

        public override void OnBegin()
        {
            // Clearing the override stops fights from being redirected to the settlement.
            VoSingleton<RegionViewController>.I.beast.fightBeastOverride = null;
            // OnBegin is synchronous, so the conversation is started without awaiting it.
            AsyncUtils.FireAndForget(() =>ShowConvo(convo));
        }

        public override void OnEnd()
		{
		}
    }
}
