/*
 * Runs a two-phase tracking tutorial. When the region starts, the beast's fight action is replaced
 * by a scripted retreat, and phase 1 begins. Phase 1 keeps the avatar from stepping from the
 * settlement onto an adjacent cell. It plays a conversation when the beast first becomes visible
 * and advances once a beast buff is activated. Phase 2 clears the override, so fights proceed
 * normally. Phases subscribe in OnBegin and unsubscribe in OnEnd.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityAsync;
using Galnefen;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.AssetManagement;
using BeastBreaker.Resources;

namespace BeastBreaker.Expedition.Tutorials
{
    public class TrackingTutorial2Controller : TutorialController
    {
        [SerializeField] private Canvas canvas;

        [SerializeField] private AssetReferenceDialogueData tryFightBeastConvo;

        [SerializeField] private Tutorial2Phase1 phase1;
        [SerializeField] private Tutorial2Phase2 phase2;

        public override bool shouldShowScoringScreen => true;

        protected override void Init()
        {
            SetupPhases(phase1, phase2);
            canvas.worldCamera = Camera.main;

            VoSingleton<RegionViewController>.I.onStarted += OnStarted;
        }

        private void OnDestroy()
        {
            // During teardown the region view singleton may already be gone.
            if (VoSingleton<RegionViewController>.I == null)
            {
                return;
            }

            VoSingleton<RegionViewController>.I.onStarted -= OnStarted;
        }

        private void OnStarted()
        {
            // Only the fight action is overridden here; the beast keeps its own movement.
            VoSingleton<RegionViewController>.I.beast.fightBeastOverride = OnFightBeastOverride;

            NextPhase();
        }

        /// <summary>
        /// Unlike tutorial 1, the steps run one after another. The cells around the avatar are
        /// hidden, the exit handler finishes, the conversation plays, and only then does the avatar
        /// travel to the settlement.
        /// </summary>
        private async Task OnFightBeastOverride()
        {
            Region region = VoSingleton<RegionViewController>.I.region;
            RegionObject settlement = region.GetClosestObject(Vector3Int.zero, RegionObjectType.Settlement);
            RegionObject leavingObj = region.GetCell(VoSingleton<RegionViewController>.I.avatarCoords).regionObject;
            // Covers the avatar's cell and the cells within distance 1, each hidden in turn
            // because every call is awaited.
            foreach (RegionCell cell in region.GetCellsInRange(VoSingleton<RegionViewController>.I.avatarCoords, 1))
            {
                await cell.SetVisible(false);
            }

            if (leavingObj != null)
            {
                await leavingObj.OnAvatarExit(region);
            }

            await ShowConvo(tryFightBeastConvo);

            // Travel starts only after the conversation has closed.
            AsyncUtils.FireAndForget(() =>VoSingleton<RegionViewController>.I.GotoCoords(settlement.coords, true));
        }

        public override Task ShowConvo(AssetReferenceDialogueData dialogueData)
        {
            return VoSingleton<RegionViewController>.I.dialogueController.PlayDialogue(dialogueData);
        }
    }

    [Serializable]
    internal sealed class Tutorial2Phase1 : TutorialPhase
    {
        public AssetReferenceDialogueData introConvo;
        public AssetReferenceDialogueData goFurtherConvo;
        public AssetReferenceDialogueData discoverBeastConvo;

        public override void OnBegin()
        {
            VoSingleton<RegionViewController>.I.companions.gameObject.SetActive(false);
            VoSingleton<RegionViewController>.I.beast.onBecameVisible += OnRevealBeast;
            VoSingleton<RegionViewController>.I.preMoveValidation += PreMoveValidation;
            VoSingleton<RegionViewController>.I.stats.onUpdateBuff += OnUpdateBuff;

            // Started without awaiting, so the phase's handlers are already live while the intro
            // plays.
            AsyncUtils.FireAndForget(() =>ShowConvo(introConvo));
        }

        public override void OnEnd()
        {
            VoSingleton<RegionViewController>.I.beast.onBecameVisible -= OnRevealBeast;
            VoSingleton<RegionViewController>.I.preMoveValidation -= PreMoveValidation;
            VoSingleton<RegionViewController>.I.stats.onUpdateBuff -= OnUpdateBuff;
        }

        /// <summary>
        /// Only an activated buff advances the phase; other buff updates are ignored.
        /// </summary>
        private void OnUpdateBuff(RegionStats.BeastBuff buff)
        {
            if (buff.wasActivated)
            {
                VoSingleton<RegionViewController>.I.stats.onUpdateBuff -= OnUpdateBuff;
                NextPhase();
            }
        }

        /// <summary>
        /// Rejects a move only while the avatar is on the settlement and the target is within
        /// distance 1 of it. For example, a target at distance 1 returns false and plays
        /// goFurtherConvo, while a target at distance 2 returns true.
        /// </summary>
        private bool PreMoveValidation(Region region, Vector3Int coords)
        {
            RegionObject settlement = region.GetClosestObject(Vector3Int.zero, RegionObjectType.Settlement);
            if (VoSingleton<RegionViewController>.I.avatarCoords == settlement.coords &&
                region.GetDistance(coords, settlement.coords) <= 1)
            {
                AsyncUtils.FireAndForget(() =>ShowConvo(goFurtherConvo));
                return false;
            }

            return true;
        }

        private void OnRevealBeast()
        {
            // Unsubscribing first makes discoverBeastConvo play only on the first reveal.
            VoSingleton<RegionViewController>.I.beast.onBecameVisible -= OnRevealBeast;
            AsyncUtils.FireAndForget(() =>ShowConvo(discoverBeastConvo));
        }
    }

    [Serializable]
    internal sealed class Tutorial2Phase2 : TutorialPhase
    {
        public AssetReferenceDialogueData introConvo;

        public override async void OnBegin()
        {
            VoSingleton<RegionViewController>.I.beast.fightBeastOverride = null;
            await ShowConvo(introConvo);
        }

        public override void OnEnd()
        {
        }
    }
}
