/*
 * Gives the owner a luck-affected chance to get back what a skill cost each time it executes. A
 * hook on SkillDef.OnExecute runs the original first. For the owner's skills it then refunds
 * consumed stock on stock-based skills. If the body has a KiHandler and the skill is a
 * CharacterModSkillDef, it also refunds the Ki cost. A green restock effect appears when either
 * refund happens. The effect prefab is cloned once for the type, then recoloured and registered by
 * RegisterEffects.
 */
using RoR2;
using MonoMod.Cil;
using Mono.Cecil.Cil;

using RoR2.Orbs;
using UnityEngine.Networking;
using NS_KingModUtilities;
using RoR2.Networking;
using static UnityEngine.UI.GridLayoutGroup;
using RoR2.UI;
using UnityEngine.UI;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using RoR2.Skills;

namespace NS_KingKombatArena
{
    public class UnstableSkillTrait : Trait
    {
        const float m_procChance = 0.20f;
        /// <summary>
        /// Clone of the equipment restock effect, made by the static initializer. RegisterEffects
        /// needs to run before SpawnRefreshFX so the clone is green and registered.
        /// </summary>
        static GameObject s_skillRestockEffectGO = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/EquipmentRestockEffect"), "SkillRestockEffect");
        public UnstableSkillTrait()
        {
            m_displayName = "Unstable Skills";
            m_description = $"Whenever you use a skill, you have a %{KingUtil.MultToPercent(m_procChance).ToString("n0")} chance to gain the stocks consumed back." + "\n" + MainPlugin.ColorText("Affected by luck.", "#03f4fc");
            m_spriteIcon = KingKombatArenaAssets.UnstableSkillsTraitIcon;
        }

        public override void OnTraitEnabled(CharacterBody characterBody)
        {
            base.OnTraitEnabled(characterBody);

            // Unlike the damage traits, this hook is added without a NetworkServer.active check.
            On.RoR2.Skills.SkillDef.OnExecute += SkillDef_OnExecute_Hook;
        }
        private void SkillDef_OnExecute_Hook(On.RoR2.Skills.SkillDef.orig_OnExecute orig, RoR2.Skills.SkillDef self, GenericSkill skillSlot)
        {
            // The original runs first, so the stock has already been spent before any refund.
            orig(self, skillSlot);

            if (skillSlot.characterBody != null)
            {
                if (m_characterBody != null)
                {
                    if (skillSlot.characterBody == m_characterBody)
                    {
                        if (Util.CheckRoll(KingUtil.MultToPercent(m_procChance), m_characterBody.master))
                        {
                            bool shouldSpawnFX = false;
                            // Only skills that consume and require stock and have a recharge time
                            // get stock back. For example, a skill with stockToConsume 1 goes from
                            // 0 back to 1 stock.
                            if (self.stockToConsume > 0 && self.requiredStock > 0 && self.baseRechargeInterval > 0f)
                            {
                                shouldSpawnFX = true;

                                skillSlot.stock += self.stockToConsume;
                            }

                            KiHandler kiHandler = m_characterBody.GetComponent<KiHandler>();
                            if (kiHandler != null)
                            {
                                CharacterModSkillDef kiSkillDef = self as CharacterModSkillDef;
                                if (kiSkillDef != null)
                                {
                                    shouldSpawnFX = true;
                                    // Refunds the full Ki cost, base plus a percent of max. Base
                                    // 10, percent 0.1 and max 100 returns 20 Ki.
                                    kiHandler.AddCurrentKi(kiSkillDef.BaseKiCostToExecute + kiSkillDef.PercentKiCostToExecute * kiHandler.GetMaxKi());
                                }
                            }

                            // No effect is shown when the roll succeeds but nothing was refunded.
                            if (shouldSpawnFX)
                            {
                                SpawnRefreshFX();
                            }
                        }
                    }
                }
            }
        }
        private void SpawnRefreshFX()
        {
            var effectData = new EffectData()
            {
                origin = m_characterBody.corePosition
            };
            effectData.SetNetworkedObjectReference(m_characterBody.gameObject);
            EffectManager.SpawnEffect(s_skillRestockEffectGO, effectData, transmit: true);
        }
        public override void OnTraitDisabled()
        {
            base.OnTraitDisabled();

            On.RoR2.Skills.SkillDef.OnExecute -= SkillDef_OnExecute_Hook;
        }
        public static void RegisterEffects()
        {
            var particles = s_skillRestockEffectGO.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                var main = particle.main;
                // ParticleSystem.main is a struct, but setting values through it changes the
                // particle system itself, so the recolour sticks.
                main.startColor = Color.green;
            }
            MainPlugin.RegisterEffectPrefab(ref s_skillRestockEffectGO, true, true, -1f);
        }
    }
}
