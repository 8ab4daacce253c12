/*
 * Pays a per-round interest bonus to a character master. GenerateInterest works out a tapered rate
 * from the master's current money, announces the amount in chat to every player, and grants it
 * through the current arena instance. The trait keeps no per-body state, so callers invoke the
 * static method directly with the master.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using NS_KingModUtilities;
using HG;

namespace NS_KingKombatArena
{
    public class CapitalistTrait : Trait
    {
        private const float m_interestMult = 0.14f;
        
        const uint INTEREST_THRESHOLD = 1000;
        const float INTEREST_LIMIT_MULT = 0.10f;

        public CapitalistTrait()
        {
            m_displayName = "Capitalist";
            m_description = $"Gain an additional %{KingUtil.MultToPercent(m_interestMult).ToString("n0")} of your money as interest per round!" +"\n" +
                string.Format(MainPlugin.ColorText("less effective from {0}+ money", "#03f4fc"), INTEREST_THRESHOLD);

            m_spriteIcon = KingKombatArenaAssets.CapitalistTraitIcon;
        }

        public static void GenerateInterest(CharacterMaster characterMaster)
        {
            if (characterMaster != null)
            {
                // Fraction of the way from 1000 to 2000 money, clamped to 0–1: it is 0 at 500
                // money, 0.5 at 1500, and 1 at 2000 or more.
                float moneyAfterThreshold = Mathf.Clamp01(((float)characterMaster.money - INTEREST_THRESHOLD) / (INTEREST_THRESHOLD));
                float moneyLimitMult = Mathf.Lerp(1f, INTEREST_LIMIT_MULT,moneyAfterThreshold);

                // The rate tapers linearly from 14% down to 1.4%. At 1500 money it is 0.14*0.55 =
                // 7.7%, so 115.5 rounds to 116. At 2000 money the payout is only 28.
                uint moneyToAdd = (uint)Mathf.RoundToInt((float)characterMaster.money * (m_interestMult * moneyLimitMult));
                MainPlugin.SendChatMessageToAll($"{MainPlugin.GetBestMasterName(characterMaster)} generated ${Util.GenerateColoredString(moneyToAdd.ToString("n0"),ColorCatalog.GetColor(ColorCatalog.ColorIndex.Money))} in interest.");
                KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GrantMoney(characterMaster, moneyToAdd);
            }

        }
    }
}
