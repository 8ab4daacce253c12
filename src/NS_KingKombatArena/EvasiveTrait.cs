/*
 * Gives the trait's body a flat chance to reject incoming hits. A server-only hook on
 * HealthComponent.TakeDamage is added on enable and removed on disable. For each hit on the stored
 * body it rolls, plays the rejection effect at the hit position, and marks the damage rejected
 * before the original runs.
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
    public class EvasiveTrait : Trait
    {
        private const float m_dodgeChance = 0.25f;

        public EvasiveTrait()
        {
            m_displayName = "Evasive";
            m_description = $"Gain a %{KingUtil.MultToPercent(m_dodgeChance).ToString("n0")} chance to evade attacks!";
            m_spriteIcon =  KingKombatArenaAssets.EvasiveTraitIcon;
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
            // Random.Range over 0–1 falls below 0.25 about one time in four. There is no attacker
            // check, so damage from any source can be dodged, and this roll does not use luck.
            if (self.body == m_characterBody && Random.Range(0f,1f) < m_dodgeChance)
            {
                EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/DamageRejected"), new EffectData { origin = damageInfo.position }, true);
                // Set before orig so the original TakeDamage sees the flag and treats the hit as
                // rejected.
                damageInfo.rejected = true;
            }
            orig.Invoke(self, damageInfo);
        }

        public override void OnTraitDisabled()
        {
            base.OnTraitDisabled();
            if (NetworkServer.active)
            {
                On.RoR2.HealthComponent.TakeDamage -= HealthComponent_TakeDamage_Hook;
            }
        }
    }
}
