/*
 * Runs the tracking phase of an expedition on a generated region map. OnReceivedData stores the
 * expedition, autosaves, starts audio and starts Generate, which loads prefabs and builds the
 * region, retrying on a shifted seed until a settlement and a beast exist. Generate then rolls
 * beast modifiers and corruption-pool buffs, spawns companions and places the party on the
 * settlement. Once hasStarted is set, Update turns pointer or gamepad-cursor input into
 * highlights, companion targeting and moves through GotoCoords. Each move hides and reveals nearby
 * cells, fires the leave and enter callbacks, tries recon near the beast and lets the beast act. A
 * non-None end condition is handed to CompleteRegion, which goes to battle or shows the loss view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.RegionObjects;
using BeastBreaker.Resources;
using BeastBreaker.Save;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using Shared;
using TestSetup;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using GalnefenInputUtility;
using Galnefen;
using Galnefen.AssetManagement;
using Galnefen.Deck;
using Galnefen.Shared.UI;
using Random = UnityEngine.Random;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Receives its ExpeditionData through OnReceivedData and owns the region, beast stats, reveal
    /// deck and end condition that the tracking views and objects read.
    /// </summary>
    public class RegionViewController : VoSingleton<RegionViewController>, ISceneDataReceiver
    {
        /// <summary>
        /// Kinds of beast information a recon can uncover. Generate adds Element to revealDeck, and
        /// adds Strength and Weakness only when conditions are revealed; None is never added.
        /// </summary>
        public enum RevealDetail
        {
            None,
            Element,
            Strength,
            Weakness
        }
        
        /// <summary>
        /// Colors for floating stamp text. PerformRecon uses beastTraitRevealedColor for every
        /// trait reveal.
        /// </summary>
        [Header("Stamp Colors")]
        public Color beastTraitRevealedColor = Color.yellow;
        public Color companionAbilityColor = Color.yellow;
        public Color crytalLearnedBonusColor = Color.yellow;
        public Color gainedMaterialsColor = Color.yellow;
        
        /// <summary>
        /// Upper bound on region generation retries. Generate throws once numAttempts reaches it,
        /// so seed offsets 0 through 99 are tried.
        /// </summary>
        private int maxGenerationAttempts = 100;
        /// <summary>
        /// The cell the party stands on. GotoCoords sets it only after travel finishes, so during
        /// the leave phase it still holds the old cell.
        /// </summary>
        public Vector3Int avatarCoords { get; private set; }
        public Region region { get; private set; }
        /// <summary>
        /// Only valid after Generate has assigned region.
        /// </summary>
        public RegionStats stats => region.stats;
        public Beast beast { get; private set; }
        public BeastIdentity beastIdentity { get; private set; }
        public BeastStats beastStats { get; private set; }
        public List<Companion> chosenCompanions { get; private set; }
        public ExpeditionData expeditionData { get; private set; }
        /// <summary>
        /// Filled by the asset load callbacks in Generate and used there to spawn the rescue
        /// character and the clue.
        /// </summary>
        public Dictionary<RegionObjectType, RegionObject> objectPrefabs { get; private set; }
        /// <summary>
        /// The beast details still to uncover. Its count right after setup becomes the recon
        /// resource's maximum.
        /// </summary>
        public VoDeck<RevealDetail> revealDeck { get; private set; }
        /// <summary>
        /// When true, TryGainRecon gives nothing while the avatar shares the beast's cell, so only
        /// a neighbouring cell yields recon.
        /// </summary>
        public bool onlyAllowAdjacentRecon { get; set; }
        public bool isTrackingComplete => endCondition != RegionEndCondition.None;
        public bool isRescueMission { get; private set; }
        public bool didRescueCharacter { get; private set; }
        public bool didFindClue { get; private set; }
        /// <summary>
        /// None until SetEndCondition is called. Generate resets it before the first placement, and
        /// GotoCoords checks it at the end of every move.
        /// </summary>
        public RegionEndCondition endCondition { get; private set; }
        /// <summary>
        /// Reads the current cell's object on every access, so it is false when the cell is empty.
        /// </summary>
        public bool isOnSettlement
        {
            get
            {
                var obj = region.GetCell(avatarCoords).regionObject;
                return obj != null && obj.type == RegionObjectType.Settlement;
            }
        }

        /// <summary>
        /// preMoveValidation can veto a click before any companion, re-click or move handling takes
        /// place. When it is null, UpdateControls treats the click as allowed.
        /// </summary>
        public AsyncCallback<Region, Vector3Int> onClickCoords;
        public Func<Region, Vector3Int, bool> preMoveValidation;

        /// <summary>
        /// GotoCoords awaits these two: leave fires before the old cells are hidden, and enter
        /// fires after the new cells are shown. onStarted fires once generation finishes, and
        /// onFailed fires when the region is lost.
        /// </summary>
        public AsyncCallback onAvatarEnterCell = new AsyncCallback();
        public AsyncCallback onAvatarLeaveCell = new AsyncCallback();
        public AsyncCallback onStarted = new AsyncCallback();
        public AsyncCallback onFailed = new AsyncCallback();
        /// <summary>
        /// Awaited at the end of PerformRecon with the detail that was just drawn.
        /// </summary>
        public AsyncCallback<RevealDetail> onBeastTraitRevealed =
            new AsyncCallback<RevealDetail>();
        
        public TrackingStatTracker statTracker;
        public Camera regionCamera;
        public GamepadCursor cursor;

        /// <summary>
        /// Event paths played as one-shots. The weakness, strength and stat sounds go with the
        /// matching reveal in PerformRecon; cannotUseCompanionSound is played by
        /// PlayCompanionErrorSound.
        /// </summary>
        [Header("Sounds")] 
        [FMODUnity.EventRef]
        public string discoverBeastWeakness;
        [FMODUnity.EventRef]
        public string discoverBeastStrength;
        [FMODUnity.EventRef]
        public string discoverBeastStat;
        [FMODUnity.EventRef]
        public string cannotUseCompanionSound;
        
        [Header("Views")]
        public RegionView view;
        public RegionStatsView statsView;
        public TrackingBeastTraitsView beastStatsView;
        public TrackingCorruptionPoolsViewController trackingCorruptionPoolsViewController;
        public GameObject tileHighlight;
        public TrackingTileInfoView tileInfoView;
        public AssetReferenceGameObject clueFindView;
        public ToggleButtonGroup leftGroup;
        public ToggleButtonGroup rightGroup;

        [Header("View Controllers")]
        public RegionChoiceController choice;
        public CompanionViewController companions;
        public TrackingLoseController gameOverView;
        public RitualLocationViewController ritualLocationViewController;
        public TrackingRecipesViewController recipesViewController;
        public TrackingDialogueTriggers dialogueController;
        public TrackingParty party;

        [Header("Beast Buff Icons")]
        public Sprite beastBuffSpeed;
        public Sprite beastBuffLevel;
        public Sprite beastBuffAggro;
        public Sprite beastBuffStrength;
        public Sprite beastBuffDefense;
        
        /// <summary>
        /// Loaded in Generate together with the biome's object list. Each becomes an objectPrefabs
        /// entry keyed by its type, or becomes the cell prefab if it has no RegionObject.
        /// </summary>
        [Header("Universal Objects")]
        public AssetReferenceGameObject beastPrefab;
        public AssetReferenceGameObject lurePrefab;
        public AssetReferenceGameObject cluePrefab;
        public AssetReferenceGameObject characterPrefab;
        
        /// <summary>
        /// True from Generate until the first PerformRecon, which opens the beast stats panel
        /// before revealing its first detail.
        /// </summary>
        private bool firstReveal;
        /// <summary>
        /// Holds Update back until Generate has placed the party and set the cursor extents.
        /// </summary>
        private bool hasStarted;
        /// <summary>
        /// The cell under the cursor on the previous frame. UpdateCursor refreshes the highlight,
        /// tile info and aim state only when this changes.
        /// </summary>
        private RegionCell highlightedCell;
        /// <summary>
        /// True while UpdateControls is awaiting a click's result, so Update ignores all input
        /// until that action completes.
        /// </summary>
        private bool isResolving;

        /// <summary>
        /// The expedition whose clue was spawned in this region. It is null when no clue was
        /// generated, and then clueQuest is null too.
        /// </summary>
        private ExpeditionData clueExpedition;
        private QuestData clueQuest => clueExpedition?.quest;
        
        /// <summary>
        /// Stays -1 when no clue is spawned. Otherwise it holds the expedition's cluesFound at
        /// spawn time: with 2 clues found, the index is 2, the log shows clue 3, and battle
        /// receives 2.
        /// </summary>
        private int clueIndex = -1;

        public override void Awake()
        {
            base.Awake();
            // Tile info starts hidden; UpdateCursor shows it once a cell is highlighted.
            tileInfoView.Hide();
        }

        /// <summary>
        /// These subscriptions are undone in OnDisable. CompleteRegion disables this component,
        /// which detaches the cursor and panel handlers.
        /// </summary>
        void OnEnable()
        {
            cursor.onPushLeftExtent += FocusOnLeftSide;
            cursor.onPushRightExtent += FocusOnRightSide;
            statsView.onNavigateAway += ReturnCursorFromLeft;
            beastStatsView.onNavigateAway += ReturnCursorFromRight;
            
            HideTileHighlight();
        }

        void OnDisable()
        {
            cursor.onPushLeftExtent -= FocusOnLeftSide;
            cursor.onPushRightExtent -= FocusOnRightSide;
            statsView.onNavigateAway -= ReturnCursorFromLeft;
            beastStatsView.onNavigateAway -= ReturnCursorFromRight;
        }
        
        /// <summary>
        /// Input is ignored until generation finishes, while a click resolves and while dialogue
        /// plays. The cursor is updated before the controls on every frame.
        /// </summary>
        void Update()
        {
            if (isResolving || !hasStarted || dialogueController.isPlayingDialogue) return;
            
            UpdateCursor();
            UpdateControls();
        }

        private void UpdateCursor()
        {
            // Mouse mode with no active pointer hides the gamepad cursor and, below, clears any
            // highlight.
            var usingMouse = PlatformState.isUsingMouse && !GalnefenInput.I.hasActivePointer;
            var showCursor = !ToggleButtonGroup.IsAnythingFocusedOrPending("Default") && !usingMouse;
            cursor.gameObject.SetActive(showCursor);
            
            // The gamepad cursor takes priority over the pointer. With neither active, the lookup
            // uses the world origin.
            var worldMousePosition = Vector3.zero;

            if (cursor.isEnabled)
            {
                worldMousePosition = cursor.transform.position;
            }
            else if (GalnefenInput.I.hasActivePointer)
            {
                var clickRay = regionCamera.ScreenPointToRay(GalnefenInput.I.currentPointer.Value.screenPosition);

                // The pointer ray is intersected with a plane through the world origin whose
                // normal points back along this transform's forward axis, giving the map point
                // under the pointer.
                var plane = new Plane(-transform.forward, Vector3.zero);
                plane.Raycast(clickRay, out var distance);
                worldMousePosition = clickRay.GetPoint(distance);
            }
                
            var highlightedCell = view.GetCellAtPoint(worldMousePosition);
            
            // Any focused or pending button group, or mouse mode without a pointer, clears the
            // highlight even when a cell lies under the point.
            if (ToggleButtonGroup.IsAnythingFocusedOrPending("Default") || usingMouse)
            {
                highlightedCell = null;
            }

            // Everything below runs only when the highlighted cell changes, so tile info and aim
            // state are not reset on every frame.
            if (highlightedCell != this.highlightedCell)
            {
                this.highlightedCell = highlightedCell;
                tileHighlight.gameObject.SetActive(this.highlightedCell != null);

                if (this.highlightedCell != null)
                {
                    tileHighlight.transform.position = view.GetViewForCell(highlightedCell).transform.position;

                    // Shows the last object seen in the cell. A cell never seen gets the unknown
                    // tile, and a seen cell with no remembered object gets the empty tile.
                    if (this.highlightedCell.lastVisibleObj != null)
                    {
                        tileInfoView.Show(this.highlightedCell.lastVisibleObj);
                    }
                    else if (!this.highlightedCell.wasVisible)
                    {
                        tileInfoView.ShowUnknown();
                    }
                    else
                    {
                        tileInfoView.ShowEmpty();
                    }

                    // While a companion ability is active, the aiming cursor shows whether the
                    // selected companion can target this cell.
                    if (companions.isUsingCompanion)
                    {
                        if (companions.selectedCompanion.IsValidTarget(region, this.highlightedCell.coords))
                        {
                            BBToolbox.I.cursor.SetAiming(true);
                        }
                        else
                        {
                            BBToolbox.I.cursor.SetAimingDisabled(true);
                        }
                    }
                }
                else
                {
                    // Moving off the map turns aiming off while a companion is in use.
                    if (companions.isUsingCompanion)
                    {
                        BBToolbox.I.cursor.SetAiming(false);
                    }
                    
                    tileInfoView.Hide();
                }
            }
        }

        /// <summary>
        /// Reads one frame of input. Hotswap directions move focus to a side group and end the
        /// frame. Cancel drops an active companion. An interact press over a usable map resolves a
        /// click.
        /// </summary>
        async void UpdateControls()
        {
            if (ToggleButtonGroup.IsAnythingFocusedOrPending("Default")) return;

            if (GalnefenInput.I.IsLeftButtonDown("Hotswap") ||
                GalnefenInput.I.IsUpButtonDown("Hotswap") ||
                GalnefenInput.I.IsDownButtonDown("Hotswap") )
            {
                leftGroup.Focus();
                return;
            }

            if (GalnefenInput.I.IsRightButtonDown("Hotswap"))
            {
                rightGroup.Focus();
                return;
            }
            
            if (GalnefenInput.I.IsCancelButtonDown("Default") && companions.isUsingCompanion)
            {
                companions.CancelCompanion();
            }

            // The map takes clicks only from an active pointer or the enabled gamepad cursor.
            var isMapUsable = GalnefenInput.I.hasActivePointer || cursor.isEnabled;

            if (GalnefenInput.I.IsActionDown("Tracking/Interact") && isMapUsable && !companions.onFirstSelectedFrame)
            {
                var worldMousePosition = Vector3.zero;
                
                if (cursor.isEnabled)
                {
                    worldMousePosition = cursor.transform.position;
                }
                else if (GalnefenInput.I.hasActivePointer)
                {
                    var clickRay = regionCamera.ScreenPointToRay(GalnefenInput.I.currentPointer.Value.screenPosition);
                    
                    var plane = new Plane(-(transform.forward), Vector3.zero);
                    plane.Raycast(clickRay, out var distance);
                    worldMousePosition = clickRay.GetPoint(distance);
                }

                var cell = view.GetCellAtPoint(worldMousePosition);
                
                // isResolving stays true across every await below, so Update will not start a
                // second action. It is cleared even when the point hit no cell.
                isResolving = true;
                
                if (cell != null)
                {
                    // The order of these branches matters. A companion ability takes any clicked
                    // cell first. Next, clicking the avatar's own cell re-triggers that cell's
                    // object. An open or non-blocking cell then starts a move, and a blocked cell
                    // only plays its sound.
                    if (preMoveValidation?.Invoke(region, cell.coords) ?? true)
                    {
                        if (companions.isUsingCompanion)
                        {
                            // The companion's target is recorded before its click handler runs.
                            companions.selectedCompanion.lastTargetedCoords = cell.coords;
                            await companions.selectedCompanion.OnClickCoords(region, cell.coords);
                        }
                        else if (cell.coords == avatarCoords)
                        {
                            var obj = region.GetCell(avatarCoords).regionObject;
                            if (obj != null)
                            {
                                await obj.OnReClicked(region);
                            }
                        }
                        else if (cell.regionObject == null || !cell.regionObject.blocksPath)
                        {
                            await GotoCoords(cell.coords);
                        }
                        else if (cell.regionObject != null && cell.regionObject.blocksPath)
                        {
                            // A path-blocking object is read as an Obstacle so its blockMoveSound
                            // can be played.
                            var obstacle = (cell.regionObject as Obstacle);
                            SoundController.I.PlayOneShot(obstacle.blockMoveSound);
                        }
                    }
                }
                
                isResolving = false;
            }

            // Keep the cursor enabled if no group is focused.
            if (ToggleButtonGroup.GetFocusedGroup("Default") == null && !cursor.enabled)
            {
                cursor.enabled = true;
            }
        }

        /// <summary>
        /// Builds the region for expeditionData. When a layout fails, it calls itself with
        /// numAttempts + 1, which shifts the seed by one. It throws RegionGenerationException once
        /// numAttempts reaches maxGenerationAttempts.
        /// </summary>
        async void Generate(int numAttempts = 0)
        {            
            if (numAttempts >= maxGenerationAttempts)
            {
                throw new RegionGenerationException($"Could not generate region after {numAttempts} attempts");
            }
                
            // In New Game Plus, a biome with ngpBaseBiome takes its tracking objects and generator
            // from that base biome. The background color, speed-buff flags, tutorial check and
            // move sound still come from expeditionData.biome.
            var biome = GlobalGameData.I.avatarData.isNewGamePlus && expeditionData.biome.ngpBaseBiome != null ? 
                expeditionData.biome.ngpBaseBiome : expeditionData.biome;

            // Replaced on every attempt, so a retry loads prefabs into a fresh dictionary.
            objectPrefabs = new Dictionary<RegionObjectType, RegionObject>();

            // Set by the first loaded asset that has a RegionCellView but no RegionObject; later
            // candidates are ignored.
            RegionCellView cellPrefab = default;

            // Load essential assets.
            BBAssetManager.I.Load<GameObject>(lurePrefab, asset =>
            {
                // Prefabs with the default type are skipped. Every other type must be unique
                // across all the loads, because Dictionary.Add throws on a repeated key.
                if (asset.TryGetComponent<RegionObject>(out var regionObj))
                {
                    if (regionObj.type != default)
                    {
                        objectPrefabs.Add(regionObj.type, regionObj);
                    }
                }
                else if (cellPrefab == null)
                {
                    asset.TryGetComponent<RegionCellView>(out cellPrefab);
                }
            }, BBAssetGroup.Tracking, "lure tracking prefab");
            BBAssetManager.I.Load<GameObject>(beastPrefab, asset =>
            {
                if (asset.TryGetComponent<RegionObject>(out var regionObj))
                {
                    if (regionObj.type != default)
                    {
                        objectPrefabs.Add(regionObj.type, regionObj);
                    }
                }
                else if (cellPrefab == null)
                {
                    asset.TryGetComponent<RegionCellView>(out cellPrefab);
                }
            }, BBAssetGroup.Tracking, "beast tracking prefab");
            BBAssetManager.I.Load<GameObject>(cluePrefab, asset =>
            {
                if (asset.TryGetComponent<RegionObject>(out var regionObj))
                {
                    if (regionObj.type != default)
                    {
                        objectPrefabs.Add(regionObj.type, regionObj);
                    }
                }
                else if (cellPrefab == null)
                {
                    asset.TryGetComponent<RegionCellView>(out cellPrefab);
                }
            }, BBAssetGroup.Tracking, "clue tracking prefab");
            BBAssetManager.I.Load<GameObject>(characterPrefab, asset =>
            {
                if (asset.TryGetComponent<RegionObject>(out var regionObj))
                {
                    if (regionObj.type != default)
                    {
                        objectPrefabs.Add(regionObj.type, regionObj);
                    }
                }
                else if (cellPrefab == null)
                {
                    asset.TryGetComponent<RegionCellView>(out cellPrefab);
                }
            }, BBAssetGroup.Tracking, "character tracking prefab");

            // Load all potential object types.
            foreach (var objectRef in biome.trackingData.objects)
            {
                // Biome objects are sorted exactly like the universal prefabs above: they go into
                // objectPrefabs by type, or serve as the cell prefab.
                BBAssetManager.I.Load<GameObject>(objectRef, asset =>
                {
                    if (asset.TryGetComponent<RegionObject>(out var regionObj))
                    {
                        if (regionObj.type != default)
                        {
                            objectPrefabs.Add(regionObj.type, regionObj);
                        }
                    }
                    else if (cellPrefab == null)
                    {
                        asset.TryGetComponent<RegionCellView>(out cellPrefab);
                    }
                }, BBAssetGroup.Tracking, $"tracking object set in \"{expeditionData.biome.name}\" biome data");
            }

            // A tracking tutorial runs only outside New Game Plus, and only for a quest with a
            // valid tutorial reference.
            bool hasRegionTutorial =
                !GlobalGameData.I.avatarData.isNewGamePlus && 
                expeditionData.hasQuest &&
                expeditionData.quest.trackingTutorial.RuntimeKeyIsValid();

            // Strength and weakness conditions are rolled and revealable when the player has
            // unlocked them, when a tutorial quest unlocks them, or in New Game Plus. Otherwise
            // both modifiers get type None.
            bool shouldRevealConditions = GlobalGameData.I.avatarData.unlockedConditions ||
                ((hasRegionTutorial && expeditionData.quest.unlockConditions)) ||
                GlobalGameData.I.avatarData.isNewGamePlus;

            // Only the first attempt instantiates it; a retry keeps that tutorial.
            if (hasRegionTutorial && numAttempts == 0)
            {
                TutorialController regionTutorial = await BBAssetManager.I.Instantiate<TutorialController>(
                    expeditionData.quest.trackingTutorial, BBAssetGroup.Tracking);

                await regionTutorial.Initialize();
            }

            // The generator is the IRegionGenerator component on the biome's generator prefab.
            var generatorAsset = await BBAssetManager.I.Load<GameObject>(biome.trackingData.generator, BBAssetGroup.Tracking);
            var generator = generatorAsset.GetComponent<IRegionGenerator>();

            // Waits for every Tracking asset queued above, so objectPrefabs and cellPrefab are
            // complete before the cell pool and the spawns use them.
            var numLoaded = await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Tracking);
            Debug.Log($"Loaded {numLoaded} tracking {(numLoaded == 1 ? "asset" : "assets")} during tracking region generation");
            
            view.cellPool.prefab = cellPrefab;
            regionCamera.backgroundColor = expeditionData.biome.trackingData.backgroundColor;

            // The seed is a string hash of the location name that starts at 17 and multiplies by
            // 31 per character, so a location always yields the same map. For example, "AB" gives
            // (17*31+65)*31+66 = 18418. Long names overflow int under the default unchecked
            // arithmetic.
            var generationSeed = expeditionData.locationName.Aggregate(17, (hash, c) => hash * 31 + c);

            // The tutorial biome seeds from the current tick count cast to int, so its map differs
            // on each visit.
            if (expeditionData.biome.biome == Biome.Tutorial)
            {
                generationSeed = (int) DateTime.Now.Ticks;
            }

            // Each retry adds numAttempts to the seed, so the fourth attempt for "AB" uses 18421.
            region = await generator.Generate(generationSeed + numAttempts);
            
            // Both searches start from the origin. A layout that lacks a settlement or a beast is
            // discarded and generated again.
            var settlement = region.GetClosestObject(Vector3Int.zero, RegionObjectType.Settlement);
            
            beast = region.GetClosestObject(Vector3Int.zero, RegionObjectType.Beast) as Beast;

            if (settlement == null || beast == null)
            {
                Debug.Log("Map generation failed. Retrying...");
                Generate(numAttempts + 1);
            }
            else
            {
                beast.SetData(expeditionData.beast.identity);

                // Spawn a character.
                if (expeditionData.hasQuest && expeditionData.quest.rescueCharacter != null)
                {
                    // A rescue quest spawns its character at a random spawn site and skips the
                    // clue. A quest without a rescue character spawns neither a character nor a
                    // clue.
                    Debug.Log("Skipping clue generation due to being on a rescue mission");
                    var rescueSpawnCell = region.GetAllObjectsOfType(RegionObjectType.SpawnSite).PickRandom();
                    var characterObj = region.SpawnObject(objectPrefabs[RegionObjectType.Character], rescueSpawnCell.coords)
                        .GetComponent<global::BeastBreaker.RegionObjects.Character>();
                    characterObj.SetData(expeditionData.quest.rescueCharacter, expeditionData.quest.rescueDialogue);
                    // OnCharacterCollected marks the rescue as done once the character reports
                    // being collected.
                    characterObj.onCollected += OnCharacterCollected;

                    isRescueMission = true;
                }
                // Spawn a clue.
                else if (!expeditionData.hasQuest)
                {
                    // Only quest-less expeditions offer clues. The candidates are available
                    // expeditions with clue-based quests that still need clues and whose clue
                    // biome matches this one, and one is picked at random.
                    var questsToPresent = GlobalGameData.I.avatarData.availableExpeditions
                        .Where(x => x.quest != null && x.UsesClues() && !x.HasFoundEnoughClues() &&
                            expeditionData.biome == x.clueBiome).OrderBy(x => x.quest.renownRequired).ToArray();
                    if (questsToPresent.Length > 0)
                    {
                        clueExpedition = questsToPresent.PickRandom();
                        clueIndex = clueExpedition.cluesFound;
                        var clueSpawnCell = region.GetAllObjectsOfType(RegionObjectType.SpawnSite).PickRandom();
                        var clueObj = region.SpawnObject(objectPrefabs[RegionObjectType.Clue], clueSpawnCell.coords)
                            .GetComponent<global::BeastBreaker.RegionObjects.Clue>();
                        clueObj.SetData(clueExpedition);
                        clueObj.onCollected += OnClueCollected;

                        Debug.Log($"Generated clue {clueIndex + 1} for expedition \"{clueExpedition.quest.address}\"");
                    }
                    else
                    {
                        Debug.Log($"Skipping clue generation since there are no quests in need of clues");
                    }
                }

                // Calculate beast info.
                beastIdentity = expeditionData.beast.identity;
                // BeastStats is built from the identity and level, and its two modifiers are
                // overwritten below.
                beastStats = new BeastStats(expeditionData.beast.identity, expeditionData.beast.level);

                if (shouldRevealConditions)
                {
                    // With a tutorial the deck holds only Always. Otherwise four conditions are
                    // shuffled, and strength and weakness each draw one.
                    var modifierDeck = new VoDeck<BeastConditionType>();
                    modifierDeck.Add(BeastConditionType.Always);
                    if (!hasRegionTutorial)
                    {
                        modifierDeck.Add(BeastConditionType.HasUsedConsumable);
                        modifierDeck.Add(BeastConditionType.HasNoEssence);
                        modifierDeck.Add(BeastConditionType.Fed);
                    }
                    modifierDeck.Shuffle();

                    beastStats.strengthModifier = new BeastModifier()
                    {
                        type = BeastModifier.Type.Strength,
                        conditionType = modifierDeck.Draw()
                    };

                    beastStats.weaknessModifier = new BeastModifier()
                    {
                        type = BeastModifier.Type.Weakness,
                        conditionType = modifierDeck.Draw()
                    };
                }
                else
                {
                    // Without revealed conditions, both modifiers get type None and a fixed
                    // condition value.
                    beastStats.strengthModifier = new BeastModifier()
                    {
                        type = BeastModifier.Type.None,
                        conditionType = (BeastConditionType)99
                    };

                    beastStats.weaknessModifier = new BeastModifier()
                    {
                        type = BeastModifier.Type.None,
                        conditionType = (BeastConditionType)99
                    };
                }
                
                // The buff deck holds two Strength, two Defense and one Level card. It adds Speed
                // when the biome allows it, and adds Aggro cards by beast aggro: 4 or more adds
                // two, exactly 3 adds one, and lower adds none. The deck size therefore ranges
                // from 5 to 8.
                var corruptionPoolBuffDeck = new VoDeck<RegionStats.BeastBuffType>();
                corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Strength);
                corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Strength);
                corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Defense);
                corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Defense);
                corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Level);
                
                if (expeditionData.biome.trackingData.hasSpeedBuff)
                {
                    corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Speed);
                }

                if ((int)beastStats.aggro > 3)
                {
                    corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Aggro);
                    corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Aggro);
                } 
                else if ((int)beastStats.aggro > 2)
                {
                    corruptionPoolBuffDeck.Add(RegionStats.BeastBuffType.Aggro);
                }
                
                corruptionPoolBuffDeck.Shuffle();

                var corruptionPools = region.GetAllObjectsOfType(RegionObjectType.CorruptionPool);
                var numCorruptionPools = corruptionPools.Count;

                // One BeastBuff per corruption pool, in the order GetAllObjectsOfType returns
                // them; Init receives the same index i.
                region.stats.beastBuffs = new RegionStats.BeastBuff[numCorruptionPools];

                for (int i = 0; i < numCorruptionPools; i++)
                {
                    var drawnBuff = corruptionPoolBuffDeck.Draw();

                    // Make the first corruption pool have a speed buff if necessary.
                    if (i == 0 && expeditionData.biome.trackingData.guaranteedSpeedBuff)
                    {
                        // guaranteedSpeedBuff overrides whatever pool 0 drew, even when the biome
                        // has no Speed card in the deck.
                        drawnBuff = RegionStats.BeastBuffType.Speed;
                    }

                    var corruptionPool = corruptionPools[i] as CorruptionPool;

                    region.stats.beastBuffs[i] = new RegionStats.BeastBuff()
                    {
                        type = drawnBuff,
                    };

                    corruptionPool.Init(i);
                }

                // removeDraws is set on the reveal deck. TryGainRecon calls PerformRecon only
                // while revealDeck.count is above zero.
                revealDeck = new VoDeck<RevealDetail>();
                revealDeck.removeDraws = true;
                revealDeck.Add(RevealDetail.Element);

                if (shouldRevealConditions)
                {
                    revealDeck.Add(RevealDetail.Strength);
                    revealDeck.Add(RevealDetail.Weakness);
                }

                revealDeck.Shuffle();
                firstReveal = true;

                // Both resources start at zero. Crystals max out at one per corruption pool, and
                // recon maxes out at the reveal deck's size, which is 1 or 3.
                region.stats.crystals = new Resource(0, region.GetObjectCount(RegionObjectType.CorruptionPool));
                region.stats.recon = new Resource(0, revealDeck.count);

                chosenCompanions = new List<Companion>();

                // Determine which companions will be available during this expedition.
                IEnumerable<CompanionData> companionsForTracking;
                // Forced companions replace the player's selection. With
                // forceOnlyUpgradedCompanions, only the forced companions that also appear in
                // GetFinalBossCompanions stay.
                if (expeditionData.quest == null || expeditionData.quest.forceCompanions.Length == 0)
                {
                    // Apply their choice of companions if applicable.
                    companionsForTracking = GlobalGameData.I.avatarData.selectedCompanions;
                }
                // Apply the forced companion(s) instead.
                else if (expeditionData.quest.forceOnlyUpgradedCompanions)
                {
                    companionsForTracking = expeditionData.quest.forceCompanions.Where(c => 
                        GlobalGameData.I.avatarData.GetFinalBossCompanions().Contains(c));
                }
                else 
                {
                    companionsForTracking = expeditionData.quest.forceCompanions;
                }

                foreach (var companion in companionsForTracking)
                {
                    // Companions without a valid tracking prefab reference are left out of
                    // chosenCompanions and therefore out of the party.
                    if (companion.trackingPrefab.RuntimeKeyIsValid())
                    {
                        var companionObj = await BBAssetManager.I.Instantiate<Companion>(companion.trackingPrefab,
                            BBAssetGroup.Tracking, $"tracking prefab for companion \"{companion.name}\"");
                        chosenCompanions.Add(companionObj);
                    }
                }
                
                view.ShowRegion(region);
                statsView.SetRegion(region);
                trackingCorruptionPoolsViewController.SetRegion(region);

                beastStatsView.SetBeastStats(beastIdentity.displayName,
                    beastStats, beastIdentity.element);
                
                // One frame passes, then the Tracking group is waited on again for anything queued
                // since the first wait.
                await Await.NextUpdate();

                // Load any remaining assets.
                numLoaded = await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Tracking);
                Debug.Log($"Loaded {numLoaded} tracking {(numLoaded == 1 ? "asset" : "assets")} when loading tracking prefabs for the player's chosen companions");
                
                companions.SetCompanions(chosenCompanions);

                foreach (var companion in chosenCompanions)
                {
                    party.AddCharacter(companion.character);
                }

                // Reset before the first GotoCoords so its end-condition check does not end the
                // region at once.
                endCondition = RegionEndCondition.None;

                // The initial placement on the settlement puts the party in position directly,
                // shows nearby cells and tries recon. It skips the leave, object-enter and
                // beast-move steps, but it still adds one turn.
                await GotoCoords(settlement.coords, true);

                // The horizontal extents come from the corner coordinates at plus and minus size.
                // The vertical extents use size + 1, so the cursor can reach one row past the
                // edge; for size 4, that means (4,-4,0) and (0,5,-5).
                var sizeWithPadding = region.size + 1;

                float maxRight = view.CoordsToWorld(new Vector3Int(region.size, -region.size, 0)).x;
                float minRight = view.CoordsToWorld(new Vector3Int(-region.size, region.size, 0)).x;
                float minUp = view.CoordsToWorld(new Vector3Int(0, -sizeWithPadding, sizeWithPadding)).y;
                float maxUp = view.CoordsToWorld(new Vector3Int(0, sizeWithPadding, -sizeWithPadding)).y;

                cursor.EnableExtents(maxUp, minUp, maxRight, minRight);

                // Interact input is processed only from here on, and CompleteRegion stops it
                // again.
                GalnefenInput.I.StartProcessingAction(GalnefenInput.I.GetAction("Tracking/Interact"));

                view.AlignCameraToRegion();
                
                Debug.Log($"Succeeded in generating region after {numAttempts} {(numAttempts == 1 ? "attempt" : "attempts")}");

                // Setting hasStarted before onStarted lets Update handle input from the next
                // frame.
                hasStarted = true;
                onStarted?.Invoke();
                
                await BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp(true);
            }
        }

        /// <summary>
        /// Moves the party to coords and runs the per-move sequence. UpdateControls holds
        /// isResolving for this whole call.
        /// </summary>
        public async Task GotoCoords(Vector3Int coords, bool isInitialization = false)
        {
            // Every call costs one turn, including the initial placement.
            await region.stats.turns.Gain(1);

            if (!isInitialization)
            {
                await onAvatarLeaveCell?.Invoke();

                // Cells within range 1 of the old position are hidden before leaving, and the
                // cells around the new position are shown after arriving.
                foreach (var cell in region.GetCellsInRange(avatarCoords, 1))
                {
                    await cell.SetVisible(false);
                }

                // The object on the cell being left gets its exit handler after its neighbourhood
                // is hidden.
                var leftObject = region.GetCell(avatarCoords).regionObject;

                if (leftObject != null)
                {
                    await leftObject.OnAvatarExit(region);
                }
            }
            
            var targetPosition = view.CoordsToWorld(coords);

            if (isInitialization)
            {
                // The initial placement snaps the party into formation. Normal moves walk the path
                // that GetPath finds from the current cell.
                party.transform.localPosition = targetPosition;
                party.GetIntoFormation(region.GetCell(coords));
            }
            else
            {
                var path = region.GetPath(region.GetCell(avatarCoords), region.GetCell(coords));
                await party.TravelToPosition(path, expeditionData.biome.trackingMoveSound);
            }
            
            // avatarCoords changes only after travel, so the leave handlers and the path use the
            // old cell.
            avatarCoords = coords;
                
            foreach (var cell in region.GetCellsInRange(coords, 1))
            {
                await cell.SetVisible(true);
            }

            await onAvatarEnterCell?.Invoke();

            // The result of this first attempt decides whether the retry below runs, so at most
            // one attempt per move reports success.
            var gainedRecon = await TryGainRecon();
            
            var regionObject = region.GetCell(avatarCoords).regionObject;

            // The object-enter handlers and the beast's move are skipped on the initial placement.
            if (regionObject != null && !isInitialization)
            {
                await regionObject.OnAvatarEnter(region);
            }
                
            if (!isInitialization)
            {
                await beast.PostAvatarMove(region);
            }

            // Retry gaining recon since it might have just spawned.
            if (!gainedRecon)
            {
                await TryGainRecon();
            }

            // End conditions set at any point during the move are handled here, after every step
            // has finished.
            if (endCondition != RegionEndCondition.None)
            {
                CompleteRegion();
            }
        }
        
        /// <summary>
        /// Requires a beast within range 1 of the avatar. It draws a reveal while details remain,
        /// and marks each activated but undiscovered corruption buff as discovered, notifying
        /// onUpdateBuff. It returns what the recon Gain reported, pausing 0.2 s when that was true.
        /// </summary>
        private async Task<bool> TryGainRecon()
        {
            if (!region.IsObjectInRange(avatarCoords, 1, RegionObjectType.Beast))
            {
                return false;
            }
            
            var objInCell = region.GetCell(avatarCoords).regionObject;
            // Standing on the beast's own cell counts as in range unless onlyAllowAdjacentRecon is
            // set.
            if (objInCell != null && objInCell.type == RegionObjectType.Beast && onlyAllowAdjacentRecon)
            {
                return false;
            }

            if (revealDeck.count > 0)
            {
                await PerformRecon(avatarCoords);
            }

            foreach (var buff in region.stats.beastBuffs)
            {
                if (buff.wasActivated && !buff.wasDiscovered)
                {
                    buff.wasDiscovered = true;
                    region.stats.onUpdateBuff?.Invoke(buff);
                }
            }
            
            var didFind = await region.stats.recon.Gain(1);

            if (didFind)
            {
                await Await.Seconds(0.2f);
            }

            return didFind;
        }

        /// <summary>
        /// Stops interact input, the cursor and this component's Update before branching, so no
        /// further clicks land while the scene changes or the loss view shows.
        /// </summary>
        public async void CompleteRegion()
        {
            GalnefenInput.I.StopProcessingAction(GalnefenInput.I.GetAction("Tracking/Interact"));
            cursor.enabled = false;

            this.enabled = false;

            SoundController.I.StopAmbience(expeditionData.biome.ambienceTrack);

            switch (endCondition)
            {
                case RegionEndCondition.FightInitiatedByPlayer:
                case RegionEndCondition.FightInitiatedByBeast:
                    // The fight data carries beast identity and stats, essence, a shallow copy of
                    // the consumables array, the stat tracker's stats and the clue progress into
                    // the battle scene. didPlayerStartFight tells the two fight conditions apart.
                    var trackingData = new TrackingData
                    {
                        beastIdentity = beastIdentity,
                        beastStats = beastStats,
                        essenceData = stats.essence,
                        consumables = (ConsumableData[]) region.stats.consumables.Clone(),
                        didPlayerStartFight = endCondition == RegionEndCondition.FightInitiatedByPlayer,
                        stats = statTracker.allStats.ToArray(),
                        didFindClue = didFindClue,
                        clueQuest = clueQuest,
                        clueIndex = clueIndex
                    };
                    
                    BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Battle, expeditionData, trackingData);
                    break;
                case RegionEndCondition.SettlementDestroyed:
                case RegionEndCondition.UsedAllResources:
                    // A loss swaps the music to the lose track, shows the game-over view and fires
                    // onFailed before dialogue is triggered.
                    SoundController.I.StopMusic(expeditionData.musicTrack);
                    SoundController.I.PlayMusic(expeditionData.biome.loseTrack);

                    gameOverView.Show();
                    onFailed?.Invoke();

                    // Undo quest completion if necessary.
                    var quest = GlobalGameData.I.selectedExpedition.quest;
                    // A destroyed settlement reverts the selected quest's completion unless that
                    // quest is marked complete on a loss. Running out of resources leaves the
                    // quest as it is.
                    if (endCondition == RegionEndCondition.SettlementDestroyed && quest != null && !quest.markCompleteOnLose)
                    {
                        GlobalGameData.I.questManager.UncompleteQuest(quest);
                    }
                    await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.FailedTrackingRegion);
                    break;
                default:
                    Debug.LogError($"Unhandled end condition {endCondition}");
                    break;
            }
        }

        /// <summary>
        /// The text is placed 10 units along negative z from the cell's view position, which is
        /// treated as local to this transform. For example, a cell at (2,1,0) stamps at local
        /// (2,1,-10).
        /// </summary>
        public void Stamp(string text, Vector3Int coords, Color color)
        {
            var worldPosition = view.CoordsToWorld(coords) - Vector3.forward * 10f;

            VoSingleton<VoStampManager>.I.Stamp(text, color, transform.TransformPoint(worldPosition), view.stampInfo);
        }

        /// <summary>
        /// Draws the next detail and reveals it on the beast stats panel, with a stamp on the
        /// beast's cell and a matching sound. The first call also opens the stats panel.
        /// </summary>
        public async Task PerformRecon(Vector3Int coords)
        {
            if (firstReveal)
            {
                beastStatsView.RevealStats();
                firstReveal = false;
            }

            var detail = revealDeck.Draw();
            
            switch (detail)
            {
                case RevealDetail.Element:
                    Stamp("Learned Element!", beast.coords, beastTraitRevealedColor);
                    SoundController.I.PlayOneShot(discoverBeastStat);
                    beastStatsView.RevealElement();
                    break;
                case RevealDetail.Strength:
                    Stamp("Learned Strength!", beast.coords, beastTraitRevealedColor);
                    SoundController.I.PlayOneShot(discoverBeastStrength);
                    beastStatsView.RevealModifier(BeastModifier.Type.Strength);
                    break;
                case RevealDetail.Weakness:
                    Stamp("Learned Weakness!", beast.coords, beastTraitRevealedColor);
                    SoundController.I.PlayOneShot(discoverBeastWeakness);
                    beastStatsView.RevealModifier(BeastModifier.Type.Weakness);
                    break;
            }

            await onBeastTraitRevealed?.Invoke(detail);
        }

        /// <summary>
        /// Picks a random cell that is empty or holds something other than a settlement, an
        /// obstacle or a corruption pool, and hands it to ritualLocationViewController.
        /// </summary>
        public void SpawnRitualLocation()
        {
            var cell = region.allCells.Where(x =>
            {
                if (x.regionObject == null) return true;
                if (x.regionObject.type == RegionObjectType.Settlement ||
                    x.regionObject.type == RegionObjectType.Obstacle ||
                    x.regionObject.type == RegionObjectType.Obstacle2 ||
                    x.regionObject.type == RegionObjectType.CorruptionPool) return false;
                return true;
            }).ToArray().PickRandomFromArray();

            ritualLocationViewController.SpawnRitualLocation(cell);
        }

        /// <summary>
        /// Shows the found-clue overlay and waits for it to resolve before destroying it. It then
        /// increments cluesFound on the stored clue expedition and sets didFindClue, which
        /// CompleteRegion passes to battle.
        /// </summary>
        private async Task OnClueCollected(ExpeditionData expedition)
        {
            tileInfoView.Hide();
        
            var viewObject = Instantiate(await BBAssetManager.I.Load<GameObject>(clueFindView, BBAssetGroup.Tracking, "found clue overlay prefab"));
            var view = viewObject.GetComponent<FoundClueView>();
            await view.Resolve(clueExpedition);
            Destroy(viewObject);

            clueExpedition.cluesFound++;
            didFindClue = true;

            await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.FoundTrackingClue);
        }

        /// <summary>
        /// The dialogue is started without waiting, so didRescueCharacter is set at once. A null or
        /// invalid dialogue reference plays nothing.
        /// </summary>
        private void OnCharacterCollected(CompanionData companionData, AssetReferenceDialogueData dialogueData)
        {
            tileInfoView.Hide();
            
            if (dialogueData != null && dialogueData.RuntimeKeyIsValid())
            {
                Galnefen.AsyncUtils.FireAndForget(() => dialogueController.PlayDialogue(true, dialogueData));
            }

            didRescueCharacter = true;
        }

        /// <summary>
        /// Sets the selected expedition before anything else reads it. It autosaves unless the
        /// scene came from a loaded save or a test setup asks to skip. It starts music and
        /// ambience, then starts generation without awaiting it.
        /// </summary>
        public async void OnReceivedData(SceneData data)
        {
            expeditionData = data.GetData<ExpeditionData>();
            GlobalGameData.I.selectedExpedition = expeditionData;
            
            var transitionData = data.GetData<SceneTransitioner.SceneTransitionMetadata>();
            var setupData = data.GetData<TestSetupData>();

            var shouldAutosave = true;

            if (transitionData != null && transitionData.justLoadedSave)
            {
                shouldAutosave = false;
            }
            if (setupData != null && setupData.shouldSkipAutosave)
            {
                shouldAutosave = false;
            }
            
            if (shouldAutosave)
            {
                await SaveSystem.I.AutosaveTracking();
            }
            else
            {
                Debug.Log("Skipping tracking autosave");
            }

            SoundController.I.PlayMusic(expeditionData.musicTrack);
            // A missing ambience event is only logged, so generation still runs.
            try
            {
                SoundController.I.PlayAmbience(expeditionData.biome.ambienceTrack);
            }
            catch (FMODUnity.EventNotFoundException e)
            {
                Debug.LogWarning($"Error while trying to play ambience track: {e.Message}");
            }

            Generate();

            TooltipData.disableTooltips = false;
        }

        /// <summary>
        /// Maps each buff type to its icon; any unmapped type throws NotImplementedException.
        /// </summary>
        public Sprite GetBeastBuffSprite(RegionStats.BeastBuffType buffType)
        {
            switch (buffType)
            {
                case RegionStats.BeastBuffType.Aggro:
                    return beastBuffAggro;
                case RegionStats.BeastBuffType.Speed:
                    return beastBuffSpeed;
                case RegionStats.BeastBuffType.Strength:
                    return beastBuffStrength;
                case RegionStats.BeastBuffType.Defense:
                    return beastBuffDefense;
                case RegionStats.BeastBuffType.Level:
                    return beastBuffLevel;
                default:
                    throw new NotImplementedException($"No icon setup for beast buff {buffType}");
            }
        }

        /// <summary>
        /// Re-forms the party around the current cell without moving it.
        /// </summary>
        public void ReformateParty()
        {
            party.GetIntoFormation(region.GetCell(I.avatarCoords));
        }

        #region buttongroup navigation
        /// <summary>
        /// Pushing the cursor past the left or right edge of the map focuses that side's panel, but
        /// only when no group is already focused or pending.
        /// </summary>
        private void FocusOnLeftSide()
        {
            if (!ToggleButtonGroup.IsAnythingFocusedOrPending("Default"))
            {
                statsView.buttonGroup.Focus();
            }
        }

        private void FocusOnRightSide()
        {
            if (!ToggleButtonGroup.IsAnythingFocusedOrPending("Default"))
            {
                beastStatsView.buttonGroup.Focus();
            }
        }

        /// <summary>
        /// Navigating out of a side panel drops its focus, and shows the cursor again when nothing
        /// else holds focus.
        /// </summary>
        private void ReturnCursorFromLeft()
        {
            statsView.buttonGroup.LoseFocus();

            if (!ToggleButtonGroup.IsAnythingFocusedOrPending("Default"))
            {
                cursor.gameObject.SetActive(true);
            }
        }

        private void ReturnCursorFromRight()
        {
            beastStatsView.buttonGroup.LoseFocus();

            if (!ToggleButtonGroup.IsAnythingFocusedOrPending("Default"))
            {
                cursor.gameObject.SetActive(true);
            }
        }
        #endregion

        public void PlayCompanionErrorSound()
        {
            SoundController.I.PlayOneShot(cannotUseCompanionSound);
        }
        
        /// <summary>
        /// Only records the result. GotoCoords calls CompleteRegion at the end of a move when this
        /// is not None.
        /// </summary>
        public void SetEndCondition(RegionEndCondition endCondition)
        {
            this.endCondition = endCondition;
        }

        /// <summary>
        /// Also called from OnEnable so the highlight starts off. UpdateCursor turns it back on
        /// when the highlighted cell changes to a real cell.
        /// </summary>
        public void HideTileHighlight()
        {
            tileHighlight.gameObject.SetActive(false);
        }
    }
}
