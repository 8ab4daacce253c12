/*
 * Heals the owner on the server once every HEALTH_INTERVAL for a fixed fraction of max health.
 * OnUpdate drives this with a countdown timer.
 */
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using KinematicCharacterController;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using NS_KingModUtilities;
using RoR2.Audio;
using RoR2.Networking;
using RoR2.UI;
using UnityEngine.UI;
using RoR2.Orbs;
using RoR2.Projectile;
// Trait for health regen
// Heal (1% of max hp) every second

namespace NS_KingKombatArena
{
    public class RegenerativeTrait : Trait
    {
        const float HEAL_MULT_PER_SECOND = 0.01f;

        const float HEALTH_INTERVAL = 1f;
        /// <summary>
        /// Seconds until the next heal; starting at 0 makes the first update heal at once.
        /// </summary>
        float m_timer = 0f;

        public RegenerativeTrait()
        {
            m_displayName = "Regenerative";
            m_description = $"Heal %{KingUtil.MultToPercent(HEAL_MULT_PER_SECOND).ToString("n0")} of your max health every second!";
            m_spriteIcon = KingKombatArenaAssets.RegenerativeTraitIcon;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (NetworkServer.active)
            {
                if (m_timer <= 0f)
                {
                    // The amount follows current max health; 500 max health heals 5.
                    m_characterBody.healthComponent.Heal(GetHealingValue(), default(ProcChainMask), false);

                    m_timer = HEALTH_INTERVAL;
                }

                m_timer -= Time.deltaTime;
                // Only a floor at zero: a frame longer than the time left leaves the timer at 0,
                // so the next update heals.
                m_timer = Mathf.Clamp(m_timer, 0f, m_timer);
            }
        }

        float GetHealingValue()
        {
            return m_characterBody.maxHealth * HEAL_MULT_PER_SECOND;
        }
        public override string GetDynamicDescription()
        {
            return base.GetDynamicDescription() + "\n" + $"Regenerating +{MainPlugin.ColorText(GetHealingValue().ToString("n1"), "#00FF00")} health per second";
        }
    }
}
