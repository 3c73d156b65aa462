/*
 * Drives a beast across the expedition region map: it loads the beast's tracking sprite, moves the
 * beast after each avatar move and opens the fight prompt when the beast and the avatar share a
 * cell. PostAvatarMove resets the per-turn step budget from speed, and Move then takes one step at
 * a time, calling itself again while steps remain. Each step goes to an override cell if one is
 * given, otherwise toward the nearest corruption pool or lure, otherwise toward the nearest
 * settlement. MoveToCell clears the target cell, moves the beast, leaves tracks on the old cell
 * and prompts a fight on contact. Eating a pool gains a crystal and applies that pool's buff,
 * which can raise speed for later turns.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Beasts;
using BeastBreaker.Expedition;
using DG.Tweening;
using Shared;
using System;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen;

namespace BeastBreaker.RegionObjects
{
    public class Beast : Expedition.RegionObject
    {
        /// <summary>
        /// Awaited after the base visibility handling in OnBecomeVisible.
        /// </summary>
        public AsyncCallback           onBecameVisible = new AsyncCallback();
        /// <summary>
        /// When set, PromptFight awaits this instead of offering the ambush, sneak or not-yet
        /// choices.
        /// </summary>
        public Func<Task>              fightBeastOverride;
        /// <summary>
        /// A non-null result makes Move step to that coordinate instead of seeking pools or
        /// settlements. Null falls back to the normal targeting.
        /// </summary>
        public Func<Vector3Int?> moveOverride;

        [Header("Beast")]
        public int strengthPerCrystal = 5;
        public ShakeDefinition crystalShake;
        public ShakeDefinition stepShake;

        /// <summary>
        /// The sound is picked by how many corruption pools remain after one is eaten: two or more
        /// play consumePool1, one plays consumePool2, none plays consumePool3.
        /// </summary>
        [FMODUnity.EventRef] public string consumePool1;
        [FMODUnity.EventRef] public string consumePool2;
        [FMODUnity.EventRef] public string consumePool3;

        /// <summary>
        /// Makes PromptFight treat every encounter as the avatar's move, so the ambush branch is
        /// never taken.
        /// </summary>
        public bool alwaysAllowIgnore { get; set; }
        /// <summary>
        /// While true, OnAvatarEnter and Move return at once, without even the base enter handling.
        /// </summary>
        public bool isFrozen { get; set; }

        /// <summary>
        /// Steps per turn. The Speed buff increments it, and PostAvatarMove copies it into
        /// speedLeftThisTurn each turn.
        /// </summary>
        public int speed          { get; set; } = 1;
        /// <summary>
        /// Eating a pool or stepping onto a settlement sets this to zero, which ends the recursion
        /// in Move for this turn.
        /// </summary>
        private int speedLeftThisTurn;

        bool isTrackingComplete => RegionViewController.I.isTrackingComplete;

        
        /// <summary>
        /// The sprite is assigned to both the visible and fog renderers in the load callback. With
        /// an invalid key the sprites are left unchanged and only a warning is logged.
        /// </summary>
        public void SetData(BeastIdentity identity)
        {
            if (identity.trackingSprite.RuntimeKeyIsValid())
            {
                BBAssetManager.I.Load<Sprite>(identity.trackingSprite, asset =>
                {
                    visibleSprite.sprite = asset;
                    fogSprite.sprite     = asset;

                }, BBAssetGroup.ExpeditionBeastSprites, "expedition beast sprite");
            }
            else
                Debug.LogWarning($"BeastIdentity {identity.name} is missing a tracking sprite!");
        }
        
        public override async Task OnAvatarEnter(Region region)
        {
            if (isFrozen)
                return;

            await base.OnAvatarEnter(region);

            await Await.Seconds(0.75f);
            // Passing true here means entering the beast's cell can never produce the
            // beast-initiated ambush.
            await PromptFight(region, true);
        }

        public async Task PostAvatarMove(Region region)
        {
            speedLeftThisTurn = speed;
            await Move(region);
        }

        public override async Task OnBecomeVisible(Region region)
        {
            await base.OnBecomeVisible(region);
            await onBecameVisible?.Invoke();
        }

        private async Task Move(Region region)
        {
            if (isTrackingComplete || isFrozen)
                return;

            Debug.Assert(coords != default);

            await Await.Seconds(0.2f);

            var avatarCoords = this.coords;
            var leastHeat = moveOverride?.Invoke();
            // Lures are sought alongside pools, but only a CorruptionPool at the next cell counts
            // as eaten below.
            var closestCrystal = region.GetClosestObject(coords, RegionObjectType.CorruptionPool, RegionObjectType.Lure);
            if (leastHeat != null)
            {
                var cell = region.GetCell(leastHeat.Value);
                await MoveToCell(region, cell);

                speedLeftThisTurn--;
                if (speedLeftThisTurn > 0)
                    await Move(region);
            }
            else if (closestCrystal != null)
            {
                // Settlement is passed among the types here but is left out of the settlement
                // search below, where a settlement is the goal.
                var path = region.GetPath(region.GetCell(coords), region.GetCell(closestCrystal.coords), null,
                    typeof(SpawnSite),
                    typeof(Settlement),
                    typeof(Character),
                    typeof(Clue));
                
                // On this early return the step counter is not decremented and Move does not
                // recurse.
                if (path == null || path.Count == 0)
                {
                    // The beast stays where it is this turn.
                    Debug.LogError("Beast failed to find path to next crystal!");
                    return;
                }

                // Index 1 is used as the next step after the start cell that was passed in.
                var nextStop             = path[1];
                // -1 means no pool was eaten this step. Otherwise it holds the pool's
                // crystalIndex, which selects the buff in GetBuffed.
                var crystalDecreasePower = -1;
                // The reference is kept so the pool's type and index can still be read after
                // DestroyObject.
                var removedObject        = nextStop.regionObject;

                if (nextStop.regionObject != null)
                {
                    await region.DestroyObject(nextStop.regionObject);
                    if (removedObject.type == RegionObjectType.CorruptionPool)
                    {
                        var pool = removedObject as CorruptionPool;
                        crystalDecreasePower = pool.crystalIndex;
                        speedLeftThisTurn    = 0;
                    }
                }

                await MoveToCell(region, nextStop);

                // Skipped if tracking completed during the step. Example: if one pool remains
                // after this one is eaten, count is 1 and consumePool2 plays.
                if (!isTrackingComplete && crystalDecreasePower != -1)
                {
                    var count = region.GetObjectCount(RegionObjectType.CorruptionPool);

                    if (count == 0)
                        SoundController.I.PlayOneShot(consumePool3);
                    else if (count == 1)
                        SoundController.I.PlayOneShot(consumePool2);
                    else
                        SoundController.I.PlayOneShot(consumePool1);

                    WorldCamera.I.shaker.Shake(crystalShake);

                    await region.stats.crystals.Gain(1);
                    GetBuffed(region, crystalDecreasePower);
                }
            }
            else
            {
                var closestSettlement = region.GetClosestObject(coords, RegionObjectType.Settlement);
                var path = region.GetPath(region.GetCell(coords), region.GetCell(closestSettlement.coords), null,
                    typeof(SpawnSite),
                    typeof(Character),
                    typeof(Clue));
                // The step onto a settlement sets the end condition below rather than destroying
                // the settlement object here.
                var nextStop = path[1];

                bool shouldDestroySettlement = false;
                var  occupant                = nextStop.regionObject;
                if (nextStop.regionObject != null && occupant.type  == RegionObjectType.Settlement)
                {
                    shouldDestroySettlement = true;
                    speedLeftThisTurn       = 0;
                }

                await MoveToCell(region, nextStop);

                if (!isTrackingComplete && shouldDestroySettlement)
                {
                    WorldCamera.I.shaker.Shake(crystalShake);
                    RegionViewController.I.SetEndCondition(RegionEndCondition.SettlementDestroyed);
                }
            }
            
            // Example in the pool and settlement branches, with speed 2 and nothing eaten: the
            // first step drops the counter to 1 and recurses, and the second step drops it to 0
            // and stops.
            if (!isTrackingComplete)
            {
                speedLeftThisTurn--;
                if (speedLeftThisTurn > 0)
                    await Move(region);
            }
        }

        async Task MoveToCell(Region region, RegionCell toCell)
        {
            var fromCell = region.GetCell(coords);

            var removedObject = toCell.regionObject;
            if (removedObject != null)
                await region.DestroyObject(removedObject);

            async Task UpdateBeastPositionAsync()
            {
                await region.MoveObject(this, toCell.coords);
            }

            // Facing follows the horizontal world-position change and is only updated when the
            // destination is visible.
            if (toCell.isVisible)
            {
                if (toCell.GetWorldPosition().x > fromCell.GetWorldPosition().x)
                    FaceRight();
                else
                    FaceLeft();
            }

            AsyncUtils.FireAndForget(UpdateBeastPositionAsync);

            //Do this after moving the beast so the track is destroyed AFTER the event fires
            region.SpawnObject(RegionViewController.I.objectPrefabs[RegionObjectType.Tracks], fromCell.coords);
            
            RegionViewController.I.ReformateParty();
            if (toCell.isVisible)
            {
                WorldCamera.I.shaker.Shake(stepShake);
            }

            // Contact caused by the beast's own move passes false, which leaves the ambush branch
            // of PromptFight open.
            if (toCell.coords == RegionViewController.I.avatarCoords)
            {
                await Await.Seconds(0.75f);
                await PromptFight(region, false);
            }
        }

        /// <summary>
        /// An unfinished rescue mission always resolves as not yet. Otherwise an ambush happens
        /// with probability equal to the crystal percent, only when the beast moved onto the
        /// avatar. Example: a percent of 0.4 gives a 40% chance. Any other case offers the sneak
        /// choice.
        /// </summary>
        private async Task PromptFight(Region region, bool wasAvatarMove)
        {
            if (fightBeastOverride != null)
            {
                await fightBeastOverride();
                return;
            }

            var crystalPercent = region.stats.crystals.percent;
            if (alwaysAllowIgnore)
                wasAvatarMove = true;

            if (RegionViewController.I.isRescueMission && !RegionViewController.I.didRescueCharacter)
            {
                await RegionViewController.I.choice.ResolveNotYet();
            }
            else if (UnityEngine.Random.value < crystalPercent && !wasAvatarMove) //If beast stepped on avatar, go for the ambush
            {
                region.stats.attackType = RegionStats.AttackType.BeastSurprise;
                // wasAvatarMove is always false on this branch.
                await RegionViewController.I.choice.ResolveAmbushChoice(wasAvatarMove);
                RegionViewController.I.SetEndCondition(RegionEndCondition.FightInitiatedByBeast);
            }
            else
            {
                // Only the SneakAttack choice below sets an end condition; any other result lets
                // the expedition continue.
                region.stats.attackType = wasAvatarMove ? RegionStats.AttackType.PlayerSurprise : RegionStats.AttackType.Normal;
                var result = await RegionViewController.I.choice.ResolveSneakChoice(wasAvatarMove);
                if (result == RegionChoice.SneakAttack)
                {
                    RegionViewController.I.SetEndCondition(RegionEndCondition.FightInitiatedByPlayer);
                }
            }
        }

        /// <summary>
        /// The buff is chosen by the eaten pool's crystalIndex. Stat gains are started without
        /// being awaited, and New Game Plus raises the amounts: 10 instead of 3 for strength and
        /// defense, and 5 instead of 3 for level.
        /// </summary>
        private void GetBuffed(Region region, int crystalIndex)
        {
            var stats = RegionViewController.I.beastStats;
            var buff = region.stats.beastBuffs[crystalIndex];
            switch (buff.type)
            {
                case RegionStats.BeastBuffType.Strength:
                {
                    var gainStr = GlobalGameData.I.avatarData.isNewGamePlus? 10 : 3;
                    AsyncUtils.FireAndForget(() => stats.strength.Gain(gainStr, false));
                    break;
                }
                case RegionStats.BeastBuffType.Defense:
                {
                    var gainGrw = GlobalGameData.I.avatarData.isNewGamePlus? 10 : 3;
                    AsyncUtils.FireAndForget(() => stats.defense.Gain(gainGrw, false));
                    break;
                }
                case RegionStats.BeastBuffType.Aggro:
                {
                    // Aggro is lowered only when it is at least 1, so this path never takes it
                    // below zero.
                    if ((int) stats.aggro >= 1)
                        AsyncUtils.FireAndForget(() => stats.aggro.Lose(1));
                    else
                        Debug.LogWarning("Can't debuff rampage... it's too low.");

                    break;
                }
                case RegionStats.BeastBuffType.Speed:
                {
                    // This takes effect next turn, because the counter for the current turn was
                    // already zeroed when the pool was eaten.
                    speed++;
                    break;
                }
                case RegionStats.BeastBuffType.Level:
                {
                    var gainLvl = GlobalGameData.I.avatarData.isNewGamePlus? 5 : 3;
                    AsyncUtils.FireAndForget(() => stats.level.Gain(gainLvl, false));
                    break;
                }
            }

            // The buff is marked and listeners are notified even when the aggro debuff was
            // skipped.
            buff.wasActivated = true;
            region.stats.onUpdateBuff?.Invoke(buff);
        }

    }
}
