/*
 * Checks each trait inside a live one-CPU match: the start-of-match offer and reroll UI, how bans
 * shape offers and random picks, and the gameplay effect of every trait. Every test runs through
 * InMatch, which bans all traits but a chosen few, starts the match and waits for the farming
 * lobby before running the test body; Pick then assigns the player's trait through the trait
 * handler's command. Effects are measured by calling TakeDamage through Hit and Lost, by advancing
 * simulated time, or by counting outcomes over many tries with Count and checking the total
 * against a band around the expected rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;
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
    public class TraitTests
    {
        // CPUs draw their trait from these; none of them changes damage taken, healing or dodging.
        const string Quiet = "CapitalistTrait,EquipmentFanaticTrait,UnstableSkillTrait";

        static CharacterBody Me => Arena.LocalMaster.GetBody();
        /// <summary>
        /// The first participant marked as AI; with one CPU it is the only one.
        /// </summary>
        static CharacterMaster CpuMaster => Arena.Data.participantDatas.First(p => p.isAi).GetCharacterMaster();
        static CharacterBody Cpu => CpuMaster.GetBody();
        static TraitHandler Handler(CharacterBody body) => body.GetComponent<TraitHandler>();
        static int Index(string dbName) => TraitBank.FindTraitIndex(dbName);

        /// <summary>
        /// Builds a comma-separated ban list of every trait DB name not in the given list, so only
        /// that list stays allowed.
        /// </summary>
        static string BansExcept(string unbanned) => string.Join(",", Enumerable.Range(0, TraitBank.Traits.GetCount())
            .Select(i => TraitBank.GetTrait(i).GetDBName()).Where(n => !unbanned.Split(',').Contains(n)));

        // A match with one CPU, short lobby and farming times, and only the given traits unbanned.
        static void InMatch(Action test, int lives = 1, string unbanned = Quiet)
        {
            Arena.Load();
            // The ban setting is global and restored in finally, so a failing test does not leave
            // its bans for the next.
            string savedBans = Configuration.BannedTraits.Value;
            try
            {
                Configuration.BannedTraits.Value = BansExcept(unbanned);
                // NewChat reads only the lines logged from this point on.
                s_chatStart = Chat.readOnlyLog.Count;
                // Five-second lobby and farming limits move the match on to the duel quickly.
                Arena.StartMatch(cpus: 1, rules: () => { Arena.Rules.lifeCount = lives; Arena.Rules.lobbyWaitTimeLimit = Arena.Rules.farmingTimeLimit = 5f; });
                Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
                Arena.RunFor(0.1f);
                test();
            }
            finally
            {
                Configuration.BannedTraits.Value = savedBans;
            }
        }

        static Trait Pick(string dbName)
        {
            // Sets the trait by index through the handler's command, then waits a step for it to
            // apply before checking its DB name.
            Handler(Me).CallCmdSetTrait(Index(dbName));
            Arena.RunFor(0.1f);
            Assert.Equal(dbName, Handler(Me).GetCurrentTrait()?.GetDBName());
            return Handler(Me).GetCurrentTrait();
        }

        // Out of the waiting area (onto the duel arena) and past the waiting-area immunity.
        static void LeaveWaitingArea()
        {
            // The CPU is placed 5 units from the player so both stand together out of the waiting
            // area.
            Me.transform.position = new Vector3(200f, 200f, 0f);
            Cpu.transform.position = new Vector3(205f, 200f, 0f);
            // Waits 1.1 seconds, then up to five more for the CPU to lose Immune, so hits on it
            // are not blocked.
            Arena.RunFor(1.1f);
            Assert.True(Arena.RunUntil(() => !Cpu.HasBuff(RoR2Content.Buffs.Immune), 5f));
        }

        static DamageInfo Hit(CharacterBody attacker, CharacterBody victim, float damage)
        {
            // BypassArmor keeps armor from scaling the damage, so callers see the raw damage after
            // trait changes; the DamageInfo is returned so they can read crit, damage and rejected
            // as TakeDamage left them.
            var info = new DamageInfo { attacker = attacker.gameObject, damage = damage, position = victim.transform.position, damageType = DamageType.BypassArmor };
            victim.healthComponent.TakeDamage(info);
            return info;
        }

        static float Lost(CharacterBody attacker, CharacterBody victim, float damage)
        {
            // combinedHealth includes shield, so damage taken on shield is counted too.
            float before = victim.healthComponent.combinedHealth;
            Hit(attacker, victim, damage);
            return before - victim.healthComponent.combinedHealth;
        }

        static int s_chatStart;
        static IEnumerable<string> NewChat => Chat.readOnlyLog.Skip(s_chatStart);

        /// <summary>
        /// Calls happened tries times and counts the true results, giving an estimate of a trait's
        /// chance.
        /// </summary>
        static int Count(int tries, Func<bool> happened) => Enumerable.Range(0, tries).Count(_ => happened());

        // Plays on to the duel (the player against the CPU) and waits out the start immunity.
        static void ToDuelStart()
        {
            // Waits up to 120 seconds for duel combat with both bodies spawned and neither immune.
            Assert.True(Arena.RunUntil(() => Arena.CurrentState is DuelCombatState && Cpu != null && Me != null
                && !Cpu.HasBuff(RoR2Content.Buffs.Immune) && !Me.HasBuff(RoR2Content.Buffs.Immune), 120f), Arena.Describe());
        }

        static void WinDuel()
        {
            // A million damage kills the CPU outright, so the player wins the duel.
            Hit(Me, Cpu, 1e6f);
            Assert.True(Arena.RunUntil(() => NewChat.Any(l => l.Contains("won the Duel")), 5f), Arena.Describe());
        }

        /// <summary>
        /// The trait choice panel is found as the parent of its first choice element in the first
        /// HUD.
        /// </summary>
        static Transform TraitUI => MainPlugin.FindTransformRecursive(HUD.readOnlyInstanceList[0].transform, "TraitChoiceElementUIGO_0").parent;
        static UI_TraitSelection SelectionUI => (UI_TraitSelection)UIManager.Get().FindHUDUIElement("UI_TraitSelection");
        static Button Option(int i) => MainPlugin.FindTransformRecursive(TraitUI, "TraitChoiceElementUIGO_" + i).GetComponentInChildren<Button>();
        /// <summary>
        /// Each offer is read from its button's tooltip title, which is compared with trait display
        /// names.
        /// </summary>
        static string[] Offered => Enumerable.Range(0, 3).Select(i => Option(i).GetComponent<TooltipProvider>().titleToken).ToArray();
        static string DisplayName(string dbName) => TraitBank.GetTrait(Index(dbName)).GetDisplayName();

        [Fact]
        public void Start_offers_three_unbanned_traits_with_rerolls_and_the_pick_is_applied_while_CPUs_get_one()
        {
            const string unbanned = "LifestealTrait,RegenerativeTrait,DuelistTrait";
            InMatch(() =>
            {
                // Maps the three unbanned DB names to the display names the offer buttons show.
                string[] allowed = unbanned.Split(',').Select(DisplayName).ToArray();
                Assert.True(SelectionUI.IsActive());
                // With only three traits unbanned, the three offers must be exactly those, in any
                // order.
                Assert.Equal(allowed.OrderBy(n => n), Offered.OrderBy(n => n));

                int cpuTrait = Arena.Data.AccessParticipantData(CpuMaster).GetTraitIndex();
                Assert.Contains(TraitBank.GetTrait(cpuTrait).GetDisplayName(), allowed);
                // The CPU's trait is applied both as its buff and as the handler's current trait
                // type.
                Assert.True(Cpu.HasBuff(TraitBank.TraitBuffDefs[cpuTrait]));
                Assert.Equal(TraitBank.GetTrait(cpuTrait).GetType(), Handler(Cpu).GetCurrentTrait().GetType());

                Button reroll = MainPlugin.FindTransformRecursive(TraitUI, "RerollElementUIGO").GetComponent<Button>();
                // Three rerolls are available at the start; spending all of them disables the
                // button.
                Assert.Equal(3, NetworkedGameModeManager.instance.GetRerollCount());
                for (int i = 0; i < 3; i++)
                    reroll.onClick.Invoke();
                Arena.RunFor(0.1f);
                Assert.Equal(0, NetworkedGameModeManager.instance.GetRerollCount());
                Assert.False(reroll.interactable);
                // Rerolls still offer only the three allowed traits.
                Assert.Equal(allowed.OrderBy(n => n), Offered.OrderBy(n => n));

                string picked = Offered[1];
                Option(1).onClick.Invoke();
                // The panel closes as soon as an option is clicked; the pick takes effect a step
                // later.
                Assert.False(SelectionUI.IsActive());
                Arena.RunFor(0.1f);
                int mine = Arena.Data.AccessParticipantData(Arena.LocalMaster).GetTraitIndex();
                Assert.Equal(picked, TraitBank.GetTrait(mine).GetDisplayName());
                Assert.Contains(NewChat, l => l.Contains("Player1 Selected Trait: ") && l.Contains(picked));
                Assert.Equal(TraitBank.GetTrait(mine).GetType(), Handler(Me).GetCurrentTrait().GetType());
                Assert.True(Me.HasBuff(TraitBank.TraitBuffDefs[mine]));
            }, unbanned: unbanned);
        }

        [Fact]
        public void Leaving_the_waiting_area_without_a_pick_takes_the_first_offer()
        {
            InMatch(() =>
            {
                string first = Offered[0];
                // Moving the player out of the waiting area without clicking an option closes the
                // panel and assigns the first offer.
                Me.transform.position = new Vector3(200f, 200f, 0f);
                Arena.RunFor(0.1f);
                Assert.False(SelectionUI.IsActive());
                Assert.Equal(first, TraitBank.GetTrait(Arena.Data.AccessParticipantData(Arena.LocalMaster).GetTraitIndex()).GetDisplayName());
            });
        }

        [Fact]
        public void Offers_leave_out_the_rules_bans_and_random_picks_leave_out_the_config_bans()
        {
            InMatch(() =>
            {
                // Bans in the match's cached rules, not the config, limit what the handler offers;
                // 20 repetitions guard against a lucky draw.
                Arena.Data.m_cachedKombatArenaRules.config_bannedTraits = BansExcept("GamblerTrait,EvasiveTrait,CutDownTrait");
                int[] offerable = { Index("GamblerTrait"), Index("EvasiveTrait"), Index("CutDownTrait") };
                for (int i = 0; i < 20; i++)
                    Assert.Equal(offerable, Handler(Me).GenerateSelectableTraitIndexes().OrderBy(x => x));

                // Config bans, by contrast, limit random picks when GetRandomTraitIndex is passed
                // false: every draw is LastStandTrait.
                Configuration.BannedTraits.Value = BansExcept("LastStandTrait");
                Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal(Index("LastStandTrait"), TraitBank.GetRandomTraitIndex(false)));
                // Passed true, it ignores those bans: more than 10 distinct traits come up in 200
                // draws.
                Assert.True(Enumerable.Range(0, 200).Select(_ => TraitBank.GetRandomTraitIndex(true)).Distinct().Count() > 10);
            });
        }

        [Fact]
        public void Capitalist_pays_interest_on_entering_the_farming_lobby_tapering_above_1000()
        {
            InMatch(() =>
            {
                Pick("CapitalistTrait");
                // Winning a duel leads back into the farming lobby, where the interest is paid.
                ToDuelStart();
                WinDuel();
                // Money is set after the win, so interest on entering the lobby is taken on 500:
                // 500 gains 70, that is 14%.
                Arena.LocalMaster.money = 500;
                Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
                Assert.Equal(570u, Arena.LocalMaster.money);

                Arena.LocalMaster.money = 1600;
                // Called directly to check the taper: 1600 gains 103 and 2500 only 35, so past
                // 1000 the interest falls as money grows.
                CapitalistTrait.GenerateInterest(Arena.LocalMaster);
                Assert.Equal(1600u + 103u, Arena.LocalMaster.money);
                Arena.LocalMaster.money = 2500;
                CapitalistTrait.GenerateInterest(Arena.LocalMaster);
                Assert.Equal(2500u + 35u, Arena.LocalMaster.money);
            }, lives: 3);
        }

        [Fact]
        public void Lifesteal_heals_a_fifth_of_the_damage_dealt()
        {
            InMatch(() =>
            {
                Pick("LifestealTrait");
                LeaveWaitingArea();
                // At half health the heal is not capped by full health, so 50 damage dealt shows
                // its full heal of 10.
                Me.healthComponent.health = Me.healthComponent.fullHealth / 2f;
                float before = Me.healthComponent.health;
                Hit(Me, Cpu, 50f);
                Assert.Equal(before + 10f, Me.healthComponent.health, 3);
            });
        }

        [Fact]
        public void Gambler_uncaps_the_bet_limit_and_adds_a_tenth_to_bet_winnings()
        {
            InMatch(() =>
            {
                Pick("GamblerTrait");
                // The Gambler's bet limit multiplier is 1, against 0.5 for the CPU without the
                // trait.
                Assert.Equal(1f, BettingHandler.GetMaxBetLimitMult(Arena.LocalMaster));
                Assert.Equal(0.5f, BettingHandler.GetMaxBetLimitMult(CpuMaster));

                Arena.LocalMaster.money = 300;
                // Payout traced: 300 less the 100 bet, plus 100 times the 2 multiplier, plus a
                // tenth of that 200, gives 420.
                Arena.Data.AccessParticipantData(CpuMaster).betMultiplier = 2f;
                BetManager bets = NetworkedGameModeManager.instance.m_betManager;
                bets.AddBet(new Bet { amount = 100, ownerMaster = Arena.LocalMaster, targetMaster = CpuMaster });
                bets.ProcessWinnings(CpuMaster);
                Assert.Equal(300u - 100u + 200u + 20u, Arena.LocalMaster.money);
            });
        }

        [Fact]
        public void Evasive_rejects_about_a_quarter_of_the_hits_taken()
        {
            InMatch(() =>
            {
                Pick("EvasiveTrait");
                LeaveWaitingArea();
                // 0.01 damage per hit keeps the player alive through 400 hits; a quarter is 100,
                // checked within 70 to 130.
                int dodged = Count(400, () => Hit(Cpu, Me, 0.01f).rejected);
                Assert.InRange(dodged, 70, 130);
            });
        }

        [Fact]
        public void Regenerative_heals_a_hundredth_of_max_health_each_second()
        {
            InMatch(() =>
            {
                Pick("RegenerativeTrait");
                LeaveWaitingArea();
                HealthComponent health = Me.healthComponent;
                // Half health keeps the heal uncapped; the body's own regen over three seconds is
                // subtracted to leave the trait's share.
                health.health = health.fullHealth / 2f;
                float before = health.health;
                Arena.RunFor(3f);
                float fromTrait = health.health - before - Me.regen * 3f;
                // 1% of full health per second over 3 seconds is 3%; the band runs from 2.9 to 4.1
                // of those 1% steps.
                Assert.InRange(fromTrait, health.fullHealth * 0.01f * 2.9f, health.fullHealth * 0.01f * 4.1f);
            });
        }

        [Fact]
        public void Coup_de_grace_crits_for_half_again_only_below_a_quarter_health()
        {
            InMatch(() =>
            {
                Pick("CoupDeGraceTrait");
                LeaveWaitingArea();
                // At full health a 2-damage hit is plain: 2 lost and no crit.
                Assert.Equal(2f, Lost(Me, Cpu, 2f), 3);
                Assert.False(Hit(Me, Cpu, 2f).crit);

                // At 20% of full combined health the target is below a quarter.
                Cpu.healthComponent.health = Cpu.healthComponent.fullCombinedHealth * 0.2f;
                float before = Cpu.healthComponent.combinedHealth;
                DamageInfo low = Hit(Me, Cpu, 2f);
                Assert.True(low.crit);
                // The hit is marked crit and its damage raised by half, 2 to 3; the health lost is
                // 6, twice that recorded 3.
                Assert.Equal(3f, low.damage, 3);
                Assert.Equal(6f, before - Cpu.healthComponent.combinedHealth, 3);
            });
        }

        [Fact]
        public void Win_streaker_adds_a_twentieth_damage_per_duel_won()
        {
            InMatch(() =>
            {
                Pick("WinStreakerTrait");
                ToDuelStart();
                // Before any duel win, 10 damage takes exactly 10.
                Assert.Equal(10f, Lost(Me, Cpu, 10f), 3);
                // With one life, losing the duel would leave the CPU out of the match; three lives
                // keep play going back to the lobby.
                WinDuel();
                Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
                Arena.RunFor(0.1f);
                LeaveWaitingArea();
                // After one duel win, a twentieth more: 10 becomes 10.5.
                Assert.Equal(10.5f, Lost(Me, Cpu, 10f), 3);
            }, lives: 3);
        }

        [Fact]
        public void Heart_of_midas_adds_four_percent_damage_per_full_50_gold()
        {
            InMatch(() =>
            {
                // Base damage is read before the trait is picked so the bonus can be measured
                // against it.
                float baseDamage = Me.damage;
                Pick("HeartOfMidasTrait");
                Arena.LocalMaster.money = 49;
                Arena.RunFor(0.1f);
                // 49 gold holds no full 50, so damage is unchanged.
                Assert.Equal(baseDamage, Me.damage, 3);
                Arena.LocalMaster.money = 275;
                Arena.RunFor(0.1f);
                // 275 gold holds five full 50s, 5 × 4% = 20%, so damage is 1.2 times the base.
                Assert.Equal(baseDamage * 1.2f, Me.damage, 3);
            });
        }

        [Fact]
        public void Multi_strike_repeats_about_a_sixth_of_the_hits_dealt()
        {
            InMatch(() =>
            {
                Pick("MultiStrikeTrait");
                LeaveWaitingArea();
                int landed = 0;
                // Counts every damage notification from the player, repeats included; the handler
                // is removed in finally so it does not outlive the test.
                Action<DamageDealtMessage> count = m => landed += m.attacker == Me.gameObject ? 1 : 0;
                GlobalEventManager.onClientDamageNotified += count;
                try
                {
                    for (int i = 0; i < 300; i++)
                        Hit(Me, Cpu, 0.01f);
                }
                finally
                {
                    GlobalEventManager.onClientDamageNotified -= count;
                }
                // 300 hits plus about a sixth repeated, roughly 50, gives about 350; the band is
                // 330 to 420.
                Assert.InRange(landed, 330, 420);
            });
        }

        [Fact]
        public void Equipment_fanatic_gives_back_a_charge_on_about_a_fifth_of_uses()
        {
            InMatch(() =>
            {
                Pick("EquipmentFanaticTrait");
                LeaveWaitingArea();
                Inventory inventory = Me.inventory;
                inventory.SetEquipmentIndex(EquipmentCatalog.FindEquipmentIndex("Fruit"));
                int refunded = Count(300, () =>
                {
                    // Restocks to one charge before each use; a charge still left after the use
                    // counts as a refund.
                    inventory.RestockEquipmentCharges(0, 1);
                    Assert.True(Me.equipmentSlot.ExecuteIfReady());
                    return inventory.equipmentCharges == 1;
                });
                // A fifth of 300 is 60, checked within 40 to 85.
                Assert.InRange(refunded, 40, 85);
            });
        }

        [Fact]
        public void Unstable_skill_refunds_the_stock_of_about_a_fifth_of_recharging_skill_uses()
        {
            InMatch(() =>
            {
                Pick("UnstableSkillTrait");
                LeaveWaitingArea();
                GenericSkill secondary = Me.skillLocator.secondary, primary = Me.skillLocator.primary;
                Func<GenericSkill, bool> refunded = skill =>
                {
                    // Stock is set to 1 before each use; stock still 1 afterwards means the use
                    // was refunded.
                    skill.stock = 1;
                    Assert.True(skill.ExecuteIfReady());
                    return skill.stock == 1;
                };
                // The secondary refunds about a fifth, 60 of 300 within 40 to 85, while the
                // primary must never refund.
                Assert.InRange(Count(300, () => refunded(secondary)), 40, 85);
                Assert.Equal(0, Count(100, () => refunded(primary)));
            });
        }

        [Fact]
        public void Cut_down_adds_a_twentieth_of_the_targets_health_at_most_every_two_seconds()
        {
            InMatch(() =>
            {
                Pick("CutDownTrait");
                LeaveWaitingArea();
                // The bonus is 5% of the target's full combined health.
                float bonus = Cpu.healthComponent.fullCombinedHealth * 0.05f;
                Assert.Equal(1f + bonus, Lost(Me, Cpu, 1f), 3);
                // A second hit right away gets no bonus; after 2.1 seconds the next one does
                // again.
                Assert.Equal(1f, Lost(Me, Cpu, 1f), 3);
                Arena.RunFor(2.1f);
                Assert.Equal(1f + bonus, Lost(Me, Cpu, 1f), 3);
            });
        }

        // The IL hook cannot rewrite the stand-in's damage code, so the test plays the hook host's part:
        // it applies the trait's manipulator to a body holding the matched call sequence and runs what
        // was woven in where the game would.
        [Fact]
        public void Last_stand_turns_a_fatal_blow_into_one_health_with_immunity_and_a_cooldown_reset_in_the_waiting_area()
        {
            InMatch(() =>
            {
                Trait trait = Pick("LastStandTrait");
                // The trait's IL manipulators sit in the private static TakeDamageProcess field of
                // the hook class; the one whose target is this trait instance is taken.
                var manipulators = (ILContext.Manipulator)typeof(IL.RoR2.HealthComponent).GetField("TakeDamageProcess", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                ILContext.Manipulator manipulator = manipulators.GetInvocationList().Cast<ILContext.Manipulator>().Single(m => m.Target == trait);

                // The host method holds the sequence the manipulator looks for: a call to
                // ServerDamageDealt, then loading this and reading alive.
                ModuleDefinition module = ModuleDefinition.CreateModule("TakeDamageHost", ModuleKind.Dll);
                var method = new MethodDefinition("TakeDamageProcess", Mono.Cecil.MethodAttributes.Public, module.TypeSystem.Void);
                ILProcessor il = method.Body.GetILProcessor();
                il.Append(il.Create(OpCodes.Call, module.ImportReference(typeof(GlobalEventManager).GetMethod("ServerDamageDealt"))));
                il.Append(il.Create(OpCodes.Ldarg_0));
                il.Append(il.Create(OpCodes.Call, module.ImportReference(typeof(HealthComponent).GetProperty("alive").GetMethod)));
                il.Append(il.Create(OpCodes.Ret));
                var context = new ILContext(method);
                manipulator(context);
                // The woven step is the instruction with a delegate operand; it must take a
                // HealthComponent, receive this through the ldarg_0 before it, and run before
                // alive is read.
                int at = context.Instrs.ToList().FindIndex(i => i.Operand is Delegate);
                var woven = Assert.IsType<Action<HealthComponent>>(context.Instrs[at].Operand);
                Assert.Equal(OpCodes.Ldarg_0, context.Instrs[at - 1].OpCode);
                Assert.True(at < context.Instrs.ToList().FindIndex(i => (i.Operand as MethodReference)?.Name == "get_alive"));

                LeaveWaitingArea();
                HealthComponent health = Me.healthComponent;
                float damage = Me.damage;
                // Zero health is treated as a fatal blow; the woven step restores 1 health and
                // grants HiddenInvincibility.
                health.health = 0f;
                woven(health);
                Assert.Equal(1f, health.health);
                Assert.True(Me.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
                Arena.RunFor(0.1f);
                // One step later the player deals a quarter more damage.
                Assert.Equal(damage * 1.25f, Me.damage, 3);

                // A second fatal blow right away is not saved, since the effect is on cooldown.
                health.health = 0f;
                woven(health);
                Assert.Equal(0f, health.health);
                // Health goes back above zero before the body moves to (0, 500, 0) in the waiting
                // area, where the cooldown resets and the next fatal blow is saved again.
                health.health = 50f;
                Me.transform.position = new Vector3(0f, 500f, 0f);
                Arena.RunFor(0.1f);
                health.health = 0f;
                woven(health);
                Assert.Equal(1f, health.health);
            });
        }

        [Fact]
        public void Duelist_deals_more_takes_less_and_earns_a_quarter_more_for_a_duel_win()
        {
            InMatch(() =>
            {
                Pick("DuelistTrait");
                ToDuelStart();
                // With the trait, 10 damage dealt becomes 11.5 and 10 taken becomes 8.5.
                Assert.Equal(11.5f, Lost(Me, Cpu, 10f), 3);
                Assert.Equal(8.5f, Lost(Cpu, Me, 10f), 3);
                WinDuel();
                // The jackpot figure 250 is matched between the angle brackets around it in the
                // chat line.
                Assert.Contains(NewChat, l => l.Contains("Player1 won the Duel and earned Jackpot: $") && l.Contains(">250<"));
            }, lives: 3);
        }

        [Fact]
        public void Reactive_shell_gives_armor_on_every_twentieth_hit_taken()
        {
            InMatch(() =>
            {
                Pick("ReactiveShellTrait");
                LeaveWaitingArea();
                for (int i = 0; i < 19; i++)
                    Hit(Cpu, Me, 0.01f);
                // Nineteen hits give no armor; the twentieth grants ElephantArmorBoost.
                Assert.False(Me.HasBuff(RoR2Content.Buffs.ElephantArmorBoost));
                Hit(Cpu, Me, 0.01f);
                Assert.True(Me.HasBuff(RoR2Content.Buffs.ElephantArmorBoost));
                // The buff is gone 1.6 seconds later.
                Arena.RunFor(1.6f);
                Assert.False(Me.HasBuff(RoR2Content.Buffs.ElephantArmorBoost));
            });
        }
    }
}
