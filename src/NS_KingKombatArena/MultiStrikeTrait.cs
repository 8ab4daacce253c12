/*
 * Lets the owner's hits repeat on the server. A hook on HealthComponent.TakeDamage first applies
 * the damage through the original method. Then, for hits by the owner, it makes a luck-affected
 * roll, and on success the hook calls itself with the same arguments. Each repeat rolls again, so
 * successes chain until a roll fails.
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
// Trait for Hit & strike on hit
// 17% chance to strike the enemy again whenever it strikes an enemy

namespace NS_KingKombatArena
{
    public class MultiStrikeTrait : Trait
    {
        const float m_procChance = 0.17f;

        public MultiStrikeTrait()
        {
            m_displayName = "Multi Strike";
            m_description = $"Whenever you deal damage, you have a %{KingUtil.MultToPercent(m_procChance).ToString("n0")} chance to deal it again. (on-hit effects included)" + "\n" + MainPlugin.ColorText("Affected by luck and can proc itself.", "#03f4fc");
            m_spriteIcon = KingKombatArenaAssets.MultiStrikeTraitIcon;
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
            // Damage is applied before the roll, so the first hit always lands once.
            orig(self, damageInfo);

            if (damageInfo.attacker != null)
            {
                if (m_characterBody != null)
                {
                    if (damageInfo.attacker.gameObject == m_characterBody.gameObject)
                    {
                        // CheckRoll takes a percentage, so 0.17 becomes 17; passing the master
                        // lets its luck adjust the roll.
                        if (Util.CheckRoll(KingUtil.MultToPercent(m_procChance), m_characterBody.master))
                        {
                            // Reuses the same DamageInfo, so each repeat carries the same damage
                            // and proc data. At 17%, two repeats in a row happen about 2.9% of the
                            // time.
                            HealthComponent_TakeDamage_Hook(orig, self, damageInfo);
                        }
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
    }
}
