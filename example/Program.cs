// The start: does the hosts' part around the plug-in and nothing more. It plays the mod loader (the
// plug-ins load in dependency order, so each Awake runs and binds its config), then the game: the
// character-select screen opens, the host presses the mode's own ENABLE button, a run starts with one
// local player and the CPUs, the stage starts, and frames run until the game-over state ends the run.
// Chat lines are printed by the game stand-in; this prints the state titles and the winner.
using System;
using System.Linq;
using NS_KingKombatArena;
using RoR2;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Loader.LoadPlugin<R2API.R2APIPlugin>();
        Loader.LoadPlugin<NS_KingModUtilities.MainPlugin>();
        Loader.LoadPlugin<KingKombatArenaMainPlugin>();
        GameUI.OpenMainMenu();

        GameObject characterSelect = GameUI.OpenCharacterSelect().gameObject;
        EngineLoop.Tick();
        Click(characterSelect, "ToggleButton");
        Console.WriteLine("Game mode enabled: " + KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE);
        // One life each keeps the match short; with no CPU in the rules the host adds one.
        while (KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.lifeCount > 1)
            ClickOption(characterSelect, "LIVES", "OptionMinusButton");
        if (KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.aiCount == 0)
            ClickOption(characterSelect, "CPU COUNT", "OptionPlusButton");
        GameUI.CloseCharacterSelect();

        Run run = GameHost.StartRun(1, "CommandoBody", 1UL);
        GameHost.StartStage();

        string state = null;
        CharacterMaster winner = null;
        for (int frame = 0; frame < 200000 && !run.isGameOverServer; frame++)
        {
            EngineLoop.Tick(0.05f);
            string title = NetworkedGameModeManager.instance?.m_currentNetworkedGameModeData.currentStateDisplayName;
            if (title != state && !string.IsNullOrEmpty(title))
                Console.WriteLine($"[{UnityEngine.Time.time,7:0.0}s] state: {state = title}");
            if (KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance()?.GetKombatArenaStateMachine().GetCurrentState() is GameOverState gameOver)
                winner = gameOver.winnerMaster;
        }
        Console.WriteLine(run.isGameOverServer ? "Winner: " + (winner != null ? NS_KingModUtilities.MainPlugin.GetBestMasterName(winner) : "none") : "The match did not end.");
        bool ended = run.isGameOverServer;
        GameHost.EndRun();
        return ended ? 0 : 1;
    }

    static void Click(GameObject root, string buttonName)
    {
        NS_KingModUtilities.MainPlugin.FindTransformRecursive(root.transform, buttonName).GetComponent<Button>().onClick.Invoke();
    }

    static void ClickOption(GameObject root, string optionName, string buttonName)
    {
        Text title = root.GetComponentsInChildren<Text>(true).First(t => t.name == "TitleText" && t.text == optionName);
        Click(title.transform.parent.gameObject, buttonName);
    }
}
