/*
 * Adds a bonus hit, ignoring armor, after damage dealt by the trait's body, limited by a cooldown.
 * The bonus is worth 5% of the target's full combined health. A server-only hook on
 * HealthComponent.TakeDamage lets the original hit land first and then sends the bonus. OnUpdate
 * counts the cooldown down on the server each frame. Enable and disable must be paired so the hook
 * is added and removed once.
 */
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using RoR2;
using RoR2.Skills;
using MonoMod.Cil;
using LogLevel = BepInEx.Logging.LogLevel;
using NS_KingModUtilities;

namespace NS_KingKombatArena
{
    public class CutDownTrait : Trait
    {
        private const float m_healthPercent = 0.05f;
        private const float TIMER_INTERVAL = 2f;
        /// <summary>
        /// Seconds until the bonus can fire again. There is one value per trait instance, so the
        /// cooldown is shared across all targets rather than tracked per enemy.
        /// </summary>
        private float m_currentTimer;

        public CutDownTrait()
        {
            m_displayName = "Cut Down";
            m_description = $"Whenever you deal damage, deal %{KingUtil.MultToPercent(m_healthPercent).ToString("n0")} of the target's max health as bonus damage!" + "\n" + 
                string.Format(MainPlugin.ColorText("Bypasses Armor and can only trigger once every {0} seconds.", "#03f4fc"), TIMER_INTERVAL.ToString("n0"));
            m_spriteIcon = KingKombatArenaAssets.CutDownTraitIcon;
        }

        public override void OnTraitEnabled(CharacterBody characterBody)
        {
            base.OnTraitEnabled(characterBody);
            if (NetworkServer.active)
            {
                On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage_Hook;
            }
        }

        private void HealthComponent_TakeDamage_Hook(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            // Running the original hit first means the bonus always lands after the damage that
            // triggered it, on the same target.
            orig.Invoke(self, damageInfo);

            if (damageInfo.attacker != null && m_characterBody != null)
            {
                if(damageInfo.attacker.gameObject == m_characterBody.gameObject)
                {
                    if(m_currentTimer <= 0f)
                    {
                        // The timer is reset before the bonus is dealt. A hit at t=0 fires the
                        // bonus, and later hits are ignored until OnUpdate has counted the timer
                        // back to 0.
                        m_currentTimer = TIMER_INTERVAL;

                        DamageInfo bonusDamageInfo = new DamageInfo();
                        bonusDamageInfo.attacker = damageInfo.attacker;
                        bonusDamageInfo.crit = false;
                        // Example: a target with 1000 health and 200 shield takes 60 bonus damage.
                        bonusDamageInfo.damage = self.fullCombinedHealth * m_healthPercent;
                        bonusDamageInfo.damageColorIndex = DamageColorIndex.Default;
                        bonusDamageInfo.damageType = DamageType.BypassArmor;
                        bonusDamageInfo.dotIndex = DotController.DotIndex.None;
                        bonusDamageInfo.force = Vector3.zero;
                        bonusDamageInfo.inflictor = damageInfo.inflictor;
                        bonusDamageInfo.position = damageInfo.position;
                        bonusDamageInfo.procChainMask = new ProcChainMask();
                        bonusDamageInfo.procCoefficient = 1f;
                        bonusDamageInfo.rejected = false;
                        // Calling orig rather than self.TakeDamage sends the bonus past this hook,
                        // so the bonus cannot trigger itself again.
                        orig.Invoke(self, bonusDamageInfo);
                    }
                }
            }
        }

        public override void OnTraitDisabled()
        {
            base.OnTraitDisabled();
            if (NetworkServer.active)
            {
                On.RoR2.HealthComponent.TakeDamage -= HealthComponent_TakeDamage_Hook;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (NetworkServer.active)
            {
                m_currentTimer -= Time.deltaTime;
                // Using the value itself as the upper bound only stops the timer at 0, so it never
                // goes negative between triggers.
                m_currentTimer = Mathf.Clamp(m_currentTimer, 0f, m_currentTimer);
            }
        }
    }
}
