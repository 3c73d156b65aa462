// Host assets: the prefabs and data assets that scene and asset files would hold, built in code and put in the catalogue.
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts;
using BeastBreaker.Characters;
using BeastBreaker.Companions;
using BeastBreaker.Data;
using BeastBreaker.DebugTools;
using BeastBreaker.Dialogue;
using BeastBreaker.Expedition;
using BeastBreaker.Expedition.Companions;
using BeastBreaker.Expedition.Tutorials;
using BeastBreaker.RegionObjects;
using BeastBreaker.Shared.Tutorial;
using Galnefen;
using Galnefen.Localization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using RO = BeastBreaker.RegionObjects;
using Ty = BeastBreaker.Expedition.RegionObjectType;
using static Host.TrackingScene;

namespace Host;

public static class GameAssets
{
    public const string Beast = "prefab/beast", Lure = "prefab/lure", Clue = "prefab/clue", Character = "prefab/character";
    public const string FoundClueView = "prefab/found-clue-view", DebugToolView = "prefab/debug-tool-view", CellView = "prefab/cell-view";
    public static readonly string[] Scenarios = { "plain", "tutorial1", "tutorial2", "conditions", "rescue", "clue" };
    public static Sprite Blank { get; private set; }
    /// <summary>The prefabs of the current start, by catalogue key, for the scene's direct references.</summary>
    public static readonly Dictionary<string, GameObject> Prefabs = new();

    private static List<AssetReferenceGameObject> biomeObjects;
    private static Dictionary<CompanionId, CompanionData> companionData;

    public static ExpeditionData Load(string scenario, IList<string> companions, bool conditions, bool newGamePlus)
    {
        scenario = string.IsNullOrEmpty(scenario) ? "plain" : scenario.ToLowerInvariant();
        if (!Scenarios.Contains(scenario)) throw new ArgumentException("Unknown scenario: " + scenario);
        Blank = Sprite.Create("blank");
        biomeObjects = new List<AssetReferenceGameObject> { Ref(CellView) };

        var cell = Prefab("CellView", CellView);
        var cv = cell.AddComponent<RegionCellView>();
        (cv.fogOfWar, cv.unexplored, cv.objectView) = (Renderer(cell, "FogOfWar"), Renderer(cell, "Unexplored"), Child<RegionObjectView>(cell, "ObjectView"));
        BuildRegionObjects();
        var lures = scenario == "rescue" ? 1 : 0;
        var gen = Prefab("DefaultRegionGenerator", "prefab/generator/default").AddComponent<DefaultRegionGenerator>();
        gen.gridSize = 5;
        gen.objects = new List<DefaultRegionGenerator.GenerateObject>
        {
            Count(Ty.Settlement, 1, 1), Count(Ty.Beast, 1, 1), Count(Ty.CorruptionPool, 3, 3), Count(Ty.Tower, 2, 2), Count(Ty.Obstacle, 8, 12),
            Count(Ty.Obstacle2, 3, 5), Count(Ty.Material1, 4, 5), Count(Ty.Material2, 2, 3), Count(Ty.Material3, 1, 2), Count(Ty.SpawnSite, 2, 2), Count(Ty.Lure, lures, lures),
        };
        Prefab("Tutorial1Generator", "prefab/generator/tutorial1").AddComponent<Tutorial1Generator>();
        Prefab("Tutorial2Generator", "prefab/generator/tutorial2").AddComponent<Tutorial2Generator>();
        BuildCompanions();
        BuildTutorials();
        BuildViews();

        var potions = new[] { Craft<ConsumableData>("Health Potion", 2), Craft<ConsumableData>("Strength Potion", 3), Craft<ConsumableData>("Ward Potion", 4) };
        potions[2].hideUntilUnlockConditions = true;
        var essences = new[] { Craft<EssenceData>("Fire Essence", 3), Craft<EssenceData>("Frost Essence", 4) };
        var plains = Biome("Plains", BeastBreaker.Data.Biome.Plains, "default", true, potions, essences);
        var beast = Data<BeastIdentity>("Thornback");
        (beast.displayName, beast.element, beast.trackingSprite) = ("Thornback", BeastElement.Earth, Spr("sprite/beast/thornback"));
        beast.baseStrength = beast.baseDefense = beast.baseAggro = 4;

        var clueQuest = Quest("Old Ruins", null);
        clueQuest.clues = Data<ClueSetData>("Old Map");
        var clueExpedition = Expedition("Old Ruins", plains, beast, clueQuest);
        (clueExpedition.clueBiome, clueExpedition.cluesRequired, clueExpedition.nextClueIcon) = (plains, 3, Spr("sprite/clue/next"));

        QuestData quest = null;
        var biome = plains;
        var location = "Mossy Vale";
        switch (scenario)
        {
            case "tutorial1":
                (quest, location) = (Quest("Tutorial1", "tutorial1"), "Training Meadow");
                biome = Biome("Tutorial", BeastBreaker.Data.Biome.Tutorial, "tutorial1", false, potions, essences);
                break;
            case "tutorial2":
                (quest, location) = (Quest("Tutorial2", "tutorial2"), "Foggy Hollow");
                biome = Biome("Tutorial2", BeastBreaker.Data.Biome.Tutorial, "tutorial2", false, potions, essences);
                break;
            case "conditions":
                (quest, location) = (Quest("ConditionsTutorial", "conditions"), "Ember Ridge");
                quest.unlockConditions = true;
                break;
            case "rescue":
                (quest, location) = (Quest("Rescue", null), "Whispering Glen");
                quest.rescueCharacter = companionData[CompanionId.Granny];
                quest.rescueDialogue = Dlg("dialogue/rescue", "Granny: Oh! You found me.", "Granny: Let's go home.");
                break;
        }

        var game = GlobalGameData.I = new GlobalGameData();
        // The player's progress, as a save holds it.
        (game.avatarData.unlockedConditions, game.avatarData.isNewGamePlus) = (conditions, newGamePlus);
        if (scenario == "clue") game.avatarData.availableExpeditions.Add(clueExpedition);
        var party = companions != null && companions.Count > 0 ? companions : new[] { "Alchemilla", "Poppy", "Jonquil" };
        game.avatarData.selectedCompanions = party.Select(n => companionData[Enum.Parse<CompanionId>(n.Trim(), true)]).ToList();
        game.dialogueManager.scripts = new List<DialogueScriptMetadata>
        {
            Script(DialogueScriptTrigger.FoundTrackingClue, CompanionId.Alchemilla, "clue", "Alchemilla: A clue!"),
            Script(DialogueScriptTrigger.OnItemCrafted, CompanionId.Poppy, "crafted", "Poppy: That smells strong!"),
            Script(DialogueScriptTrigger.OnItemCrafted, CompanionId.Mallow, "crafted-mallow", "Mallow: Now eat something."),
            Script(DialogueScriptTrigger.FailedTrackingRegion, CompanionId.Jonquil, "failed", "Jonquil: Next time."),
        };
        return Expedition(location, biome, beast, quest);
    }

    private static readonly (Type type, string ability, string text, string error)[] companionTable =
    {
        (typeof(Alchemilla), "Read Tracks", "Learn a trait from seen tracks.", "Pick tracks!"),
        (typeof(Cinnabar), "Sonar", "Keep the seen beast in sight.", "Pick the beast!"),
        (typeof(Dandy), "Retinue", "Bring a seen village's shop here.", "Pick a village!"),
        (typeof(Echo), "Fly Over", "Look far from an obstacle.", "Pick an obstacle!"),
        (typeof(Granny), "Wisdom", "No map ability.", "Nothing to do!"),
        (typeof(Jonquil), "Scout", "Reveal a cell and its neighbours.", "Can't go there!"),
        (typeof(Mallow), "Cook", "Turn a seen material into a snack.", "Pick a material!"),
        (typeof(Poppy), "Forage", "Gather materials around a cell.", "Can't go there!"),
        (typeof(Tempest), "Blast", "Destroy a seen corruption pool.", "Pick a pool!"),
        (typeof(Umbra), "Shadow Pull", "Pull the beast onto its tracks.", "Pick tracks!"),
    };

    private static void BuildCompanions()
    {
        companionData = new Dictionary<CompanionId, CompanionData>();
        for (int i = 0; i < companionTable.Length; i++)
        {
            var (type, ability, text, error) = companionTable[i];
            var name = type.Name;
            var key = name.ToLowerInvariant();
            var d = companionData[(CompanionId)i] = Data<CompanionData>(name, "data/companion/" + key, "CompanionData");
            (d.id, d.displayName, d.trackingExpression, d.icon) = ((CompanionId)i, name, (CharacterExpression)(i % 7), Spr("sprite/companion/" + key));
            (d.trackingAbilityName, d.trackingAbilityDescription, d.hideTrackingChibiName) = (ability, text, type == typeof(Granny));

            var chibi = Prefab(name + "Chibi", "prefab/companion-chibi/" + key);
            chibi.AddComponent<TrackingCharacter>().spriteRenderer = chibi.AddComponent<SpriteRenderer>();
            chibi.GetComponent<SpriteRenderer>().sprite = Blank;
            var sprites = Prefab(name + "Sprites", "prefab/companion-sprites/" + key).AddComponent<CharacterSpriteCollection>();
            sprites.portrait = Renderer(sprites.gameObject, "Portrait");
            sprites.expressions = Enum.GetValues<CharacterExpression>().Select(e => new CharacterSpriteCollection.ExpressionSprite { expression = e, sprite = Blank }).ToArray();
            var go = Prefab(name, "prefab/companion/" + key);
            var companion = go.AddComponent(type);
            Set(companion, "companionData", d);
            Set(companion, "errorString", error);
            (d.trackingPrefab, d.trackingChibiPrefab, d.spritesPrefab) = (Ref("prefab/companion/" + key), Ref("prefab/companion-chibi/" + key), Ref("prefab/companion-sprites/" + key));

            if (companion is Cinnabar cinnabar) (cinnabar.sonar = Renderer(go, "Sonar").gameObject).SetActive(false);
            if (companion is Tempest tempest) (tempest.explosion, tempest.shake) = (Child<ParticleSystem>(go, "Explosion"), new ShakeDefinition { amplitude = 0.8f });
            if (companion is Umbra umbra) umbra.shake = new ShakeDefinition();
            if (companion is Dandy dandy)
            {
                dandy.retinue = Child<global::Expedition.DandyRetinueView>(go, "Retinue");
                dandy.retinue.gameObject.AddComponent<SpriteRenderer>().sprite = Blank;
                dandy.retinue.gameObject.SetActive(false);
            }
            if (companion is Mallow)
            {
                Set(companion, "oneMaterialConsumable", Craft<ConsumableData>("Berry Tart", 1));
                Set(companion, "twoMaterialConsumable", Craft<ConsumableData>("Mushroom Stew", 2));
                Set(companion, "threeMaterialConsumable", Craft<ConsumableData>("Honey Feast", 3));
            }
        }
    }

    private static void BuildRegionObjects()
    {
        var beast = Obj<RO.Beast>(Ty.Beast, Beast, "Beast", "Fight it.", list: false);
        (beast.crystalShake, beast.stepShake) = (new ShakeDefinition { amplitude = 0.8f }, new ShakeDefinition { amplitude = 0.2f });
        (beast.consumePool1, beast.consumePool2, beast.consumePool3) = ("event:/Beast/ConsumePool1", "event:/Beast/ConsumePool2", "event:/Beast/ConsumePool3");
        Obj<RO.Lure>(Ty.Lure, Lure, "Lure", "Draws the beast.", list: false);
        Obj<RO.Clue>(Ty.Clue, Clue, "Clue", "A clue.", list: false).collectSound = "event:/Tracking/CollectClue";
        Obj<RO.Character>(Ty.Character, Character, "Stranger", "Someone is lost.", list: false).collectSound = "event:/Tracking/Rescue";

        Obj<Settlement>(Ty.Settlement, "prefab/settlement", "Village", "Craft here.").alwaysVisible = true;
        var pool = Obj<CorruptionPool>(Ty.CorruptionPool, "prefab/corruption-pool", "Corruption Pool", "The beast feeds here.");
        (pool.indicatorSpriteRenderer, pool.canSpawnCaveEntrance) = (Renderer(pool.gameObject, "Indicator"), true);
        Set(Obj<Tower>(Ty.Tower, "prefab/tower", "Watchtower", "See far from here.", sight: true), "climbSound", "event:/Tracking/ClimbTower");
        RandomSprites(Obj<Obstacle>(Ty.Obstacle, "prefab/obstacle", "Thicket", "Blocks the way.", false, true, true), 0f).blockMoveSound = "event:/Tracking/BlockedThicket";
        RandomSprites(Obj<Obstacle>(Ty.Obstacle2, "prefab/obstacle2", "Boulder", "Blocks the way.", false, true, true), 1f).blockMoveSound = "event:/Tracking/BlockedBoulder";
        var types = new[] { Ty.Material1, Ty.Material2, Ty.Material3 };
        for (int i = 0; i < 3; i++)
        {
            var m = Obj<RO.Material>(types[i], "prefab/material" + (i + 1), new[] { "Berries", "Mushrooms", "Honeycomb" }[i], $"+{i + 1} materials.");
            (m.materialValue, m.collectSound) = (i + 1, "event:/Tracking/Collect");
        }
        Obj<SpawnSite>(Ty.SpawnSite, "prefab/spawn-site", "Hollow", "Something may turn up.");
        Obj<Tracks>(Ty.Tracks, "prefab/tracks", "Tracks", "The beast passed here.");
        Obj<Pit>(Ty.Pit, "prefab/pit", "Cave Entrance", "A hole in the ground.");
    }

    private static void BuildTutorials()
    {
        var t1 = Tutorial<TrackingTutorial1Controller>("tutorial1");
        Set(t1, "tryFightBeastConvo", Dlg("dialogue/t1/try-fight", "Alchemilla: Not yet!"));
        Set(t1, "craftingConvoA", Dlg("dialogue/t1/crafting-a", "Poppy: Here we craft."));
        Set(t1, "craftingConvoB", Dlg("dialogue/t1/crafting-b", "Poppy: Craft an essence."));
        Phase(t1, "phase1", "introConvo", Dlg("dialogue/t1/intro", "Alchemilla: Welcome! Let's gather food."),
            "firstBerryConvo", Dlg("dialogue/t1/first-berry", "Poppy: Berries! Pick up one more."),
            "beastAppearConvo", Dlg("dialogue/t1/beast-appear", "Jonquil: The beast! Learn about it."),
            "berryPrompt", Prompt(t1, "BerryPrompt", "Move onto berries."));
        Phase(t1, "phase2", "traitRevealedConvo", Dlg("dialogue/t1/trait", "Alchemilla: We learned something!"),
            "reconPrompt", Prompt(t1, "ReconPrompt", "Move next to the beast."));
        Phase(t1, "phase3", "craftEssencePrompt", Prompt(t1, "CraftEssencePrompt", "Craft an essence."));
        Phase(t1, "phase4", "convo", Dlg("dialogue/t1/final", "Jonquil: Ready. Let's fight!"));

        var t2 = Tutorial<TrackingTutorial2Controller>("tutorial2");
        Set(t2, "tryFightBeastConvo", Dlg("dialogue/t2/try-fight", "Alchemilla: Too soon!"));
        Phase(t2, "phase1", "introConvo", Dlg("dialogue/t2/intro", "Jonquil: Thick fog. Find the beast."),
            "goFurtherConvo", Dlg("dialogue/t2/go-further", "Jonquil: Go further from the village."),
            "discoverBeastConvo", Dlg("dialogue/t2/discover-beast", "Poppy: There it is!"));
        Phase(t2, "phase2", "introConvo", Dlg("dialogue/t2/phase2", "Alchemilla: It fed. Fight it now."));

        var tc = Tutorial<ConditionsTutorialTrackingController>("conditions");
        Set(tc, "tryFightBeastConvo1", Dlg("dialogue/cond/try-fight-1", "Alchemilla: Learn its weakness first."));
        Set(tc, "tryFightBeastConvo2", Dlg("dialogue/cond/try-fight-2", "Alchemilla: Craft a potion first."));
        Phase(tc, "phase1", "introDialogue", Dlg("dialogue/cond/intro", "Alchemilla: Get close to learn its weakness."),
            "reconDialogue", Dlg("dialogue/cond/recon", "Alchemilla: Now we know its weakness!"));
        Phase(tc, "phase2", "craftingConvo", Dlg("dialogue/cond/crafting", "Poppy: A potion can use that."),
            "craftPrompt", Prompt(tc, "CraftPrompt", "Craft a potion."), "goFightDialogue", Dlg("dialogue/cond/go-fight", "Alchemilla: Good. Now fight!"));
    }

    private static void BuildViews()
    {
        var clue = Prefab("FoundClueView", FoundClueView);
        var fv = clue.AddComponent<BeastBreaker.Expedition.FoundClueView>();
        (fv.messageText, fv.okButton) = (Child<TextView>(clue, "Message"), Button(clue, "Ok", "OK"));

        var dbg = Prefab("DebugToolView", DebugToolView);
        var dv = dbg.AddComponent<DebugToolViewController>();
        dv.toolButtonParent = Child<Transform>(dbg, "Tools");
        (dv.choicePopup, dv.valuePopup) = (Child<Transform>(dbg, "ChoicePopup").gameObject, Child<Transform>(dbg, "ValuePopup").gameObject);
        dv.valueText = Child<TextView>(dv.valuePopup, "ValueText");
        dv.confirmValueButton = Button(dv.valuePopup, DebugToolViewController.ConfirmValueButtonName, "OK");
        foreach (var go in new[] { dv.choicePopup, dv.valuePopup, dbg }) go.SetActive(false);
    }

    private static GameObject Prefab(string name, string key)
    {
        var go = new GameObject(name);
        EngineLoop.MakeAsset(go);
        Addressables.Register(key, go);
        return Prefabs[key] = go;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    private static SpriteRenderer Renderer(GameObject parent, string name)
    {
        var r = Child<SpriteRenderer>(parent, name);
        r.sprite = Blank;
        return r;
    }

    private static ToggleButton Button(GameObject parent, string name, string label)
    {
        var text = Child<TextView>(parent, name);
        text.SetString(label);
        return text.gameObject.AddComponent<ToggleButton>();
    }

    private static void Phase(object controller, string field, params object[] values)
    {
        var phase = Activator.CreateInstance(FieldOf(controller, field).FieldType, true);
        SetAll(phase, values);
        Set(controller, field, phase);
    }

    private static T Tutorial<T>(string key) where T : TutorialController
    {
        var go = Prefab(typeof(T).Name, "prefab/tutorial/" + key);
        var c = go.AddComponent<T>();
        Set(c, "canvas", go.AddComponent<Canvas>());
        return c;
    }

    private static TutorialPrompt Prompt(Component parent, string name, string message)
    {
        var p = Child<TutorialPrompt>(parent.gameObject, name);
        (p.textView, p.message) = (p.gameObject.AddComponent<TextView>(), message);
        p.gameObject.SetActive(false);
        return p;
    }

    private static T Obj<T>(Ty type, string key, string name, string description, bool stand = true, bool blocks = false, bool sight = false, bool list = true) where T : RegionObject
    {
        var go = Prefab(name, key);
        var o = go.AddComponent<T>();
        (o.type, o.displayName, o.description, o.blocksPath, o.blocksSight) = (type, name, description, blocks, sight);
        (o.visibleSprite, o.fogSprite) = (Renderer(go, "Visible"), Renderer(go, "Fog"));
        o.fogSprite.enabled = false;
        if (stand)
        {
            var f = go.AddComponent<PartyFormation>();
            f.skipperPoint = new Vector2(0f, 0.3f);
            f.partyPoints = new[] { new Vector2(-0.3f, -0.2f), new Vector2(0f, -0.3f), new Vector2(0.3f, -0.2f) };
        }
        if (list) biomeObjects.Add(Ref(key));
        return o;
    }

    private static T RandomSprites<T>(T o, float hideChance) where T : RegionObject
    {
        var keys = new[] { "a", "b" }.Select(k => $"sprite/{o.name}/{k}").ToArray();
        foreach (var k in keys) Addressables.Register(k, Sprite.Create(k));
        RandomSprite visible = null;
        foreach (var r in new[] { o.visibleSprite, o.fogSprite })
        {
            var s = r.gameObject.AddComponent<RandomSprite>();
            Set(s, "sprites", keys.Select(k => new AssetReferenceSprite(k)).ToArray());
            Set(s, "hideChance", hideChance);
            Set(s, "syncSprite", visible);
            visible ??= s;
        }
        return o;
    }

    private static DefaultRegionGenerator.GenerateObject Count(Ty type, int min, int max) => new() { type = type, minCount = min, maxCount = max };

    private static AssetReferenceGameObject Ref(string key) => new AssetReferenceGameObject(key);

    private static T Data<T>(string name, string key = null, params string[] labels) where T : ScriptableObject
    {
        var d = ScriptableObject.CreateInstance<T>();
        d.name = name;
        if (key != null) Addressables.Register(key, d, labels);
        return d;
    }

    private static AssetReferenceSprite Spr(string key)
    {
        Addressables.Register(key, Blank);
        return new AssetReferenceSprite(key);
    }

    private static AssetReferenceDialogueData Dlg(string key, params string[] lines)
    {
        Data<DialogueData>(key.Substring(key.LastIndexOf('/') + 1), key).lines = lines;
        return new AssetReferenceDialogueData(key);
    }

    private static DialogueScriptMetadata Script(DialogueScriptTrigger trigger, CompanionId companion, string key, string line)
    {
        var s = Data<DialogueScriptMetadata>("Script-" + key);
        (s.trigger, s.companion, s.dialogue) = (trigger, companion, Dlg("dialogue/script/" + key, line));
        return s;
    }

    private static T Craft<T>(string name, int cost) where T : CraftableData
    {
        var c = Data<T>(name);
        (c.displayName, c.description, c.craftCost) = (name, $"{name} for the fight.", cost);
        (c.craftSound, c.icon) = ("event:/Tracking/Craft", Spr("sprite/craftable/" + name.Replace(' ', '-').ToLowerInvariant()));
        return c;
    }

    private static BiomeData Biome(string name, Biome biome, string generator, bool speedBuff, ConsumableData[] potions, EssenceData[] essences)
    {
        var b = Data<BiomeData>(name);
        (b.biome, b.trackingMoveSound, b.ambienceTrack, b.loseTrack) = (biome, "event:/Tracking/Move", "event:/Ambience/" + name, "event:/Music/TrackingLose");
        b.trackingData = new BiomeTrackingData
        {
            objects = new List<AssetReferenceGameObject>(biomeObjects), generator = Ref("prefab/generator/" + generator),
            backgroundColor = new Color(0.2f, 0.35f, 0.2f), hasSpeedBuff = speedBuff, craftableEssences = essences, craftableConsumables = potions,
        };
        return b;
    }

    private static QuestData Quest(string name, string tutorial)
    {
        var q = Data<QuestData>(name);
        q.address = name;
        if (tutorial != null) q.trackingTutorial = Ref("prefab/tutorial/" + tutorial);
        return q;
    }

    private static ExpeditionData Expedition(string location, BiomeData biome, BeastIdentity beast, QuestData quest)
    {
        var e = Data<ExpeditionData>(location);
        (e.locationName, e.biome, e.quest, e.musicTrack) = (location, biome, quest, "event:/Music/Tracking");
        e.beast = new ExpeditionBeast { identity = beast, level = 5 };
        return e;
    }
}
