/*
 * Heals the owning body for a share of each hit it lands. A server-only hook on
 * HealthComponent.TakeDamage sees every hit in the game and picks out the owner's hits by their
 * attacker.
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
// Trait for health per hit

namespace NS_KingKombatArena
{
    public class LifestealTrait : Trait
    {
        /// <summary>
        /// Fraction of a hit's damage returned as health; a 100 damage hit heals 20.
        /// </summary>
        const float m_healthGained = 0.20f;
        public LifestealTrait()
        {
            m_displayName = "Lifestealer";
            m_description = $"Gain health based on %{KingUtil.MultToPercent(m_healthGained).ToString("n0")} of the damage you deal!";
            m_spriteIcon = KingKombatArenaAssets.LifestealerTraitIcon;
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
            if (damageInfo.attacker != null)
            {
                if (m_characterBody != null)
                {
                    // Only hits whose attacker is the owner's game object count, whoever the
                    // victim is.
                    if (damageInfo.attacker.gameObject == m_characterBody.gameObject)
                    {
                        CharacterBody attackerBody = damageInfo.attacker.GetComponent<CharacterBody>();
                        if (attackerBody != null)
                        {
                            // Uses damageInfo.damage as it comes in, before orig runs, so the heal
                            // follows the incoming amount rather than what the victim ends up
                            // losing. nonRegen marks this as healing that is not regeneration.
                            attackerBody.healthComponent.Heal(damageInfo.damage * m_healthGained, damageInfo.procChainMask, nonRegen: true);
                        }
                    }
                }
            }
            // The original method runs on every call, whether or not a heal happened.
            orig(self, damageInfo);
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
