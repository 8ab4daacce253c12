/*
 * Checks what loading the plugin registers, and how the character-select menu turns the mode on
 * and edits its rules. The load test covers the farming table, network prefabs, buffs, traits and
 * effects. It counts the plugin's hooks by reflecting over every generated On. hook type and the
 * IL recalculate-stats event. The menu tests end any run, switch the mode off, open character
 * select and press buttons by name, then read both the shown values and the rules object. One test
 * loads an empty plugin that the mode treats as incompatible, and removes it from the chainloader
 * afterwards.
 */
using System;
using System.Collections;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace KingKombatArena.Tests
{
    /// <summary>
    /// Its GUID and name make the mode treat it as incompatible. The warning panel lists it as "-
    /// Sniper".
    /// </summary>
    [BepInPlugin("Rein.Sniper", "Sniper", "1.0.0")]
    public class IncompatibleStandInPlugin : BaseUnityPlugin { }

    public class LoadAndMenuTests
    {
        /// <summary>
        /// Sums, over each static field of a hook type whose name ends in _Endpoint, the entries in
        /// its private m_hooks list whose target is the plugin instance. Only this plugin's hooks
        /// are counted.
        /// </summary>
        static int ModHooks(Type t) => t.GetFields().Where(f => f.Name.EndsWith("_Endpoint"))
            .Sum(f => ((IList)f.FieldType.GetField("m_hooks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f.GetValue(null)))
                .Cast<Delegate>().Count(d => d.Target == (object)Arena.Plugin));

        [Fact]
        public void Loading_the_plugin_sets_up_assets_farming_table_prefabs_buffs_traits_effects_and_hooks()
        {
            Arena.Load();
            Assert.Same(Arena.Plugin, KingKombatArenaMainPlugin.instance);
            Assert.NotEmpty(AkSoundEngine.loadedBanks);
            Assert.NotNull(KingKombatArenaAssets.GameModeToggleButton_UIGO);

            // Every level from 0 to 99 must give a round whose monster entries all have a spawn
            // card.
            for (int level = 0; level < 100; level++)
                Assert.All(FarmingDataContainer.GetCurrentFarmingRoundData(level).farmableMonsterDatas, d => Assert.NotNull(d.monsterSpawnCard));
            // Among the first hundred levels, boss rounds fall exactly at 9, 14 and 19.
            Assert.Equal(new[] { 9, 14, 19 }, Enumerable.Range(0, 100).Where(l => FarmingDataContainer.GetCurrentFarmingRoundData(l).isBossRound));
            FarmableMonsterData first = FarmingDataContainer.GetCurrentFarmingRoundData(0).farmableMonsterDatas[0];
            FarmableMonsterData haunted = FarmingDataContainer.GetCurrentFarmingRoundData(80).farmableMonsterDatas[0];
            // At level 80 the first entry uses the same card as level 0, with five times the count
            // and the Haunted elite.
            Assert.Equal((first.monsterSpawnCard, first.count * 5, RoR2Content.Elites.Haunted), (haunted.monsterSpawnCard, haunted.count, haunted.eliteDef));

            var managerId = KingKombatArenaMainPlugin.s_cachedNetworkedGameModeManagerGO.GetComponent<UnityEngine.Networking.NetworkIdentity>().assetId;
            var selectId = KingKombatArenaMainPlugin.s_cachedNetworkedCharacterSelectManagerGO.GetComponent<UnityEngine.Networking.NetworkIdentity>().assetId;
            // Both cached network prefabs have valid asset ids that differ from each other.
            Assert.True(managerId.IsValid() && selectId.IsValid() && !managerId.Equals(selectId));
            Assert.NotNull(KingKombatArenaMainPlugin.s_cachedNetworkedGameModeManagerGO.GetComponent<NetworkedGameModeManager>());
            Assert.NotNull(KingKombatArenaMainPlugin.s_cachedNetworkedCharacterSelectManagerGO.GetComponent<NetworkedCharacterSelectManager>());

            BuffDef stun = KingKombatArenaMainPlugin.s_pvpStunBuffDef;
            // The pvp stun is registered in the buff catalog, is a debuff and does not stack.
            Assert.True(BuffCatalog.GetBuffDef(stun.buffIndex) == stun && stun.isDebuff && !stun.canStack);
            Assert.Equal(15, TraitBank.Traits.GetCount());
            Assert.Equal(15, Enumerable.Range(0, 15).Select(i => TraitBank.GetTrait(i).GetDBName()).Distinct().Count());
            // There must be 15 distinct trait buffs, none of them the pvp stun, each registered in
            // the catalog.
            Assert.Equal(15, TraitBank.TraitBuffDefs.Distinct().Count(b => b != stun && BuffCatalog.GetBuffDef(b.buffIndex) == b));

            Assert.Equal(2f, KingKombatArenaAssets.LastStandEffectStartGO.GetComponent<DestroyOnTimer>().duration);
            Assert.True((int)EffectCatalog.FindEffectIndexFromPrefab(KingKombatArenaAssets.LastStandEffectLoopGO) >= 0);

            // Counts this plugin's On. hooks across every generated type in the hook assembly.
            // Adding or removing a hook changes the expected 67.
            int onHooks = typeof(On.RoR2.Run).Assembly.GetTypes().Where(t => t.Namespace != null && t.Namespace.StartsWith("On.")).Sum(ModHooks);
            Assert.Equal(67, onHooks);
            // IL hooks are plain static events, so they are counted from the invocation list
            // rather than from m_hooks.
            var ilRecalc = (Delegate)typeof(IL.RoR2.CharacterBody).GetField("RecalculateStats", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.Equal(2, ilRecalc.GetInvocationList().Count(d => d.Target == (object)Arena.Plugin));
            // Four HUD callbacks from the mode's namespace are added to the shared UI delegate.
            Assert.Equal(4, UIManager.s_delegate_AddAdditionalHUDUIElements.GetInvocationList().Count(d => d.Method.DeclaringType.Namespace == "NS_KingKombatArena"));
            Assert.Contains(MainPlugin.s_delegate_ForceAddComponents.GetInvocationList(), d => d.Target == (object)Arena.Plugin);
        }

        /// <summary>
        /// Ends any run and turns the mode off before opening character select, so every menu test
        /// starts with the mode disabled.
        /// </summary>
        static GameObject OpenMenuWithModeOff()
        {
            Arena.EndRun();
            KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = false;
            return Arena.OpenCharacterSelect();
        }

        /// <summary>
        /// Uses activeInHierarchy, so a child under a hidden panel counts as hidden.
        /// </summary>
        static bool Shown(GameObject root, string name) => MainPlugin.FindTransformRecursive(root.transform, name).gameObject.activeInHierarchy;

        [Fact]
        public void Host_enable_toggle_turns_the_mode_on_and_shows_options_and_off_hides_them()
        {
            GameObject select = OpenMenuWithModeOff();
            Assert.False(Shown(select, "OptionsButton"));
            Assert.NotNull(NetworkedCharacterSelectManager.instance);
            // Pressing the toggle with no incompatible plugin loaded turns the mode on at once,
            // with no warning.
            Arena.Click(select, "ToggleButton");
            Assert.True(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE);
            Assert.Equal("ENABLED", MainPlugin.FindTransformRecursive(select.transform, "EnableText").GetComponent<Text>().text);
            Assert.False(Shown(select, "WarningPanel"));
            Arena.Click(select, "OptionsButton");
            Assert.True(Shown(select, "OptionsPanel"));
            // A second press turns it off and hides both the options button and the open options
            // panel.
            Arena.Click(select, "ToggleButton");
            Assert.False(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE);
            Assert.Equal("DISABLED", MainPlugin.FindTransformRecursive(select.transform, "EnableText").GetComponent<Text>().text);
            Assert.False(Shown(select, "OptionsButton") || Shown(select, "OptionsPanel"));
        }

        [Fact]
        public void Enabling_with_an_incompatible_mod_loaded_warns_and_waits_for_proceed()
        {
            Arena.Load();
            // Loaded after the plugin, so it is present when the toggle is pressed. The finally
            // block destroys it and drops its entry so later tests don't see it.
            Loader.LoadPlugin<IncompatibleStandInPlugin>();
            try
            {
                GameObject select = OpenMenuWithModeOff();
                Transform warning = MainPlugin.FindTransformRecursive(select.transform, "WarningPanel");
                // With the incompatible plugin present, the first press only shows the warning,
                // and the mode stays off.
                Arena.Click(select, "ToggleButton");
                Assert.True(warning.gameObject.activeInHierarchy);
                Assert.Contains("- Sniper", MainPlugin.FindTransformRecursive(warning, "ModListText").GetComponent<Text>().text);
                Assert.False(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE);
                // Return hides the warning and leaves the mode off.
                Arena.Click(warning.gameObject, "ReturnButton");
                Assert.False(warning.gameObject.activeInHierarchy || KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE);
                Arena.Click(select, "ToggleButton");
                // Proceed turns the mode on, hides the warning and shows the options button.
                Arena.Click(warning.gameObject, "ProceedButton");
                Assert.True(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE && !warning.gameObject.activeInHierarchy && Shown(select, "OptionsButton"));
                // Turning the mode off goes straight through, with no warning.
                Arena.Click(select, "ToggleButton");
                Assert.False(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE || warning.gameObject.activeInHierarchy);
            }
            finally
            {
                UnityEngine.Object.Destroy(Chainloader.PluginInfos["Rein.Sniper"].Instance.gameObject);
                Chainloader.PluginInfos.Remove("Rein.Sniper");
            }
        }

        /// <summary>
        /// Clicks a button in the named option row and returns that row's ValueText as displayed
        /// after the click.
        /// </summary>
        static string Press(GameObject select, string row, string button)
        {
            Transform r = Arena.OptionRow(select, row);
            Arena.Click(r.gameObject, button);
            return MainPlugin.FindTransformRecursive(r, "ValueText").GetComponent<Text>().text;
        }

        [Fact]
        public void Each_rules_row_plus_changes_its_rule_and_shows_the_new_value()
        {
            GameObject select = OpenMenuWithModeOff();
            Arena.Click(select, "ToggleButton");
            // Defaults are reset after enabling, so each plus press starts from the same known
            // value.
            Arena.Rules.SetupDefault();
            Assert.Equal("4", Press(select, "CPU COUNT", "OptionPlusButton"));
            Assert.Equal("4", Press(select, "LIVES", "OptionPlusButton"));
            Assert.Equal("140", Press(select, "STARTING MONEY", "OptionPlusButton"));
            Assert.Equal("4", Press(select, "STARTING REROLLS", "OptionPlusButton"));
            Assert.Equal("1", Press(select, "PEACE ROUNDS", "OptionPlusButton"));
            Assert.Equal("65 Seconds", Press(select, "DUEL TIME LIMIT", "OptionPlusButton"));
            Assert.Equal("65 Seconds", Press(select, "FARMING TIME LIMIT", "OptionPlusButton"));
            Assert.Equal("25 Seconds", Press(select, "LOBBY WAIT TIME LIMIT", "OptionPlusButton"));
            // The difficulty rows show their bonus as a percent: hardAIMult 0.5 shows +50%, and
            // farmingDifficulty 1 shows +25%.
            Assert.Equal("+50%", Press(select, "CPU DIFFICULTY", "OptionPlusButton"));
            Assert.Equal("+25%", Press(select, "FARMING DIFFICULTY", "OptionPlusButton"));
            KombatArenaRules r = Arena.Rules;
            // The rules object must hold the same values the rows displayed.
            Assert.Equal((4, 4, 140, 4, 1, 65f, 65f, 25f, 0.5f, 1), (r.aiCount, r.lifeCount, r.startingMoney, r.rerollCount, r.peaceRounds, r.duelTimeLimit, r.farmingTimeLimit, r.lobbyWaitTimeLimit, r.hardAIMult, r.farmingDifficulty));
        }

        [Fact]
        public void Rules_rows_stop_at_their_limits_and_opening_the_menu_clamps_the_rules()
        {
            Arena.Rules.SetupDefault();
            // Out-of-range values go in before the menu opens. Opening it clamps 40 CPUs to 15 and
            // -2 lives to 1.
            Arena.Rules.aiCount = 40;
            Arena.Rules.lifeCount = -2;
            GameObject select = OpenMenuWithModeOff();
            Assert.Equal((15, 1), (Arena.Rules.aiCount, Arena.Rules.lifeCount));
            // At the top limit, plus leaves the count at 15.
            Assert.Equal("15", Press(select, "CPU COUNT", "OptionPlusButton"));
            string[] rows = { "CPU COUNT", "LIVES", "STARTING MONEY", "STARTING REROLLS", "PEACE ROUNDS", "DUEL TIME LIMIT", "FARMING TIME LIMIT", "LOBBY WAIT TIME LIMIT", "CPU DIFFICULTY", "FARMING DIFFICULTY" };
            // Forty minus presses per row, keeping the last shown value, reach each row's floor.
            var shown = rows.Select(row => { string v = null; for (int i = 0; i < 40; i++) v = Press(select, row, "OptionMinusButton"); return v; }).ToArray();
            // The floors are 0 CPUs, 1 life, 0 money, rerolls and peace rounds, 12 s for duels, 5
            // s for farming and lobby, and NORMAL for both difficulties. The rules hold NORMAL as
            // 0.
            Assert.Equal(new[] { "0", "1", "0", "0", "0", "12 Seconds", "5 Seconds", "5 Seconds", "NORMAL", "NORMAL" }, shown);
            Assert.Equal((0f, 0), (Arena.Rules.hardAIMult, Arena.Rules.farmingDifficulty));
        }
    }
}
