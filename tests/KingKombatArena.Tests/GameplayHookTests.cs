/*
 * Drives one-CPU matches through the Arena harness and checks the damage, heal, stun and stat
 * rules the mode applies during farming and duels. The helpers below start a match with a short
 * lobby wait, move it into farming or a duel by killing every monster, and measure a hit by the
 * drop in combined health. The duel tests use reflection to count the duel state's delegates on
 * two IL hook events. This shows the hooks are attached while the duel is live and removed once it
 * ends or the run ends. Tests that change config values restore them in finally, and Dispose
 * leaves any running duel before the next test starts.
 */
using System;
using System.Linq;
using NS_KingKombatArena;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using Xunit;
using ShockZone = EntityStates.CaptainSupplyDrop.ShockZoneMainState;

namespace KingKombatArena.Tests
{
    public class GameplayHookTests : System.IDisposable
    {
        // Leaves a duel through its own exit, so the next test ending the run cannot strand the duel's hooks.
        public void Dispose()
        {
            if (Arena.CurrentState is DuelCombatState)
                Arena.Instance.ReturnToLobbyWaitFarmingState();
        }

        /// <summary>
        /// The local player's body. It is null while the player is dead, which is why the
        /// peace-round test polls for a non-null body.
        /// </summary>
        static CharacterBody Me => Arena.LocalMaster.GetBody();
        /// <summary>
        /// Every test here starts with exactly one CPU, so index 0 is the only opponent.
        /// </summary>
        static CharacterBody Cpu => Arena.Instance.m_currentAICharacterMasters[0].GetBody();
        /// <summary>
        /// Bodies of every monster-team master, copied into an array so callers can hit them while
        /// the master list changes as they die.
        /// </summary>
        static CharacterBody[] Monsters => CharacterMaster.readOnlyInstancesList.Where(m => m.teamIndex == TeamIndex.Monster).Select(m => m.GetBody()).ToArray();
        static BuffDef PvpStun => KingKombatArenaMainPlugin.s_pvpStunBuffDef;
        /// <summary>
        /// Creates a bare object whose state machine enters the shock-zone state. The tests read
        /// the static ShockZone.shockFrequency right after a placement to see the duel's effect on
        /// it.
        /// </summary>
        static void PlaceShockZone() => new GameObject("ShockZone").AddComponent<EntityStateMachine>().SetState(new ShockZone());

        // The player takes a trait that changes no damage, so the hits below show the mode's rules alone.
        static void Start(Action rules = null)
        {
            // The lobby wait is cut to 5 s so the match reaches farming quickly. The caller's
            // rules run after it, so they can override that value.
            Arena.StartMatch(cpus: 1, rules: () => { Arena.Rules.lobbyWaitTimeLimit = 5f; rules?.Invoke(); });
            // Arena.Describe() is the failure message, so a timeout reports the state the match
            // was stuck in.
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            Me.GetComponent<TraitHandler>().CallCmdSetTrait(TraitBank.FindTraitIndex("CapitalistTrait"));
        }

        /// <summary>
        /// Moves to farming, then kills every monster with a 1e7 hit from the player, and waits up
        /// to 10 s for the duel state.
        /// </summary>
        static DuelCombatState ToDuel()
        {
            Arena.ToFarming();
            foreach (CharacterBody m in Monsters)
                Lost(m, Me, 1e7f);
            Assert.True(Arena.RunUntilState<DuelCombatState>(10f), Arena.Describe());
            return (DuelCombatState)Arena.CurrentState;
        }

        /// <summary>
        /// Applies one hit and returns how much combined health it removed, so 0 means the mode
        /// blocked it. BypassArmor is always added so armor can't scale the result: a 10-damage hit
        /// that lands reads back as 10.
        /// </summary>
        static float Lost(CharacterBody victim, CharacterBody by, float damage = 10f, DamageType type = default)
        {
            float before = victim.healthComponent.combinedHealth;
            victim.healthComponent.TakeDamage(new DamageInfo { damage = damage, attacker = by.gameObject, position = victim.transform.position, damageType = type | DamageType.BypassArmor });
            return before - victim.healthComponent.combinedHealth;
        }

        /// <summary>
        /// Reads the private static backing field of a hook event and counts the delegates whose
        /// target is this duel instance. A field with no subscribers is null and counts as 0.
        /// </summary>
        static int DuelHooks(DuelCombatState duel, Type events, string name) => ((Delegate)events.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))?
            .GetInvocationList().Count(d => d.Target == duel) ?? 0;
        /// <summary>
        /// Total across the two IL events the duel patches. The tests expect 4 while a duel is live
        /// and 0 once it is over.
        /// </summary>
        static int DuelHooks(DuelCombatState duel) => DuelHooks(duel, typeof(IL.RoR2.HealthComponent), "TakeDamageProcess") + DuelHooks(duel, typeof(IL.RoR2.SetStateOnHurt), "OnTakeDamageServer");

        [Fact]
        public void While_farming_only_the_owner_hurts_its_monsters_nobody_hurts_a_teammate_a_fellow_monster_or_itself_and_monsters_drop_a_cloaked_target()
        {
            Start();
            Arena.ToFarming();
            // Runs 3.1 s into farming so at least two monsters exist before the list is indexed at
            // 0 and 1.
            Arena.RunFor(3.1f);
            CharacterBody monster = Monsters[0], other = Monsters[1];
            // The CPU, a fellow monster and the monster itself all deal nothing. The player's hit
            // is the only one that lands.
            Assert.Equal(0f, Lost(monster, Cpu));
            Assert.Equal(0f, Lost(monster, other));
            Assert.Equal(0f, Lost(monster, monster));
            // The player can't be hurt by the CPU or by itself, but a monster's 10-damage hit
            // lands in full.
            Assert.Equal(0f, Lost(Me, Cpu));
            Assert.Equal(0f, Lost(Me, Me));
            Assert.True(Lost(monster, Me) > 0f);
            Assert.Equal(10f, Lost(Me, monster), 3);

            // The AI is pointed at the player by hand and the player is then cloaked. A tenth of a
            // second later the AI must have dropped its target.
            BaseAI ai = other.master.GetComponent<BaseAI>();
            ai.currentEnemy.gameObject = Me.gameObject;
            Me.AddBuff(RoR2Content.Buffs.Cloak);
            Arena.RunFor(0.1f);
            Assert.Null(ai.currentEnemy.gameObject);
        }

        [Fact]
        public void In_a_duel_stuns_and_shocks_become_a_pvp_stun_that_blocks_skills_heals_follow_the_multiplier_and_the_duel_hooks_come_off_after()
        {
            // Loads the plugin before the config entries are read, so their current values can be
            // saved and restored.
            Arena.Load();
            float healing = Configuration.HealingMultDuringDuels.Value;
            bool stuns = Configuration.EnableStunsAndShocksDuringDuels.Value;
            try
            {
                // Healing at half rate and stuns enabled, so both duel rules can be observed. Both
                // values are restored in finally.
                Configuration.HealingMultDuringDuels.Value = 0.5f;
                Configuration.EnableStunsAndShocksDuringDuels.Value = true;
                Start();
                // Baseline read before any duel, so later asserts compare against the untouched
                // frequency.
                float shockFrequency = ShockZone.shockFrequency;
                Arena.ToFarming();
                foreach (CharacterBody m in Monsters)
                    Lost(m, Me, 1e7f);
                Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(10f), Arena.Describe());
                // A shock zone placed before the duel is cleared as it begins, and one placed in it
                // shocks twice as often until the duel's end clears it.
                PlaceShockZone();
                Assert.True(Arena.RunUntilState<DuelCombatState>(10f), Arena.Describe());
                DuelCombatState duel = (DuelCombatState)Arena.CurrentState;
                // The hook count is checked only after the intro has ended and one more short tick
                // has passed.
                Assert.True(Arena.RunUntil(duel.CanAIPlayersBeActive, 8f));
                Arena.RunFor(0.1f);
                Assert.Equal(4, DuelHooks(duel));
                Assert.Equal(shockFrequency, ShockZone.shockFrequency);
                PlaceShockZone();
                // A zone placed during the duel halves the static frequency.
                Assert.Equal(shockFrequency / 2f, ShockZone.shockFrequency);

                // Takes 50 health off, then heals 20. With the 0.5 multiplier only 10 is restored,
                // and Heal returns that amount.
                Me.healthComponent.health -= 50f;
                Assert.Equal(10f, Me.healthComponent.Heal(20f, default), 3);

                GenericSkill primary = Me.skillLocator.primary;
                Assert.True(primary.CanExecute());
                // Turns off the body's ordinary stun, yet a Stun1s hit must still give the pvp
                // stun buff, and the body's state must not become StunState.
                Me.GetComponent<SetStateOnHurt>().canBeStunned = false;
                Lost(Me, Cpu, 1f, DamageType.Stun1s);
                // The CPU is shocked directly, so the shock path is covered as well as the stun
                // damage type.
                Cpu.GetComponent<SetStateOnHurt>().SetShock(1f);
                Assert.True(Me.HasBuff(PvpStun) && Cpu.HasBuff(PvpStun));
                Assert.IsNotType<EntityStates.StunState>(Me.GetComponent<EntityStateMachine>().state);
                // The pvp stun blocks the primary skill. After 1.1 s the buff is gone and the
                // skill can be used again.
                Assert.False(primary.CanExecute());
                Arena.RunFor(1.1f);
                Assert.False(Me.HasBuff(PvpStun));
                Assert.True(primary.CanExecute());

                // Killing the CPU ends the duel. Once the state has moved on, the duel's hooks
                // must be gone and heals must be back to full: 50 off, 20 healed, 20 restored.
                Cpu.healthComponent.Suicide();
                Assert.True(Arena.RunUntil(() => !(Arena.CurrentState is DuelCombatState), 4f), Arena.Describe());
                Assert.Equal(0, DuelHooks(duel));
                // One more tick lets the shock frequency return to its baseline before it is read.
                Arena.RunFor(0.1f);
                Assert.Equal(shockFrequency, ShockZone.shockFrequency);
                Me.healthComponent.health -= 50f;
                Assert.Equal(20f, Me.healthComponent.Heal(20f, default), 3);
            }
            finally
            {
                // Restores the saved config values even if an assert failed.
                Configuration.HealingMultDuringDuels.Value = healing;
                Configuration.EnableStunsAndShocksDuringDuels.Value = stuns;
            }
        }

        [Fact]
        public void Ending_the_run_mid_duel_takes_the_duel_rules_off()
        {
            Start();
            DuelCombatState duel = ToDuel();
            Assert.Equal(4, DuelHooks(duel));
            Arena.EndRun();
            // Counted straight after EndRun, before any cleanup, so the assert reflects what
            // ending the run left behind.
            int left = DuelHooks(duel);
            // Any hooks still attached are removed by invoking the private DisableHooks through
            // reflection before the assert runs. This keeps a failing run from leaving duel hooks
            // in place for later tests.
            if (left > 0)
                typeof(DuelCombatState).GetMethod("DisableHooks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(duel, null);
            Assert.Equal(0, left);
        }

        [Fact]
        public void Cpu_difficulty_raises_cpu_stats_farming_difficulty_raises_monster_health_and_the_ambient_level_follows_the_player_team()
        {
            // hardAIMult 0.5 should scale the CPU's health, armor and regen by 1.5. Farming
            // difficulty 2 should double each monster's base health.
            Start(() => { Arena.Rules.hardAIMult = 0.5f; Arena.Rules.farmingDifficulty = 2; });
            // The rules reach the networked copy on the first update, after the first bodies started; a respawned body reads them.
            Cpu.master.Respawn(Cpu.footPosition, Quaternion.identity);
            Arena.RunFor(0.1f);
            CharacterBody cpuPrefab = Cpu.master.bodyPrefab.GetComponent<CharacterBody>(), myPrefab = Me.master.bodyPrefab.GetComponent<CharacterBody>();
            // Each CPU stat is compared with its body prefab's value times 1.5.
            Assert.Equal((cpuPrefab.baseMaxHealth * 1.5f, cpuPrefab.baseArmor * 1.5f, cpuPrefab.baseRegen * 1.5f), (Cpu.baseMaxHealth, Cpu.baseArmor, Cpu.baseRegen));
            Assert.Equal((myPrefab.baseMaxHealth, myPrefab.baseDamage * 1.16f), (Me.baseMaxHealth, Me.baseDamage));

            Arena.ToFarming();
            CharacterBody monster = Monsters[0];
            // The first monster's base health is twice its prefab's, to three decimals.
            Assert.Equal(monster.master.bodyPrefab.GetComponent<CharacterBody>().baseMaxHealth * 2f, monster.baseMaxHealth, 3);
            foreach (CharacterBody m in Monsters)
                Lost(m, Me, 1e7f);
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(5f), Arena.Describe());
            Arena.RunFor(0.1f);
            // After one farming round the player team is at level 2. The ambient level follows it
            // while the difficulty coefficient stays at 1.
            Assert.Equal(2u, TeamManager.instance.GetTeamLevel(TeamIndex.Player));
            Assert.Equal((2f, 1f), (Run.instance.ambientLevel, Run.instance.difficultyCoefficient));
        }

        [Fact]
        public void Duel_cpu_is_held_through_the_intro_with_equipment_locked_then_locks_onto_its_opponent_and_moves()
        {
            Start();
            DuelCombatState duel = ToDuel();
            Arena.RunFor(0.1f);
            BaseAI ai = Cpu.master.GetComponent<BaseAI>();
            // During the intro the CPU's AI is disabled.
            Assert.False(ai.enabled);
            // Gives the player the first equipment in the run's drop list, converted from its
            // pickup index. The next line shows it can't be fired during the intro.
            Me.inventory.SetEquipmentIndex(PickupCatalog.GetPickupDef(Run.instance.availableEquipmentDropList[0]).equipmentIndex);
            Assert.False(Me.equipmentSlot.ExecuteIfReady());

            Assert.True(Arena.RunUntil(duel.CanAIPlayersBeActive, 8f));
            Arena.RunFor(0.5f);
            // Half a second after the intro the AI is enabled, has the player as its enemy and has
            // a non-zero move vector.
            Assert.True(ai.enabled);
            Assert.Same(Me.gameObject, ai.currentEnemy.gameObject);
            Assert.NotEqual(Vector3.zero, Cpu.inputBank.moveVector);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void Dying_in_a_peace_round_gives_the_extra_life_back_and_the_respawn_is_in_the_waiting_area(int peaceRounds)
        {
            // Two lives, so the first death is not final. The theory runs with 0 and 1 peace
            // rounds.
            Start(() => { Arena.Rules.lifeCount = 2; Arena.Rules.peaceRounds = peaceRounds; });
            Arena.ToFarming();
            CharacterMaster me = Arena.LocalMaster;
            Me.healthComponent.Suicide();
            // Straight after the death, the extra-life count equals peaceRounds. With one peace
            // round the spent life is returned (count 1); with none it stays spent (count 0).
            Assert.Equal(peaceRounds, me.inventory.GetItemCount(RoR2Content.Items.ExtraLife));
            // Polls until a living body exists again, because Me is null while the player is dead.
            Assert.True(Arena.RunUntil(() => Me != null && Me.healthComponent.alive, 10f), Arena.Describe());
            Assert.True(KingKombatArenaMainPlugin.IsInWaitingArea(Me.gameObject));
        }
    }
}
