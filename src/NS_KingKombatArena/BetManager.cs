/*
 * Holds the bets placed on the current duel, pays the ones on the winner and then clears them all.
 * RecalculateBetMultipliers writes each dueling participant's payout multiplier into the shared
 * networked game mode data, and ProcessWinnings later reads the winner's multiplier from there.
 * AddBet takes the stake from the bettor as soon as the bet is placed, so a bet on the loser is
 * simply dropped, with nothing refunded.
 */
using System;
using RoR2;
using UnityEngine;
using NS_KingModUtilities;
using System.Collections.Generic;
using System.Linq;
using static NS_KingKombatArena.KingKombatArenaMainPlugin;

namespace NS_KingKombatArena
{
    public class BetManager
    {
        /// <summary>
        /// Bets of the current round. CanAddBet allows one entry per owner, and ProcessWinnings
        /// empties the list.
        /// </summary>
        private List<Bet> m_currentBets = new List<Bet>();
        /// <summary>
        /// Bonus added to every multiplier on top of the returned stake.
        /// </summary>
        private readonly float m_baseBetWinMult = 0.5f;
        public void RecalculateBetMultipliers()
        {
            // Covers dueling slots 0 and 1. Example: a lose chance of 0.3 gives 1 + 0.5 + 0.3 =
            // 1.8.
            for (int i = 0; i < 2; ++i)
            {
                // The ref local writes the multiplier into the stored participant entry returned
                // by reference.
                ref var participantData = ref NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessDuelingParticipantData(i);
                participantData.betMultiplier = 1.0f + m_baseBetWinMult + participantData.CalculateLoseChance();
            }
        }

        public void AddBet(in Bet newBet)
        {
            if (CanAddBet(newBet))
            {
                m_currentBets.Add(newBet);
                // CanAddBet has checked that money is at least the amount, so this unsigned
                // subtraction cannot wrap below zero.
                newBet.ownerMaster.money -= newBet.amount;
                MainPlugin.DebugWarning("BetManager::AddBet(); owner: " + newBet.ownerMaster.name + " | amount = " + newBet.amount + " | target: " + newBet.targetMaster.name);
            }
            else MainPlugin.DebugWarning("BetManager::AddBet(); owner: " + newBet.ownerMaster.name + " | Failed to Add Bet, not enough money, already bet or is dueling!");
        }

        /// <summary>
        /// A bet passes only when the owner can cover the stake, has no bet in the list yet and is
        /// not dueling. The target is not checked here.
        /// </summary>
        public bool CanAddBet(Bet newBet)
        {
            // check money
            bool hasEnoughMoney = newBet.ownerMaster.money >= newBet.amount;
            
            // check already bet
            bool alreadyBet = m_currentBets.Where(x => x.ownerMaster == newBet.ownerMaster).Count() > 0;
            
            // is en duel? can't bet if so
            bool isDuel = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsCharacterDueling(newBet.ownerMaster);

            // if not, all good
            return (hasEnoughMoney && !alreadyBet && !isDuel);
        }

        /// <summary>
        /// Only bets whose target is winnerMaster are paid, and only to owners still connected and
        /// alive. All other bets are discarded when the list is cleared below.
        /// </summary>
        public void ProcessWinnings(CharacterMaster winnerMaster)
        {
            // look for bets with master with target master
            for (int i = 0; i < m_currentBets.Count; ++i)
            {
                Bet bet = m_currentBets[i];
                if (bet.targetMaster == winnerMaster && bet.ownerMaster != null && bet.targetMaster != null)
                {
                    // get participantData of both
                    ParticipantData ownerData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(bet.ownerMaster);
                    ParticipantData targetData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(bet.targetMaster);

                    // give money as status
                    if (ownerData.IsConnectedAndAlive())
                    {
                        // The payout is the stake times the target's multiplier, rounded, with a
                        // floor of 1. Example: 100 at 1.8 gives 180.
                        uint winningPayout = Convert.ToUInt32(Mathf.RoundToInt(Mathf.Max(1,Mathf.RoundToInt((float)bet.amount * targetData.betMultiplier))));
                        MainPlugin.DebugWarning("BetManager::ProcessWinnings(); " + bet.ownerMaster.name + " has won: " + winningPayout + " | betMult = " + targetData.betMultiplier);

                        MainPlugin.SendChatMessageToAll(ownerData.GetBestMasterName() + " won bet and earned " + Util.GenerateColoredString("$" + winningPayout.ToString("n0"), UnityEngine.Color.yellow));
                        // The full payout is granted first, and the same amount is then given to
                        // GamblerTrait to derive a bonus when the owner has that trait.
                        KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GrantMoney(bet.ownerMaster, winningPayout);

                        // gambler trait
                        if (ownerData.HasTrait("GamblerTrait"))
                            GamblerTrait.GenerateBonusBetMoney(winningPayout, bet.ownerMaster);

                        // spawn fx
                        if (bet.ownerMaster.GetBody() is CharacterBody body)
                        {
                            // The effect and sound only play when the owner has a body.
                            NetworkedGameModeManager.instance.CallCmdSpawnAboveHeadFX(body.gameObject, KingKombatArenaAssets.BetWinningFXGO.name, 5.0f);
                            NetworkedGameModeManager.instance.CallCmdPlaySoundEvent(body.gameObject, KombatArenaSounds.ka_betwin);
                        }
                    }
                }
            }

            // clear all bets
            m_currentBets.Clear();
        }

        /// <summary>
        /// Sums every current stake as an unsigned value, whatever the target.
        /// </summary>
        public uint GetTotalBetPool()
        {
            uint tot = 0;
            foreach (var bet in m_currentBets)
                tot += bet.amount;
            return tot;
        }

        /// <summary>
        /// Sums only the stakes placed on the given target.
        /// </summary>
        public uint GetTotalBetAmount(CharacterMaster targetMaster)
        {
            uint tot = 0;
            foreach (var bet in m_currentBets)
            {
                if(targetMaster == bet.targetMaster)
                    tot += bet.amount;
            }
            return tot;
        }
    }
}
