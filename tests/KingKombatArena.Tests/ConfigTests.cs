/*
 * Checks that the nine settings reach the config file, through the ban menu and through plain
 * assignments, and are read back by a fresh ConfigFile. It also checks that the debug keys and the
 * debug GUI act only while the debug flags are on. RestoreDefaults puts every entry back to its
 * default in finally, because the entries and their file are shared by all tests. Press,
 * WaveSpawned and LivingMonsters let the debug tests hold a key for one tick, wait for a farming
 * wave and count the monsters it put up.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using NS_KingKombatArena;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Utility = NS_KingModUtilities.MainPlugin;

namespace KingKombatArena.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Sets each of the nine entries back to its default through the untyped BoxedValue, so one
        /// array covers the bool, float and string entries.
        /// </summary>
        static void RestoreDefaults()
        {
            foreach (var e in new ConfigEntryBase[] { Configuration.EnableAnnouncer, Configuration.EnableMusic, Configuration.BannedAIMasters, Configuration.AdditionalBannedItemsAndEquipmentNames,
                Configuration.BannedTraits, Configuration.EnableStunsAndShocksDuringDuels, Configuration.HealingMultDuringDuels, Configuration.FarmingSpawnDelayInterval, Configuration.EnableMajorityVotingForSkip })
                e.BoxedValue = e.DefaultValue;
        }

        [Fact]
        public void The_nine_entries_are_saved_by_the_menu_and_read_back_by_the_next_start()
        {
            Arena.Load();
            string path = Arena.Plugin.Config.ConfigFilePath;
            try
            {
                RestoreDefaults();
                // Each saved setting is written as a key = value line, so nine such lines means
                // every entry is in the file.
                Assert.Equal(9, File.ReadAllLines(path).Count(l => l.Contains(" = ")));
                Arena.EndRun();
                KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = false;
                GameObject select = Arena.OpenCharacterSelect();
                Arena.Click(select, "ToggleButton");
                Arena.Click(select, "OptionsButton");
                Arena.Click(Arena.OptionRow(select, "TRAITS").gameObject, "Button");
                // Clicks the third trait element, banning trait 2, so the saved trait list should
                // hold just that trait's DB name.
                Utility.FindTransformRecursive(Utility.FindTransformRecursive(select.transform, "BanPanel"), "Content").GetChild(2).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Configuration.EnableAnnouncer.Value = false;
                Configuration.HealingMultDuringDuels.Value = 0.25f;
                Configuration.FarmingSpawnDelayInterval.Value = 1.5f;
                Configuration.EnableMajorityVotingForSkip.Value = false;

                // A second ConfigFile on the same path, not saving on creation, sees only what is
                // on disk. Every Bind below passes a default that differs from the expected value
                // ("x", 9f or the opposite bool), so a match shows the value came from the file.
                var next = new ConfigFile(path, false);
                // Trim drops commas around the single name so that only the name is compared.
                Assert.Equal(TraitBank.GetTrait(2).GetDBName(), next.Bind("Bans", "Ban Traits", "x", "").Value.Trim(','));
                Assert.Equal((false, true, true), (next.Bind("Sound", "Enable Announcer Voice", true, "").Value, next.Bind("Sound", "Enable Music", false, "").Value,
                    next.Bind("Gameplay", "Enable Stuns/Shocks During Duels", false, "").Value));
                Assert.Equal((0.25f, 1.5f, false), (next.Bind("Gameplay", "Healing Multiplier During Duels", 9f, "").Value, next.Bind("Performance", "Farming Spawn Delay Interval", 9f, "").Value,
                    next.Bind("Tweaks", "Enable Majority Voting For Round Time Skipping", true, "").Value));
                Assert.Equal(("", ""), (next.Bind("Bans", "Ban AI Survivors", "x", "").Value, next.Bind("Bans", "Ban Items and Equipment", "x", "").Value));
            }
            finally { RestoreDefaults(); }
        }

        /// <summary>
        /// Holds the key down for one 0.05 s tick and then releases it, so the game sees one press.
        /// </summary>
        static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.Tick(0.05f);
            Input.SetKey(key, false);
        }

        /// <summary>
        /// True once the farming round is under way and its display name no longer reads "Spawning
        /// In...".
        /// </summary>
        static bool WaveSpawned() => Arena.CurrentState is FarmingCombatState farming && farming.GetDisplayName() != "Spawning In...";

        /// <summary>
        /// Counts alive bodies on the monster team; the leading b test skips destroyed bodies
        /// through Unity's object-to-bool conversion.
        /// </summary>
        static int LivingMonsters() => CharacterBody.readOnlyInstancesList.Count(b => b && b.teamComponent.teamIndex == TeamIndex.Monster && b.healthComponent.alive);

        [Fact]
        public void Debug_keys_add_a_reroll_a_round_end_the_lobby_and_kill_farm_monsters_only_in_debug_mode()
        {
            Arena.StartMatch(cpus: 1);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            Arena.RunFor(0.5f);
            var manager = NetworkedGameModeManager.instance;
            // Records the reroll count and round before the keys, so the first three presses, made
            // with debug mode off, can be shown to change nothing.
            int rerolls = manager.GetRerollCount(), round = Arena.Instance.GetCurrentRound();
            Press(KeyCode.Keypad3);
            Press(KeyCode.KeypadPlus);
            Press(KeyCode.Keypad0);
            Assert.Equal((rerolls, round), (manager.GetRerollCount(), Arena.Instance.GetCurrentRound()));
            Assert.IsType<LobbyWaitFarmingState>(Arena.CurrentState);
            Utility.DEBUG_MODE = true;
            try
            {
                // With debug mode on, Keypad3 adds one reroll and KeypadPlus one round, and
                // Keypad0 ends the lobby so farming starts within half a second.
                Press(KeyCode.Keypad3);
                Press(KeyCode.KeypadPlus);
                Assert.Equal((rerolls + 1, round + 1), (manager.GetRerollCount(), Arena.Instance.GetCurrentRound()));
                Press(KeyCode.Keypad0);
                Assert.True(Arena.RunUntilState<FarmingCombatState>(0.5f), Arena.Describe());
                Assert.True(Arena.RunUntil(WaveSpawned, 20f) && LivingMonsters() > 0, Arena.Describe());
                // Keypad1 kills every farm monster, after which the match moves on to the duel
                // lobby within a second.
                Press(KeyCode.Keypad1);
                Assert.Equal(0, LivingMonsters());
                Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(1f), Arena.Describe());
            }
            finally { Utility.DEBUG_MODE = false; }
        }

        [Fact]
        public void Debug_display_draws_the_participant_list_and_its_buttons_give_money_pick_traits_and_kill_monsters()
        {
            Arena.StartMatch(cpus: 1);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            EngineLoop.Tick(0.05f);
            // Without the debug flags, nothing of the debug display is drawn.
            Assert.DoesNotContain("Give Money", GUI.Drawn);
            Utility.DEBUG_MODE = Utility.DEBUG_DISPLAY = true;
            string trait = TraitBank.GetTrait(5).GetDisplayName();
            try
            {
                EngineLoop.Tick(0.05f);
                // One line per participant, the player and the single CPU, each containing " | lvl
                // : ".
                Assert.Equal(2, GUI.Drawn.Count(s => s.Contains(" | lvl : ")));
                uint money = Arena.LocalMaster.money;
                // Holding the button for one tick presses it once, which adds 1000 money.
                GUI.SetButton("Give Money", true);
                EngineLoop.Tick(0.05f);
                GUI.SetButton("Give Money", false);
                Assert.Equal(money + 1000, Arena.LocalMaster.money);
                TraitHandler traits = Arena.LocalMaster.GetBody().GetComponent<TraitHandler>();
                Assert.Contains(trait, GUI.Drawn);
                // The trait buttons are labelled with trait display names; pressing one must make
                // that trait the current one within a second.
                GUI.SetButton(trait, true);
                EngineLoop.Tick(0.05f);
                Assert.True(Arena.RunUntil(() => traits.GetCurrentTrait() != null, 1f));
                Assert.Equal(trait, traits.GetCurrentTrait().GetDisplayName());
                Assert.True(Arena.RunUntil(WaveSpawned, 60f) && LivingMonsters() > 0, Arena.Describe());
                GUI.SetButton("Kill Monsters", true);
                EngineLoop.Tick(0.05f);
                Assert.Equal(0, LivingMonsters());
            }
            finally
            {
                // Resets the flags and releases every button pressed here, so later tests start
                // with the debug display off and no button held.
                Utility.DEBUG_MODE = Utility.DEBUG_DISPLAY = false;
                GUI.SetButton("Give Money", false);
                GUI.SetButton(trait, false);
                GUI.SetButton("Kill Monsters", false);
            }
        }
    }
}
