/*
 * Turns the master's money into a damage bonus, adding 4% for each full 50 gold. OnTraitEnabled
 * caches the body's BonusStatHandler. On the instance with authority over the body, OnUpdate
 * builds a named damage bundle every frame from the current money and passes it to that handler,
 * so the bonus follows money changes. GetDynamicDescription reuses the same calculation to show
 * the current figure.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using NS_KingModUtilities;

namespace NS_KingKombatArena
{
    public class HeartOfMidasTrait : Trait
    {
        private const float DAMAGE_MULT_INCREASE_PER_GOLD_AMOUNT = 0.04f;
        private const float GOLD_AMOUNT = 50;
        /// <summary>
        /// Fixed name used for the bundle sent every frame.
        /// </summary>
        private const string m_bsbName = "HeartOfMidasTraitBSB";
        private BonusStatHandler m_bonusStatHandler;
        public HeartOfMidasTrait()
        {
            this.m_displayName = "Golden Blade";
            this.m_description = $"Grants +%{KingUtil.MultToPercent(DAMAGE_MULT_INCREASE_PER_GOLD_AMOUNT).ToString("n0")} bonus damage for every {GOLD_AMOUNT.ToString("n0")} gold!";
            this.m_spriteIcon = KingKombatArenaAssets.HeartOfMidasTraitIcon;
        }

        public override void OnTraitEnabled(CharacterBody characterBody)
        {
            base.OnTraitEnabled(characterBody);
            // Set up bonus stat
            m_bonusStatHandler = m_characterBody.GetComponent<BonusStatHandler>();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_characterBody.hasAuthority)
            {
                if (m_characterBody.master != null)
                {
                    // A new bundle carrying only the damage stat is built from scratch each frame
                    // under the fixed name.
                    BonusStatBundle bonusStatBundle = new BonusStatBundle(m_bsbName, null, 0f);
                    BonusStat bonusStat = new BonusStat("damage", 0f, CalculateDamageBoost());
                    bonusStatBundle.AddBonusStat(ref bonusStat);
                    m_bonusStatHandler.AddBonusStatBundle(bonusStatBundle);
                }
            }
        }

        private float CalculateDamageBoost()
        {
            float damageBoost = 0f; 
            if(m_characterBody != null)
            {
                CharacterMaster master = m_characterBody.master;
                if(master != null)
                {
                    // Every GOLD_AMOUNT gold you have gives you a DAMAGE_MULT_INCREASE_PER_GOLD_AMOUNT buff to damage.
                    damageBoost = DAMAGE_MULT_INCREASE_PER_GOLD_AMOUNT * Mathf.FloorToInt(master.money / GOLD_AMOUNT);
                }
            }
            // Stays 0 when there is no body or no master.
            return damageBoost;
        }

        public override string GetDynamicDescription()
        {
            return base.GetDynamicDescription()+"\n"+"Current Damage Increase: " + Util.GenerateColoredString($"+%{KingUtil.MultToPercent(CalculateDamageBoost()).ToString("n0")}",ColorCatalog.GetColor(ColorCatalog.ColorIndex.Money));
        }
    }
}
