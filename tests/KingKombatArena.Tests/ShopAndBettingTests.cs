/*
 * Tests of the lobby shop and duel betting through the HUD: UI parts are found by object name
 * under the first HUD, buttons are clicked by calling onClick directly, and input actions are
 * pushed into the local player's Rewired input. ToFarmingLobby starts a match and clears the trait
 * offer, ToDuelPrep plays farming and fixes the duelists to the first two CPUs, and ToDuelStart
 * waits for the duel to begin. Bets go through the BetManager directly or through the betting
 * window. The static chatFrom is shared by the tests and reset in ToFarmingLobby, so Said only
 * sees this match's chat.
 */
using System.Collections.Generic;
using System.Linq;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace KingKombatArena.Tests
{
    public class ShopAndBettingTests : System.IDisposable
    {
        // Leaves a duel through its own exit, so the next test ending the run cannot strand the duel's hooks.
        public void Dispose()
        {
            if (Arena.CurrentState is DuelCombatState)
                Arena.Instance.ReturnToLobbyWaitFarmingState();
        }

        static CharacterMaster Me => Arena.LocalMaster;
        /// <summary>
        /// Searches by name from root, or from the first HUD when no root is given, so same-named
        /// children like CountText can be found under one button.
        /// </summary>
        static Transform Hud(string name, Transform root = null) => MainPlugin.FindTransformRecursive(root ?? HUD.readOnlyInstanceList[0].transform, name);
        /// <summary>
        /// The parent of the purchase panel, so its activeInHierarchy shows whether the whole shop
        /// is open.
        /// </summary>
        static Transform Shop => Hud("ItemPurchasePanel").parent;
        static Button Button(string name, Transform root = null) => Hud(name, root).GetComponent<Button>();
        /// <summary>
        /// Reads the title tokens of the three offered items, which tests compare with an item's
        /// nameToken.
        /// </summary>
        static string[] Offer => Enumerable.Range(0, 3).Select(i => Hud("ChooseItemElementUIGO_" + i).GetComponent<TooltipProvider>().titleToken).ToArray();
        static int chatFrom;
        /// <summary>
        /// Both parts must be in the same line; an empty second part matches any line.
        /// </summary>
        static bool Said(string a, string b = "") => Chat.readOnlyLog.Skip(chatFrom).Any(l => l.Contains(a) && l.Contains(b));
        static int Items(CharacterMaster m) => m.inventory.itemAcquisitionOrder.Sum(i => m.inventory.GetItemCount(i));

        static void Press(int action)
        {
            // The action is held for one tick and released on the next, so the game sees one
            // press.
            Rewired.Player input = Me.playerCharacterMasterController.networkUser.inputPlayer;
            input.pressedActions.Add(action);
            EngineLoop.Tick(0.05f);
            input.pressedActions.Remove(action);
            EngineLoop.Tick(0.05f);
        }

        static void ToFarmingLobby(int cpus, int startingMoney = 120)
        {
            chatFrom = Chat.readOnlyLog.Count;
            // The default of 120 matches the cheapest chest's price.
            Arena.StartMatch(cpus, rules: () => { Arena.Rules.lobbyWaitTimeLimit = 5f; Arena.Rules.startingMoney = startingMoney; });
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            Arena.RunFor(0.1f);
            // A trait that leaves bets and damage alone; the click then only closes the offer.
            Me.GetBody().GetComponent<TraitHandler>().CallCmdSetTrait(TraitBank.FindTraitIndex("CapitalistTrait"));
            Button("TraitChoiceElementUIGO_0").onClick.Invoke();
            Arena.RunFor(0.1f);
        }

        // Plays the farming round and fixes the duel to the first two CPUs, leaving the player to watch.
        static CharacterMaster[] ToDuelPrep(int cpus)
        {
            ToFarmingLobby(cpus);
            // Waits for plain "Farming", not overtime, before clearing the wave.
            Assert.True(Arena.RunUntil(() => Arena.CurrentState is FarmingCombatState f && f.GetDisplayName() == "Farming", 30f), Arena.Describe());
            foreach (CharacterMaster m in CharacterMaster.readOnlyInstancesList.Where(m => m.teamIndex == TeamIndex.Monster).ToList())
                m.GetBody().healthComponent.TakeDamage(new DamageInfo { damage = 1e7f, attacker = Me.GetBody().gameObject });
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(5f), Arena.Describe());
            // The first two CPUs become the duelists, so with extra CPUs the player and the rest
            // only watch or bet.
            CharacterMaster[] duelists = Arena.Instance.m_currentAICharacterMasters.Take(2).ToArray();
            ((LobbyWaitDuelState)Arena.CurrentState).SetRoundCharacterMasters(duelists.ToList());
            Arena.RunFor(0.6f);
            return duelists;
        }

        /// <summary>
        /// The duel state comes before the AI may act, so this waits until the fight has actually
        /// started.
        /// </summary>
        static void ToDuelStart() => Assert.True(Arena.RunUntil(() => Arena.CurrentState is DuelCombatState d && d.CanAIPlayersBeActive(), 15f), Arena.Describe());

        [Fact]
        public void Shop_button_opens_the_shop_a_chest_charges_and_offers_three_items_rerolls_run_out_and_the_pick_is_added()
        {
            ToFarmingLobby(cpus: 1);
            Me.money = 400;
            // This action is expected to open the shop, as the next assertion checks.
            Press(9);
            Assert.True(Shop.gameObject.activeInHierarchy);
            Assert.Equal("$250", Hud("CostText", Hud("ShopElementUIGO_1")).GetComponent<Text>().text);
            Button("ShopElementUIGO_1").onClick.Invoke();
            // 400 less the chest's 250 leaves 150.
            Assert.Equal(150u, Me.money);
            Assert.True(Hud("ItemChoosePanel").gameObject.activeSelf);
            string[] offer = Offer;
            Assert.Equal(3, offer.Distinct().Count());

            Button reroll = Button("RerollElementUIGO", Shop);
            // Three rerolls count the label down 2, 1, 0.
            for (int left = 2; left >= 0; left--)
            {
                reroll.onClick.Invoke();
                Assert.Equal(left.ToString(), Hud("CountText", reroll.transform).GetComponent<Text>().text);
            }
            Assert.False(reroll.interactable);
            // With no rerolls left, the button is disabled and its cover is drawn at 0.8 alpha.
            Assert.Equal(0.8f, Hud("CoverImage", reroll.transform).GetComponent<Image>().color.a);
            offer = Offer;
            reroll.onClick.Invoke();
            // A click on the disabled reroll leaves the offer as it was.
            Assert.Equal(offer, Offer);

            int items = Items(Me);
            Button("ChooseItemElementUIGO_1").onClick.Invoke();
            Assert.Equal(items + 1, Items(Me));
            Assert.Contains(Me.inventory.itemAcquisitionOrder, i => ItemCatalog.GetItemDef(i).nameToken == offer[1]);
            // Picking closes the choice and returns to the purchase panel.
            Assert.True(Hud("ItemPurchasePanel").gameObject.activeSelf);
            Arena.RunFor(0.1f);
            Assert.True(Button("ShopElementUIGO_0").interactable);
            // 150 left still buys the 120 chest but not the 250 one.
            Assert.False(Button("ShopElementUIGO_1").interactable);

            // Leaving the waiting area with an offer pending takes its first item.
            Button("ShopElementUIGO_0").onClick.Invoke();
            // The new offer is captured before farming starts, to check that its first item was
            // granted.
            offer = Offer;
            Assert.True(Arena.RunUntilState<FarmingCombatState>(10f), Arena.Describe());
            Arena.RunFor(0.5f);
            Assert.False(Shop.gameObject.activeInHierarchy);
            // The item picked earlier plus the first item of the offer left pending.
            Assert.Equal(items + 2, Items(Me));
            Assert.Contains(Me.inventory.itemAcquisitionOrder, i => ItemCatalog.GetItemDef(i).nameToken == offer[0]);
        }

        [Fact]
        public void Cpus_buy_chests_they_can_afford_on_entering_the_lobby_but_never_the_boss_chest()
        {
            ToFarmingLobby(cpus: 3, startingMoney: 3000);
            foreach (CharacterMaster cpu in Arena.Instance.m_currentAICharacterMasters)
            {
                // From 3000, at most 2880 left means each CPU spent at least the cheapest chest's
                // 120.
                Assert.InRange(cpu.money, 0u, 2880u);
                Assert.True(Items(cpu) > 0 || cpu.inventory.currentEquipmentIndex != EquipmentIndex.None);
                Assert.DoesNotContain(cpu.inventory.itemAcquisitionOrder, i => ItemCatalog.GetItemDef(i).tier == ItemTier.Boss);
            }
            // Buying is done for the CPUs only; the player's money is untouched.
            Assert.Equal(3000u, Me.money);
        }

        [Fact]
        public void Chests_have_their_prices_whole_rarity_chances_and_three_distinct_offers_of_the_chest_rarity()
        {
            ToFarmingLobby(cpus: 1);
            // Prices by chest type index 0 to 6.
            Assert.Equal(new uint[] { 120, 250, 600, 700, 800, 400, 800 }, Enumerable.Range(0, 7).Select(c => LobbyShopHandler.GetCostOfChest((EChestType)c)));
            for (int c = 0; c < 7; c++)
                Assert.Equal(1f, Enumerable.Range(0, 7).Sum(t => LobbyShopHandler.GetChestItemChance((EChestType)c, (EItemType)t)), 3);
            Assert.Equal(0.1f, LobbyShopHandler.GetChestItemChance(EChestType.SMALL, EItemType.GREEN));

            var tiers = new Dictionary<EChestType, ItemTier[]>
            {
                [EChestType.LEGENDARY] = new[] { ItemTier.Tier3 },
                [EChestType.LUNAR] = new[] { ItemTier.Lunar },
                [EChestType.BOSS] = new[] { ItemTier.Boss },
                [EChestType.VOID] = new[] { ItemTier.VoidTier1, ItemTier.VoidTier2, ItemTier.VoidTier3 },
            };
            foreach (var chest in tiers)
            {
                List<PickupIndex> offer = LobbyShopHandler.GeneratePickupIndexes(chest.Key, 3);
                Assert.Equal(3, offer.Distinct().Count());
                // Every offered item must be of one of the tiers listed for that chest.
                Assert.All(offer, p => Assert.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(p).itemIndex).tier, chest.Value));
            }
            // An equipment chest offers only equipment pickups.
            Assert.All(LobbyShopHandler.GeneratePickupIndexes(EChestType.EQUIPMENT, 3), p => Assert.NotEqual(EquipmentIndex.None, PickupCatalog.GetPickupDef(p).equipmentIndex));
        }
    
        [Fact]
        public void Bet_window_slider_and_confirm_stake_a_share_of_money_on_a_duelist_and_a_win_pays_the_multiplier()
        {
            CharacterMaster[] duelists = ToDuelPrep(cpus: 2);
            Me.money = 1000;
            Press(10);
            Slider slider = Hud("BettingSlider").GetComponent<Slider>();
            Assert.True(slider.gameObject.activeInHierarchy);
            // The confirm button stays hidden until a stake and side are chosen.
            Assert.False(Hud("ConfirmButton").gameObject.activeSelf);
            slider.value = -0.9f;
            Arena.RunFor(0.05f);
            // With 1000 money a slider at -0.9 shows 500, not 900, so the stake has a cap here.
            Assert.Equal("500", Hud("BetAmountDisplayText").GetComponent<Text>().text);
            slider.value = -0.137f;
            Arena.RunFor(0.05f);
            // The slider snaps to steps of 0.1, so -0.137 becomes -0.1.
            Assert.Equal(-0.1f, slider.value, 4);
            // A negative value backs the left duelist; 0.1 of 1000 is 100, shown as 10%.
            Assert.Equal(("100", "10%", "0%"), (Hud("BetAmountDisplayText").GetComponent<Text>().text, Hud("AmountPercentText_L").GetComponent<Text>().text, Hud("AmountPercentText_R").GetComponent<Text>().text));
            Assert.True(Hud("ChosenSide_L").gameObject.activeSelf && !Hud("ChosenSide_R").gameObject.activeSelf);
            Assert.Equal("x2.0", Hud("BetBonusText_L").GetComponent<Text>().text);
            int sounds = AkSoundEngine.postedEvents.Count;
            Button("ConfirmButton").onClick.Invoke();
            Arena.RunFor(0.1f);
            // The stake is taken on confirm: 1000 - 100 = 900.
            Assert.Equal(900u, Me.money);
            Assert.Contains(AkSoundEngine.postedEvents.Skip(sounds), e => e.eventId == KombatArenaSounds.ka_betplaced);
            Assert.False(slider.gameObject.activeInHierarchy);

            ToDuelStart();
            // The right duelist dies, so the left one the player backed wins.
            duelists[1].GetBody().healthComponent.Suicide();
            Arena.RunFor(0.1f);
            // The 100 stake comes back times 2.0, so 900 + 200 = 1100.
            Assert.Equal(1100u, Me.money);
            Assert.True(Said("won bet and earned ", "$200<"));
            // 100 for round 1 plus a quarter of the pool, a quarter more for a Duelist winner.
            Assert.True(Said("earned bet dividends: $<color=#EFEB1A>" + (Arena.Data.AccessParticipantData(duelists[0]).HasTrait("DuelistTrait") ? 156 : 125) + "<"));
            // The win sound plays on the player's own body.
            Assert.Contains(AkSoundEngine.postedEvents.Skip(sounds), e => e.eventId == KombatArenaSounds.ka_betwin && e.gameObject == Me.GetBody().gameObject);
            Assert.Contains(Me.GetBody().GetComponentsInChildren<Transform>(), t => t.name.StartsWith(KingKombatArenaAssets.BetWinningFXGO.name));
        }

        [Fact]
        public void Bets_need_the_money_one_per_duel_and_a_non_duelist_cpus_back_the_favourite_and_a_drawn_duel_clears_them()
        {
            CharacterMaster[] duelists = ToDuelPrep(cpus: 5);
            BetManager bets = NetworkedGameModeManager.instance.m_betManager;
            // A reference, so the duel record written here changes the stored data.
            ref ParticipantData favourite = ref Arena.Data.AccessParticipantData(duelists[0]);
            (favourite.duelTotal, favourite.duelWins) = (4, 3);
            Arena.RunFor(0.6f);
            // Three wins in four duels lower the favourite's multiplier to 1.75, while the other
            // keeps 2.
            Assert.Equal((1.75f, 2f), (Arena.Data.GetDuelingParticipantData(0).betMultiplier, Arena.Data.GetDuelingParticipantData(1).betMultiplier));

            Me.money = 100;
            // A bet over the owner's 100 money is refused.
            bets.AddBet(new Bet { amount = 200, ownerMaster = Me, targetMaster = duelists[1] });
            // A duelist cannot bet, so this one is refused too and the pool stays at 0.
            bets.AddBet(new Bet { amount = 10, ownerMaster = duelists[0], targetMaster = duelists[1] });
            Assert.Equal(0u, bets.GetTotalBetPool());
            bets.AddBet(new Bet { amount = 50, ownerMaster = Me, targetMaster = duelists[1] });
            // Only the player's first bet in a duel counts; this second one, on the other side, is
            // refused.
            bets.AddBet(new Bet { amount = 10, ownerMaster = Me, targetMaster = duelists[0] });
            Assert.Equal((50u, 50u), (Me.money, bets.GetTotalBetPool()));

            CharacterMaster[] bettors = Arena.Instance.m_currentAICharacterMasters.Skip(2).ToArray();
            foreach (CharacterMaster cpu in bettors)
                cpu.money = 1000;
            ToDuelStart();
            // The underdog holds only the player's 50, so no CPU backed it.
            Assert.Equal(50u, bets.GetTotalBetAmount(duelists[1]));
            Assert.True(bets.GetTotalBetAmount(duelists[0]) > 0);
            // A CPU either skips betting or stakes at least 200 and under 500 of its 1000.
            Assert.All(bettors, cpu => Assert.True(cpu.money == 1000 || cpu.money > 500 && cpu.money <= 800, cpu.money.ToString()));
            // The whole pool, less the player's 50, comes from the CPUs' stakes.
            Assert.Equal(bets.GetTotalBetPool() - 50, (uint)bettors.Sum(c => 1000 - c.money));

            foreach (CharacterMaster duelist in duelists)
                duelist.GetBody().healthComponent.Suicide();
            Arena.RunFor(0.1f);
            Assert.Equal(0u, bets.GetTotalBetPool());
        }
    }
}
