/*
 * Drives the three ban grids of the character-select options panel through simulated clicks and
 * checks that the ban config strings, the grid's banned markers and the match that follows all
 * agree. OpenBanGrid resets to an unbanned select screen and opens one grid, and Grid ticks the
 * engine and re-reads the grid's elements, so tests call it again after clicks rather than keep an
 * old list. Each grid refuses the ban that would leave too few choices, and opening the main menu
 * clears any stored list that already does. Every test clears the three ban entries in finally
 * because Configuration is shared static state.
 */
using System.Collections.Generic;
using System.Linq;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using StandIn;
using UnityEngine;
using Xunit;

namespace KingKombatArena.Tests
{
    public class BansTests
    {
        /// <summary>
        /// Loads the arena, clears all bans and ends any run with game mode off before opening
        /// character select, so the grid opens with nothing banned; it then opens the options and
        /// the given row's ban grid and returns the select screen's root.
        /// </summary>
        static GameObject OpenBanGrid(string row)
        {
            Arena.Load();
            ClearBans();
            Arena.EndRun();
            KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = false;
            GameObject select = Arena.OpenCharacterSelect();
            Arena.Click(select, "ToggleButton");
            Arena.Click(select, "OptionsButton");
            Arena.Click(Arena.OptionRow(select, row).gameObject, "Button");
            return select;
        }

        /// <summary>
        /// Ticks the engine loop before reading, then returns the children of BanPanel's Content in
        /// sibling order, so an element's index is its position in the grid.
        /// </summary>
        static List<GameObject> Grid(GameObject select)
        {
            EngineLoop.Tick();
            Transform content = MainPlugin.FindTransformRecursive(MainPlugin.FindTransformRecursive(select.transform, "BanPanel"), "Content");
            return content.Cast<Transform>().Select(t => t.gameObject).ToList();
        }

        /// <summary>
        /// An element counts as shown banned when its BannedImage child is itself active.
        /// </summary>
        static bool ShownBanned(GameObject element) => MainPlugin.FindTransformRecursive(element.transform, "BannedImage").gameObject.activeSelf;

        /// <summary>
        /// Matches on the start of the tooltip title because a banned element's title also carries
        /// "[BANNED]" after the name; Single throws when no element or more than one matches.
        /// </summary>
        static GameObject Element(GameObject select, string nameToken) =>
            Grid(select).Single(e => e.GetComponent<TooltipProvider>().titleToken.StartsWith(Language.GetString(nameToken)));

        static void ClickElement(GameObject element) => element.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

        /// <summary>
        /// An empty string is the no-bans value of each list, as the Unban All checks below also
        /// expect.
        /// </summary>
        static void ClearBans()
        {
            Configuration.BannedTraits.Value = "";
            Configuration.BannedAIMasters.Value = "";
            Configuration.AdditionalBannedItemsAndEquipmentNames.Value = "";
        }

        [Fact]
        public void Trait_ban_grid_toggles_bans_keeps_three_traits_and_the_match_offers_only_those()
        {
            try
            {
                GameObject select = OpenBanGrid("TRAITS");
                // There are fifteen traits. The loop tries to ban the first thirteen, but after
                // twelve bans only three remain, so the click on index 12 is refused and exactly
                // indexes 0 to 11 show as banned.
                Assert.Equal(15, Grid(select).Count);
                for (int i = 0; i < 13; i++)
                    ClickElement(Grid(select)[i]);
                Assert.Equal(3, Bans.GetUnbannedTraitsCount());
                List<GameObject> grid = Grid(select);
                Assert.Equal(Enumerable.Range(0, 15).Select(i => i < 12), grid.Select(ShownBanned));
                Assert.Contains("[BANNED]", grid[0].GetComponent<TooltipProvider>().titleToken);
                // Clicking a banned element unbans it, and the click after that bans trait 0
                // again, so the match starts with 0 to 11 banned.
                ClickElement(grid[0]);
                Assert.False(Bans.IsTraitBanned(TraitBank.GetTrait(0).GetDBName(), Bans.GetBannedTraitsList()));
                ClickElement(Grid(select)[0]);

                Arena.StartMatch();
                // With twelve of fifteen banned, the three offered traits must be exactly the
                // unbanned indexes 12, 13 and 14.
                int[] offered = Arena.LocalMaster.GetBody().GetComponent<TraitHandler>().GenerateSelectableTraitIndexes();
                Assert.Equal(new[] { 12, 13, 14 }, offered.OrderBy(i => i));

                // OpenBanGrid clears the bans again, so the click on index 4 makes a single trait
                // ban for Unban All to remove along with every banned marker.
                select = OpenBanGrid("TRAITS");
                ClickElement(Grid(select)[4]);
                Arena.Click(MainPlugin.FindTransformRecursive(select.transform, "BanPanel").gameObject, "UnbanAllButton");
                Assert.Equal("", Configuration.BannedTraits.Value);
                Assert.DoesNotContain(Grid(select), ShownBanned);
            }
            finally { ClearBans(); }
        }

        [Fact]
        public void Item_ban_grid_keeps_three_per_tier_and_banned_pickups_leave_the_run_drop_tables()
        {
            try
            {
                GameObject select = OpenBanGrid("ITEMS AND EQUIPMENT");
                // The red tier holds five items here: the four expected at match start plus
                // Behemoth. Banning Clover and Behemoth leaves three, so the AlienHead click is
                // refused, as the next two asserts check.
                string[] reds = { "CLOVER", "BEHEMOTH", "ALIENHEAD" };
                foreach (string red in reds)
                    ClickElement(Element(select, "ITEM_" + red + "_NAME"));
                ClickElement(Element(select, "EQUIPMENT_FRUIT_NAME"));
                Assert.True(ShownBanned(Element(select, "ITEM_BEHEMOTH_NAME")));
                Assert.False(ShownBanned(Element(select, "ITEM_ALIENHEAD_NAME")));
                // Clicking Clover again unbans it, leaving Behemoth and Fruit; empty entries in
                // the parsed list are skipped before comparing.
                ClickElement(Element(select, "ITEM_CLOVER_NAME"));
                Assert.Equal(new[] { "ITEM_BEHEMOTH_NAME", "EQUIPMENT_FRUIT_NAME" },
                    Bans.GetAdditionalBannedItemAndEquipmentNamesList().Where(n => n != ""));

                Arena.StartMatch();
                // Maps each red drop back to its item name; of the five reds only the banned
                // Behemoth must be missing.
                var tier3 = Run.instance.availableTier3DropList.Select(p => ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(p).itemIndex).name).ToList();
                Assert.Equal(new[] { "AlienHead", "Clover", "Icicle", "ShockNearby" }, tier3.OrderBy(n => n));
                Assert.DoesNotContain(Run.instance.availableEquipmentDropList, p => EquipmentCatalog.GetEquipmentDef(PickupCatalog.GetPickupDef(p).equipmentIndex).name == "Fruit");
                // The equipment list must still hold other entries, so only Fruit was removed.
                Assert.NotEmpty(Run.instance.availableEquipmentDropList);

                // OpenBanGrid clears the bans, so index 4 becomes a trait ban; after the items
                // row's button is clicked twice, Unban All must leave that trait ban in place.
                select = OpenBanGrid("TRAITS");
                ClickElement(Grid(select)[4]);
                Arena.Click(Arena.OptionRow(select, "ITEMS AND EQUIPMENT").gameObject, "Button");
                Arena.Click(Arena.OptionRow(select, "ITEMS AND EQUIPMENT").gameObject, "Button");
                Arena.Click(MainPlugin.FindTransformRecursive(select.transform, "BanPanel").gameObject, "UnbanAllButton");
                Assert.NotEqual("", Configuration.BannedTraits.Value);
            }
            finally { ClearBans(); }
        }

        [Fact]
        public void Cpu_survivor_ban_grid_keeps_one_survivor_and_every_cpu_is_that_survivor()
        {
            try
            {
                GameObject select = OpenBanGrid("CPU SURVIVORS");
                // The number of CPU survivors is only required to be at least ten. Clicking every
                // element bans all but one, since the last ban is refused.
                int count = Grid(select).Count;
                Assert.True(count >= 10);
                for (int i = 0; i < count; i++)
                    ClickElement(Grid(select)[i]);
                // Called with false, this returns one master here, the one left unbanned.
                List<GameObject> left = KingKombatArenaMainPlugin.GenerateListOfAIMonsterMasterGOs(false);
                Assert.Single(left);
                Assert.Equal(count - 1, Grid(select).Count(ShownBanned));

                // Three CPUs are requested, and each must use the body prefab of the only unbanned
                // master.
                Arena.StartMatch(cpus: 3);
                GameObject body = left[0].GetComponent<CharacterMaster>().bodyPrefab;
                Assert.Equal(3, Arena.Instance.m_currentAICharacterMasters.Count);
                Assert.All(Arena.Instance.m_currentAICharacterMasters, m => Assert.Equal(body, m.bodyPrefab));

                // OpenBanGrid clears the bans, so clicking index 0 makes one ban for Unban All to
                // empty.
                select = OpenBanGrid("CPU SURVIVORS");
                ClickElement(Grid(select)[0]);
                Arena.Click(MainPlugin.FindTransformRecursive(select.transform, "BanPanel").gameObject, "UnbanAllButton");
                Assert.Equal("", Configuration.BannedAIMasters.Value);
            }
            finally { ClearBans(); }
        }

        [Fact]
        public void Main_menu_clears_each_ban_list_that_leaves_too_few_and_keeps_the_rest()
        {
            Arena.Load();
            try
            {
                ClearBans();
                // Bans traits 0 to 11, which leaves three of fifteen, so the main menu keeps that
                // list. Banning every AI master, or three of the five reds, leaves too few, so
                // those two lists are emptied.
                Configuration.BannedTraits.Value = string.Join(",", Enumerable.Range(0, 12).Select(i => TraitBank.GetTrait(i).GetDBName()));
                Configuration.BannedAIMasters.Value = string.Join(",", KingKombatArenaMainPlugin.GenerateListOfAIMonsterMasterGOs(true).Select(m => m.name));
                Configuration.AdditionalBannedItemsAndEquipmentNames.Value = "ITEM_CLOVER_NAME,ITEM_BEHEMOTH_NAME,ITEM_ALIENHEAD_NAME";
                string keptTraits = Configuration.BannedTraits.Value;
                GameUI.OpenMainMenu();
                Assert.Equal(keptTraits, Configuration.BannedTraits.Value);
                Assert.Equal("", Configuration.BannedAIMasters.Value);
                Assert.Equal("", Configuration.AdditionalBannedItemsAndEquipmentNames.Value);

                // A thirteenth trait ban leaves two, so the trait list is cleared, while two red
                // bans leave three and are kept.
                Configuration.BannedTraits.Value += "," + TraitBank.GetTrait(12).GetDBName();
                Configuration.AdditionalBannedItemsAndEquipmentNames.Value = "ITEM_CLOVER_NAME,ITEM_BEHEMOTH_NAME";
                GameUI.OpenMainMenu();
                Assert.Equal("", Configuration.BannedTraits.Value);
                Assert.Equal("ITEM_CLOVER_NAME,ITEM_BEHEMOTH_NAME", Configuration.AdditionalBannedItemsAndEquipmentNames.Value);
            }
            finally { ClearBans(); }
        }
    }
}
