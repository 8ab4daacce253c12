// Stand-in for the game's run and stage (RoR2.Run, Stage, SceneDef, SceneCatalog, SceneInfo, ClassicStageInfo,
// SceneDirector, GameEndingDef): the run's seed, generators, difficulty, drop lists and game over; the stage start
// and player respawns; the scene list. Hooked methods run through their On.* chains.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class GameEndingDef : ScriptableObject
    {
        public string cachedName;
        public string endingTextToken;
    }

    public enum SceneType
    {
        Invalid = -1,
        Menu,
        Stage,
        Cutscene,
        Intermission
    }

    public class SceneDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public string subtitleToken;
        public string loreToken;
        public int stageOrder;
        public SceneType sceneType;
        public bool isOfflineScene;
        public bool suppressPlayerEntry;
        public bool suppressNpcEntry;
        public List<string> sceneNameOverrides = new List<string>();
    }

    public static class SceneCatalog
    {
        private static List<SceneDef> s_defs;

        // Stage 1 scenes of the stand-in, plus the lobby.
        public static IReadOnlyList<SceneDef> allSceneDefs
        {
            get
            {
                if (s_defs == null)
                {
                    s_defs = new List<SceneDef>();
                    foreach (string name in new[] { "golemplains", "golemplains2", "blackbeach", "blackbeach2", "snowyforest", "lobby" })
                    {
                        SceneDef def = ScriptableObject.CreateInstance<SceneDef>();
                        def.name = def.cachedName = name;
                        def.nameToken = "MAP_" + name.ToUpperInvariant() + "_TITLE";
                        bool stage = name != "lobby";
                        def.sceneType = stage ? SceneType.Stage : SceneType.Menu;
                        def.stageOrder = stage ? 1 : 0;
                        def.isOfflineScene = !stage;
                        s_defs.Add(def);
                    }
                }
                return s_defs;
            }
        }

        public static SceneDef GetSceneDefFromSceneName(string sceneName)
        {
            foreach (SceneDef def in allSceneDefs)
            {
                if (def.cachedName == sceneName)
                    return def;
            }
            return null;
        }
    }

    public class Run : NetworkBehaviour
    {
        public static Run instance { get; private set; }

        public ulong seed;
        public Xoroshiro128Plus runRNG;
        public Xoroshiro128Plus nextStageRng;
        public Xoroshiro128Plus stageRng;
        public int stageClearCount;
        public float fixedTime;
        public float difficultyCoefficient = 1f;
        public float compensatedDifficultyCoefficient = 1f;
        public float ambientLevel { get; private set; } = 1f;
        public int ambientLevelFloor { get; private set; } = 1;
        public SceneDef nextStageScene;
        public bool isGameOverServer { get; private set; }
        public GameEndingDef gameOverEnding { get; private set; }

        public List<PickupIndex> availableTier1DropList = new List<PickupIndex>();
        public List<PickupIndex> availableTier2DropList = new List<PickupIndex>();
        public List<PickupIndex> availableTier3DropList = new List<PickupIndex>();
        public List<PickupIndex> availableBossDropList = new List<PickupIndex>();
        public List<PickupIndex> availableLunarItemDropList = new List<PickupIndex>();
        public List<PickupIndex> availableEquipmentDropList = new List<PickupIndex>();
        public List<PickupIndex> availableLunarEquipmentDropList = new List<PickupIndex>();
        public List<PickupIndex> availableLunarCombinedDropList = new List<PickupIndex>();
        public List<PickupIndex> availableVoidTier1DropList = new List<PickupIndex>();
        public List<PickupIndex> availableVoidTier2DropList = new List<PickupIndex>();
        public List<PickupIndex> availableVoidTier3DropList = new List<PickupIndex>();
        public List<PickupIndex> availableVoidBossDropList = new List<PickupIndex>();

        private void OnEnable()
        {
            instance = this;
        }

        private void OnDisable() => On.RoR2.Run.Invoke_OnDisable(s => s.OnDisablePlain(), this);

        private void OnDisablePlain()
        {
            if (instance == this)
                instance = null;
        }

        private void Start()
        {
            runRNG = new Xoroshiro128Plus(seed);
            nextStageRng = new Xoroshiro128Plus(runRNG.nextUlong);
            stageRng = new Xoroshiro128Plus(runRNG.nextUlong);
            BuildDropTable();
        }

        private void FixedUpdate()
        {
            fixedTime += Time.fixedDeltaTime;
            RecalculateDifficultyCoefficent();
            if (NetworkServer.active)
                Stats.StatManager.ProcessGoldEvents();
        }

        public void BuildDropTable() => On.RoR2.Run.Invoke_BuildDropTable(s => s.BuildDropTablePlain(), this);

        private void BuildDropTablePlain()
        {
            foreach (List<PickupIndex> list in new[] { availableTier1DropList, availableTier2DropList, availableTier3DropList, availableBossDropList,
                availableLunarItemDropList, availableEquipmentDropList, availableLunarEquipmentDropList, availableLunarCombinedDropList, availableVoidTier1DropList,
                availableVoidTier2DropList, availableVoidTier3DropList, availableVoidBossDropList })
            {
                list.Clear();
            }
            foreach (ItemDef itemDef in ItemCatalog.allItemDefs)
            {
                if (itemDef == null || itemDef.hidden)
                    continue;
                PickupIndex pickup = PickupCatalog.FindPickupIndex(itemDef.itemIndex);
                switch (itemDef.tier)
                {
                    case ItemTier.Tier1: availableTier1DropList.Add(pickup); break;
                    case ItemTier.Tier2: availableTier2DropList.Add(pickup); break;
                    case ItemTier.Tier3: availableTier3DropList.Add(pickup); break;
                    case ItemTier.Boss: availableBossDropList.Add(pickup); break;
                    case ItemTier.Lunar: availableLunarItemDropList.Add(pickup); availableLunarCombinedDropList.Add(pickup); break;
                    case ItemTier.VoidTier1: availableVoidTier1DropList.Add(pickup); break;
                    case ItemTier.VoidTier2: availableVoidTier2DropList.Add(pickup); break;
                    case ItemTier.VoidTier3: availableVoidTier3DropList.Add(pickup); break;
                    case ItemTier.VoidBoss: availableVoidBossDropList.Add(pickup); break;
                }
            }
            foreach (EquipmentDef equipmentDef in EquipmentCatalog.equipmentDefs)
            {
                if (equipmentDef == null || !equipmentDef.canDrop)
                    continue;
                PickupIndex pickup = PickupCatalog.FindPickupIndex(equipmentDef.equipmentIndex);
                (equipmentDef.isLunar ? availableLunarEquipmentDropList : availableEquipmentDropList).Add(pickup);
                if (equipmentDef.isLunar)
                    availableLunarCombinedDropList.Add(pickup);
            }
        }

        private void RecalculateDifficultyCoefficent() => RecalculateDifficultyCoefficentInternal();

        private void RecalculateDifficultyCoefficentInternal() => On.RoR2.Run.Invoke_RecalculateDifficultyCoefficentInternal(s => s.RecalculateDifficultyPlain(), this);

        // The stand-in's own model: +10% per minute, x1.15 per cleared stage; ambient level 1 + 3 per unit above 1.
        private void RecalculateDifficultyPlain()
        {
            difficultyCoefficient = (1f + fixedTime / 600f) * Mathf.Pow(1.15f, stageClearCount);
            compensatedDifficultyCoefficient = difficultyCoefficient;
            ambientLevel = Mathf.Min(1f + 3f * (difficultyCoefficient - 1f), 99f);
            int floor = (int)ambientLevel;
            if (floor != ambientLevelFloor)
            {
                ambientLevelFloor = floor;
                OnAmbientLevelUp();
            }
        }

        private void OnAmbientLevelUp()
        {
            Debug.Log("Ambient level " + ambientLevelFloor);
        }

        public void PickNextStageScene(WeightedSelection<SceneDef> choices) => On.RoR2.Run.Invoke_PickNextStageScene((s, c) => s.PickNextStageScenePlain(c), this, choices);

        private void PickNextStageScenePlain(WeightedSelection<SceneDef> choices)
        {
            if (choices.Count > 0)
                nextStageScene = choices.Evaluate(nextStageRng.nextNormalizedFloat);
        }

        /// <summary>
        /// This version only sets the flag, stores the ending and logs it; the game's BeginGameOver
        /// also starts the run's ending sequence.
        /// </summary>
        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            if (isGameOverServer)
                return;
            isGameOverServer = true;
            gameOverEnding = gameEndingDef;
            Debug.Log("Game over: " + (gameEndingDef != null ? gameEndingDef.endingTextToken : "?"));
        }
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance { get; private set; }
        public Navigation.NodeGraph groundNodes;
        public Navigation.NodeGraph airNodes;

        private void Awake()
        {
            instance = this;
        }

        public Navigation.NodeGraph GetNodeGraph(Navigation.MapNodeGroup.GraphType graphType)
            => graphType == Navigation.MapNodeGroup.GraphType.Air ? airNodes : groundNodes;
    }

    public class ClassicStageInfo : MonoBehaviour
    {
        public static ClassicStageInfo instance { get; private set; }
        public List<SpawnCard> monsterCards = new List<SpawnCard>();
        public int sceneDirectorMonsterCredits = 40;

        private void Awake()
        {
            instance = this;
        }

        // Picks an affordable card, weighted equally; null when none is.
        public SpawnCard PickMonsterCard(Xoroshiro128Plus rng, float credit)
        {
            WeightedSelection<SpawnCard> selection = new WeightedSelection<SpawnCard>();
            foreach (SpawnCard card in monsterCards)
            {
                if (card != null && card.directorCreditCost <= credit)
                    selection.AddChoice(card, 1f);
            }
            return selection.Count > 0 ? selection.Evaluate(rng.nextNormalizedFloat) : null;
        }
    }

    public class Stage : NetworkBehaviour
    {
        public static Stage instance { get; private set; }
        public SceneDef sceneDef;

        private void OnEnable()
        {
            instance = this;
        }

        private void OnDisable()
        {
            if (instance == this)
                instance = null;
        }

        // Start is a coroutine in the game; the stand-in does its work before handing back an empty one.
        private IEnumerator Start() => On.RoR2.Stage.Invoke_Start(s => s.StartPlain(), this);

        private IEnumerator StartPlain()
        {
            if (NetworkServer.active && (sceneDef == null || !sceneDef.suppressPlayerEntry))
                RespawnLocalPlayers();
            return new object[0].GetEnumerator();
        }

        public void RespawnLocalPlayers() => On.RoR2.Stage.Invoke_RespawnLocalPlayers(s => s.RespawnLocalPlayersPlain(), this);

        private void RespawnLocalPlayersPlain()
        {
            foreach (NetworkUser user in NetworkUser.readOnlyInstancesList)
            {
                if (user.isLocalPlayer && user.master != null)
                    RespawnCharacter(user.master);
            }
        }

        public void RespawnCharacter(CharacterMaster characterMaster) => On.RoR2.Stage.Invoke_RespawnCharacter((s, m) => s.RespawnCharacterPlain(m), this, characterMaster);

        // Players line up 3 units apart along x from the stage object, in network user order.
        private void RespawnCharacterPlain(CharacterMaster characterMaster)
        {
            if (!NetworkServer.active || characterMaster == null)
                return;
            int slot = 0;
            foreach (PlayerCharacterMasterController pcmc in PlayerCharacterMasterController.instances)
            {
                if (pcmc.master == characterMaster)
                    break;
                slot++;
            }
            characterMaster.Respawn(transform.position + new Vector3(3f * slot, 0f, 0f), Quaternion.identity, false);
        }
    }

    public class SceneDirector : MonoBehaviour
    {
        public int monsterCredit;
        private Xoroshiro128Plus rng;

        private void Start()
        {
            if (!NetworkServer.active)
                return;
            rng = new Xoroshiro128Plus(Run.instance != null ? Run.instance.stageRng.nextUlong : 0UL);
            if (ClassicStageInfo.instance != null)
                monsterCredit = (int)(ClassicStageInfo.instance.sceneDirectorMonsterCredits * (Run.instance != null ? Run.instance.difficultyCoefficient : 1f));
            PopulateScene();
        }

        private void PopulateScene() => On.RoR2.SceneDirector.Invoke_PopulateScene(s => s.PopulateScenePlain(), this);

        // Spends the monster credit on the stage's monster cards at random places.
        private void PopulateScenePlain()
        {
            // Only monsters are placed here; the game's SceneDirector also spends a separate
            // interactable credit on chests, shrines and the like.
            if (ClassicStageInfo.instance == null || DirectorCore.instance == null)
                return;
            SpawnCard card;
            while ((card = ClassicStageInfo.instance.PickMonsterCard(rng, monsterCredit)) != null)
            {
                monsterCredit -= Mathf.Max(1, card.directorCreditCost);
                DirectorPlacementRule rule = new DirectorPlacementRule { placementMode = DirectorPlacementRule.PlacementMode.Random };
                DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(card, rule, rng) { teamIndexOverride = TeamIndex.Monster });
            }
        }
    }
}
