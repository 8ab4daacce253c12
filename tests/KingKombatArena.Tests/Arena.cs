// Test helper: loads the plug-ins once, as the example's loader part does, and plays the game's part
// (character select, a hosted run, the arena stage, frames) for each test. The mod keeps static state
// and hooks, so tests run one at a time and each starts its own run.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KingKombatArena.Tests
{
    public static class Arena
    {
        public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "kka-tests-" + Environment.ProcessId);
        public static KingKombatArenaMainPlugin Plugin { get; private set; }

        public static void Load()
        {
            if (Plugin != null)
                return;
            Paths.ConfigPath = ConfigFolder;
            Loader.LoadPlugin<R2API.R2APIPlugin>();
            Loader.LoadPlugin<NS_KingModUtilities.MainPlugin>();
            Plugin = Loader.LoadPlugin<KingKombatArenaMainPlugin>();
            GameUI.OpenMainMenu();
            EngineLoop.Tick();
        }

        // Loads first: the plug-in's Awake sets the default rules, which would overwrite earlier changes.
        public static ref KombatArenaRules Rules
        {
            get
            {
                Load();
                return ref KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup;
            }
        }

        /// <summary>Opens character select, with the mode's menu built into it.</summary>
        public static GameObject OpenCharacterSelect()
        {
            Load();
            EndRun();
            GameObject select = GameUI.OpenCharacterSelect().gameObject;
            EngineLoop.Tick();
            return select;
        }

        public static void Click(GameObject root, string name) =>
            MainPlugin.FindTransformRecursive(root.transform, name).GetComponent<Button>().onClick.Invoke();

        public static Transform OptionRow(GameObject root, string optionName) =>
            root.GetComponentsInChildren<Text>(true).First(t => t.name == "TitleText" && t.text == optionName).transform.parent;

        /// <summary>
        /// Starts a hosted match with the mode on: default rules, then the given changes (made to
        /// Arena.Rules); players local players and the arena stage. Returns after the stage's first frames.
        /// </summary>
        public static void StartMatch(int cpus = 1, int players = 1, Action rules = null, ulong seed = 1UL, string survivor = "CommandoBody")
        {
            OpenCharacterSelect();
            KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = true;
            Rules.SetupDefault();
            Rules.aiCount = cpus;
            Rules.lifeCount = 1;
            rules?.Invoke();
            UnityEngine.Random.InitState((int)seed);
            GameHost.StartRun(players, survivor, seed);
            GameHost.StartStage();
        }

        public static void EndRun()
        {
            if (Run.instance != null)
                GameHost.EndRun();
        }

        public static KombatArenaInstance Instance => KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance();
        public static BaseState CurrentState => Instance?.GetKombatArenaStateMachine().GetCurrentState();
        public static ref NetworkedGameModeData Data => ref NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
        public static CharacterMaster LocalMaster => PlayerCharacterMasterController.instances[0].master;

        /// <summary>Runs frames until the condition holds; false when maxSeconds of game time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 600f, float step = 0.05f)
        {
            for (float t = 0f; t < maxSeconds; t += step)
            {
                if (condition())
                    return true;
                EngineLoop.Tick(step);
            }
            return condition();
        }

        /// <summary>Runs on until the farming wave is out (past "Spawning In...").</summary>
        public static void ToFarming() => Assert.True(RunUntil(() => CurrentState is FarmingCombatState f && f.GetDisplayName() == "Farming", 30f), Describe());

        public static bool RunUntilState<T>(float maxSeconds = 600f) where T : BaseState => RunUntil(() => CurrentState is T, maxSeconds);

        public static string Describe() => (CurrentState?.GetType().Name ?? "no state") + ": " + string.Join(" | ", Chat.readOnlyLog.Skip(System.Math.Max(0, Chat.readOnlyLog.Count - 12)));

        public static void RunFor(float seconds, float step = 0.05f) => RunUntil(() => false, seconds, step);
    }
}
