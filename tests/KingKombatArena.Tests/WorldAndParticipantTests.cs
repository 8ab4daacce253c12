/*
 * Tests that starting a stage in the arena game mode builds the arena world, that players and CPUs
 * spawn into the waiting area equipped with the mode's components and HUD, that the waiting area
 * keeps bodies unhurt and blocks skills and equipment, and that leaving a living zone kills a body
 * after a timer. Each test sets up its own match through the Arena helper: rules are configured
 * before the run starts, and the clock is then advanced to reach a given state.
 */
using System.Linq;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using RoR2.CharacterAI;
using StandIn;
using UnityEngine;
using Xunit;

namespace KingKombatArena.Tests
{
    public class WorldAndParticipantTests
    {
        [Fact]
        public void Stage_start_builds_the_arena_world_on_the_forced_stage()
        {
            Arena.OpenCharacterSelect();
            KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = true;
            Arena.Rules.SetupDefault();
            Arena.Rules.aiCount = 1;
            GameHost.StartRun(1, "CommandoBody", 1UL);
            ArtifactDef artifact = ArtifactCatalog.GetArtifactDef(0);
            // The artifact is enabled before the stage starts, so the assertion below shows that
            // stage start turns it off.
            RunArtifactManager.instance.SetArtifactEnabledServer(artifact, true);
            Stage stage = GameHost.StartStage();

            Assert.Equal("golemplains2", stage.sceneDef.cachedName);
            Assert.False(RunArtifactManager.instance.IsArtifactEnabled(artifact));
            Assert.Equal(new Vector3(0f, 500f, 0f), Object.FindObjectOfType<SpectatorTVUI>().transform.root.position);
            Assert.Equal(new Vector3(200f, 200f, 0f), Object.FindObjectOfType<DuelIntroCamera>().transform.root.position);
            // Sixteen distinct pad positions, all at height 198, show that each index gets its own
            // farming pad.
            Vector3[] pads = Enumerable.Range(0, 16).Select(KingKombatArenaMainPlugin.GetFarmingAreaSpawnPosition).ToArray();
            Assert.Equal(16, pads.Distinct().Count());
            Assert.All(pads, p => Assert.Equal(198f, p.y, 3));
            // Seventeen zones are one more than the sixteen pads.
            Assert.Equal(17, Object.FindObjectsOfType<LivingZone>().Length);
            Assert.True(KingKombatArenaMainPlugin.s_spectatorCameraCoverGO.activeSelf);
            Assert.Null(GameObject.Find("FOLIAGE: Rocks"));
            Assert.Null(GameObject.Find("OOBZone"));
            Assert.NotNull(GameObject.Find("TPBackZone"));
            Assert.True(OverrideMusic());
            Assert.IsType<WaitToStartGameModeState>(Arena.CurrentState);
        }

        [Fact]
        public void Players_and_cpus_spawn_in_the_waiting_area_with_money_components_and_hud()
        {
            Arena.StartMatch(cpus: 3, rules: () => Arena.Rules.startingMoney = 150);
            CharacterMaster[] cpus = Arena.Instance.m_currentAICharacterMasters.ToArray();
            Assert.Equal(3, cpus.Length);
            Assert.Equal(Arena.LocalMaster, Arena.Instance.m_currentPlayerCharacterMasters.Single());
            foreach (CharacterMaster master in cpus.Append(Arena.LocalMaster))
            {
                CharacterBody body = master.GetBody();
                Assert.Equal(150u, master.money);
                Assert.True(KingKombatArenaMainPlugin.IsInWaitingArea(body.gameObject), master.name);
                Assert.Equal(TeamIndex.Player, body.teamComponent.teamIndex);
                Assert.NotNull(body.GetComponent<LobbyShopHandler>());
                Assert.NotNull(body.GetComponent<KingKombatArenaComponent>());
                Assert.NotNull(body.GetComponent<BettingHandler>());
                Assert.NotNull(body.GetComponent<TraitHandler>());
            }
            for (int i = 0; i < cpus.Length; i++)
            {
                Assert.Equal($"AI_{i}_SurvivorMonsterMaster", cpus[i].name);
                Assert.Contains(SurvivorCatalog.allSurvivorDefs, s => s.bodyPrefab.name + "(Clone)" == cpus[i].GetBody().name);
                Assert.True(cpus[i].GetComponent<BaseAI>().fullVision);
            }
            // This passes when at least one CPU has a non-default variant in at least one of the
            // four skill slots; a run where every CPU keeps the defaults fails.
            Assert.Contains(cpus.SelectMany(m => Enumerable.Range(0, 4).Select(slot => m.loadout.bodyLoadoutManager.GetSkillVariant(m.GetBody().bodyIndex, slot))), v => v != 0);
            foreach (string element in new[] { "UI_GameModeHUD", "UI_LobbyShop", "UI_Betting", "UI_TraitSelection" })
                Assert.NotNull(UIManager.Get().FindHUDUIElement(element));
        }

        [Fact]
        public void Waiting_area_keeps_bodies_immune_and_healed_without_skills_or_equipment()
        {
            Arena.StartMatch(cpus: 1, rules: () => Arena.Rules.lobbyWaitTimeLimit = 60f);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            Arena.RunFor(0.1f);
            CharacterBody body = Arena.LocalMaster.GetBody();
            HealthComponent health = body.healthComponent;
            // The body must still be at full health after this hit.
            health.TakeDamage(new DamageInfo { damage = 50f, position = body.transform.position });
            Assert.Equal(health.fullHealth, health.health);
            // Health and barrier are forced to off-normal values to show that, within 0.1 s, the
            // waiting area restores full health and clears barrier.
            health.Networkhealth = 1f;
            health.Networkbarrier = 10f;
            Arena.RunFor(0.1f);
            Assert.Equal(health.fullHealth, health.health);
            Assert.Equal(0f, health.barrier);

            GenericSkill skill = body.skillLocator.secondary;
            skill.stock = 0;
            // With a base interval of 4 s, this step is 0.041 s. That refills one charge only when
            // recharge runs about a hundred times faster than normal. In the waiting area it does,
            // yet the skill still cannot execute.
            skill.RunRecharge(skill.baseRechargeInterval / 100f + 0.001f);
            Assert.Equal(1, skill.stock);
            Assert.False(skill.IsReady());
            Assert.False(skill.CanExecute());
            body.inventory.SetEquipmentIndex(EquipmentCatalog.FindEquipmentIndex("Fruit"));
            body.inventory.RestockEquipmentCharges(0, 1);
            Assert.False(body.equipmentSlot.ExecuteIfReady());

            // On a farming pad the same step leaves the stock at zero, so recharge runs at the
            // normal rate there, and both the skill and the equipment work again.
            body.transform.position = KingKombatArenaMainPlugin.GetFarmingAreaSpawnPosition(0);
            skill.stock = 0;
            skill.RunRecharge(skill.baseRechargeInterval / 100f + 0.001f);
            Assert.Equal(0, skill.stock);
            skill.stock = 1;
            Assert.True(skill.CanExecute());
            Assert.True(body.equipmentSlot.ExecuteIfReady());
        }

        [Fact]
        public void A_body_left_outside_a_living_zone_dies_after_five_seconds_unless_it_returns()
        {
            Arena.StartMatch(cpus: 1, rules: () => Arena.Rules.lobbyWaitTimeLimit = 60f);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            CharacterBody body = Arena.LocalMaster.GetBody();
            Vector3 pad = KingKombatArenaMainPlugin.GetFarmingAreaSpawnPosition(0);
            body.transform.position = pad;
            // Standing on a pad must drop the Immune buff within 3 s; otherwise later damage could
            // not kill the body.
            Assert.True(Arena.RunUntil(() => !body.HasBuff(RoR2Content.Buffs.Immune), 3f));

            body.transform.position = pad + new Vector3(0f, 0f, 200f);
            // This is 4 s outside the zone, then 0.5 s back inside. If the return did not reset
            // the timer, the next 4.5 s would make 8.5 s outside and the body would already be
            // dead.
            Arena.RunFor(4f);
            body.transform.position = pad;
            Arena.RunFor(0.5f);
            body.transform.position = pad + new Vector3(0f, 0f, 200f);
            Arena.RunFor(4.5f);
            Assert.True(body.healthComponent.alive);
            // One more second brings the time outside to 5.5 s, past the five-second limit.
            Arena.RunFor(1f);
            Assert.False(body.healthComponent.alive);
        }

        /// <summary>
        /// Reads the private static s_overrideMusic field of MainPlugin through reflection.
        /// GetField returns null when no such field exists, so a renamed field makes this throw
        /// instead of returning false.
        /// </summary>
        internal static bool OverrideMusic() =>
            (bool)typeof(MainPlugin).GetField("s_overrideMusic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
    }
}
