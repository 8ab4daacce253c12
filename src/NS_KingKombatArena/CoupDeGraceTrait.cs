/*
 * Turns hits from the trait's own body into critical hits with extra damage when the target's
 * combined health is under a quarter. Enabling subscribes an instance hook on
 * HealthComponent.TakeDamage on the server only, and disabling removes that same hook. Each
 * enabled instance picks out its own hits by comparing the attacker to its stored body.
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
    public class CoupDeGraceTrait : Trait
    {
        private const float m_healthThreshold = 0.25f;
        private const float m_critDamageBoost = 0.5f;

        public CoupDeGraceTrait()
        {
            m_displayName = "Final Strike";
            m_description = $"When dealing damage, if the target is below %{KingUtil.MultToPercent(m_healthThreshold).ToString("n0")} health, it's a critical hit and deals an additional %{KingUtil.MultToPercent(m_critDamageBoost).ToString("n0")} damage!";
            m_spriteIcon = KingKombatArenaAssets.CoupDeGraceTraitIcon;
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
            if(damageInfo.attacker != null && self != null && m_characterBody != null)
            {
                // The health fraction is read before orig applies this hit. A target at 30% that
                // this hit drops to 10% gets no bonus; only its next hit does.
                if(damageInfo.attacker.gameObject == m_characterBody.gameObject && self.combinedHealthFraction < m_healthThreshold)
                {
                    damageInfo.damage *= 1.5f;
                    damageInfo.crit = true;
                }
            }
            // Orig runs on every path, so damage that doesn't match passes through unchanged.
            orig.Invoke(self, damageInfo);
        }

        public override void OnTraitDisabled()
        {
            base.OnTraitDisabled();
            if (NetworkServer.active)
            {
                // Must mirror the server-only subscription in OnTraitEnabled. Removing this
                // instance's method group detaches exactly this trait's hook.
                On.RoR2.HealthComponent.TakeDamage -= HealthComponent_TakeDamage_Hook;
            }
        }
    }
}
