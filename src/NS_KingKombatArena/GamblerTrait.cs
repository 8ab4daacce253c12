/*
 * Pays a bet bonus. GenerateBonusBetMoney takes a master's winnings, computes 10% of them rounded
 * to a whole amount, announces it in chat, and grants it through the current arena instance.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using NS_KingModUtilities;

namespace NS_KingKombatArena
{
    public class GamblerTrait : Trait
    {
        public const float BONUS_BET_MULT = 0.10f;
        public GamblerTrait()
        {
            this.m_displayName = "High Roller";
            this.m_description = $"Your bet limit is uncapped and bet profits are increased by %{KingUtil.MultToPercent(BONUS_BET_MULT).ToString("n0")}!";
            this.m_spriteIcon = KingKombatArenaAssets.GamblerTraitIcon;
        }

        public static void GenerateBonusBetMoney(uint winningMoney, CharacterMaster characterMaster)
        {
            // Example: winnings of 1234 give 123.4, which rounds to a bonus of 123.
            uint bonusMoney = (uint)Mathf.RoundToInt((float)winningMoney * BONUS_BET_MULT);
            MainPlugin.SendChatMessageToAll(MainPlugin.GetBestMasterName(characterMaster) + " gained a bonus " + Util.GenerateColoredString("$" + bonusMoney.ToString("n0"), Color.yellow) + " from the bet!");
            KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GrantMoney(characterMaster, bonusMoney);
        }
    }
}
