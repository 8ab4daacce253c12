/*
 * Raises the owner's outgoing damage on the server by a fixed fraction for each duel they have
 * won. A hook on HealthComponent.TakeDamage scales the damage of the owner's hits before the
 * original method runs. The win count is read from NetworkedGameModeManager's current participant
 * data on every hit, so the bonus keeps up as wins change.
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

namespace NS_KingKombatArena 
{
    public class WinStreakerTrait : Trait
    {
        
        /// <summary>
        /// Bonus per win; with 3 wins, damage is multiplied by 1.15.
        /// </summary>
        const float m_damageBoostMult = 0.05f;
        public WinStreakerTrait()
        {
            m_displayName = "Win Streaker";
            m_description = $"Increase your damage output by %{KingUtil.MultToPercent(m_damageBoostMult).ToString("n0")} with every duel you win!";
            m_spriteIcon = KingKombatArenaAssets.WinStreakerTraitIcon;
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
                    if (damageInfo.attacker.gameObject == m_characterBody.gameObject)
                    {
                        // Changing damageInfo before orig means the victim's TakeDamage sees the
                        // boosted amount.
                        damageInfo.damage *= 1f + CalculateBonus();
                    }
                }
            }
            orig(self, damageInfo);
        }

        /// <summary>
        /// Returns 0 when there is no body or master, which gives a multiplier of exactly 1.
        /// </summary>
        float CalculateBonus()
        {
            if (m_characterBody != null)
            {
                var master = m_characterBody.master;
                if (master != null)
                {
                    ParticipantData participantData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(master);
                    return m_damageBoostMult * participantData.GetDuelWins();
                }
            }
            return 0f;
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
            // Shows the current total; 4 wins reads +%20.
            return base.GetDynamicDescription() + "\n" + (MainPlugin.ColorText("Current Bonus: ", "#C7B96A") + MainPlugin.ColorText(string.Format("+%{0}", KingUtil.MultToPercent(CalculateBonus()).ToString("n0")), "#03f4fc"));
        }
    }
}
