/*
 * Counts the damage instances the owner takes on the server. Every NUM_HITS_THRESHOLD hits, the
 * owner gets a short ElephantArmorBoost. The hook on HealthComponent.TakeDamage counts before
 * calling the original method, and the dynamic description shows the running count.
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
// Trait for armor build up when taking damage

namespace NS_KingKombatArena
{
    public class ReactiveShellTrait : Trait
    {
        const int NUM_HITS_THRESHOLD = 20;
        const float BUFF_DURATION = 1.5f;

        /// <summary>
        /// Hits counted since the last buff; it runs from 0 to 19 between buffs. OnTraitEnabled and
        /// OnTraitDisabled do not reset it.
        /// </summary>
        int m_currentHits = 0;

        public ReactiveShellTrait()
        {
            m_displayName = "Reactive Shell";
            m_description = $"After receiving {NUM_HITS_THRESHOLD.ToString("n0")} instances of damage, you gain an armor buff for {BUFF_DURATION.ToString("n1")} seconds!";
            m_spriteIcon = KingKombatArenaAssets.ReactiveShellTraitIcon;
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
            // Damage whose attacker is null is not counted.
            if (damageInfo.attacker != null)
            {
                if (m_characterBody != null)
                {
                    if (self.body == m_characterBody)
                    {
                        m_currentHits++;
                        // The 20th hit resets the count to 0 and adds the buff. Hits taken while
                        // the buff is active still count toward the next one.
                        if (m_currentHits >= NUM_HITS_THRESHOLD)
                        {
                            m_currentHits = 0;

                            // The buff is added before orig runs for the hit that triggered it.
                            m_characterBody.AddTimedBuff(RoR2Content.Buffs.ElephantArmorBoost, BUFF_DURATION);
                        }
                    }
                }
            }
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

        public override string GetDynamicDescription()
        {
            return base.GetDynamicDescription() + "\n" + (MainPlugin.ColorText("Current Stacks: ", "#C7B96A") + MainPlugin.ColorText(string.Format("{0}", m_currentHits.ToString("n0")), "#03f4fc"));
        }
    }
}
