/*
 * Scales damage dealt and taken by the trait's body through a server-only hook on
 * HealthComponent.TakeDamage, added on enable and removed on disable. Before the original method
 * runs, outgoing damage from the stored body is multiplied up and incoming damage to it is
 * multiplied down. The public money multiplier is not read here; it is exposed for other code.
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
    public class DuelistTrait : Trait
    {
        private const float m_damageReductionMult = 0.85f;
        private const float m_damageDealtMult    = 1.15f;
        public  const float DUEL_MONEY_WIN_MULT  = 1.25f;

        public DuelistTrait()
        {
            m_displayName = "Duelist";
            m_description = $"Deal %" + MainPlugin.ColorText(KingUtil.MultToPercent(m_damageDealtMult - 1f).ToString("n0"),"#FFFFFF")
                + $" more damage and take %" + MainPlugin.ColorText(KingUtil.MultToPercent(1f - m_damageReductionMult).ToString("n0"), "#FFFFFF") + $" less damage during duels!" +
                $"\n\n" + $"Increases gold gained from winning duels by %" + MainPlugin.ColorText(KingUtil.MultToPercent(DUEL_MONEY_WIN_MULT - 1f).ToString("n0"), "#FFFFFF");
            m_spriteIcon = KingKombatArenaAssets.DuelistTraitIcon;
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
            if (damageInfo.attacker != null && m_characterBody != null)
            {
                // The two checks are independent, so damage the body deals to itself gets both
                // factors: 100 becomes 100*1.15*0.85 = 97.75.
                if (damageInfo.attacker.gameObject == m_characterBody.gameObject)
                {
                    // 100 damage dealt becomes 115; 100 damage taken becomes 85 below.
                    damageInfo.damage *= m_damageDealtMult;
                }

                if(self.body == m_characterBody)
                {
                    damageInfo.damage *= m_damageReductionMult;
                }
            }
            // The scaling is applied to damageInfo before orig, so the game's own damage handling
            // then works on the scaled amount.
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
