/*
 * Chooses the next duel's NUMBER_OF_DUELISTS combatants by a weighted random draw that favours
 * those who have dueled least. It waits out the lobby timer, then hands the chosen list to a new
 * DuelCombatState. While waiting it skips the timer when only AI remain, plays a pre-duel
 * announcement once under five seconds, and returns to the farming lobby if a chosen duelist is no
 * longer connected and alive. On round start, AI players may bet on the favoured duelist, and
 * every fifth round advances the doppelganger interval.
 */
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using static NS_KingKombatArena.Configuration;
using static NS_KingKombatArena.NetworkedGameModeManager;

namespace NS_KingKombatArena
{
    /// <summary>
    /// This State is when the players are waiting for a Duel
    /// </summary>
    public class LobbyWaitDuelState : LobbyWaitBaseState
    {
        /// <summary>
        /// Each duel fought adds this much to a master's weight, so every extra duel widens the gap
        /// between masters by two.
        /// </summary>
        private const int WEIGHT_MULT = 2;

        /// <summary>
        /// Kept per state instance, so the announcement plays once per lobby entry.
        /// </summary>
        private bool m_hasSaidAnnouncerPreDuel = false;

        public override string GetDisplayName()
        {
            return "Duel Preparation";
        }

        public override bool MustHaveAvailableCombatants()
        {
            return true;
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The base may have ended the match (last one standing); then nothing else runs.
            if (m_parent.GetCurrentState() != this)
                return;

            // After five seconds in this state with only AI left, the timer is zeroed on every
            // update, so the duel starts as soon as preparation succeeds.
            if (m_stateTime > 5f && instance != null && instance.m_currentNetworkedGameModeData.IsOnlyAILeft() )
            {
                MainPlugin.SendChatMessageToAll("Only AI's left, Skipping timer...");
                SetRoundTimer(0f);
            }

            // Fires on the first update with under five seconds left, whether the timer got there
            // by counting down or because a skip set it to three.
            if ( !m_hasSaidAnnouncerPreDuel  &&
                 GetRoundTimer() < 5f )
            {
                instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_preduel);
                m_hasSaidAnnouncerPreDuel = true;
            }

            // Before selection the round list is empty and this check passes. Once duelists are
            // chosen, one of them dying or disconnecting sends everyone back to the farming lobby.
            if ( !AreRoundMastersConnectedAndAlive() )
            {
                MainPlugin.SendChatMessageToAll("One of the duelists has disconnected, Skipping Duel...");
                AccessKombatArenaInstance().ReturnToLobbyWaitFarmingState();
            }
        }

        /// <summary>
        /// Weight grows with duels fought: 0 duels give 1 and 3 duels give 7. A null master gives
        /// 0.
        /// </summary>
        private int CalculateWeight( CharacterMaster characterMaster)
        {
            if (characterMaster != null)
            {
                ParticipantData participantData = instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster);
                return 1 + (participantData.GetDuelTotal() * WEIGHT_MULT);
            }

            return 0;
        }

        /// <summary>
        /// Inverts the weight against the highest one. With duel totals 0, 1 and 3 the weights are
        /// 1, 3 and 7, the reference is 7, and the inverse weights are 7, 5 and 1. The most-dueled
        /// master still keeps a weight of 1.
        /// </summary>
        private int CalculateInverseWeight(CharacterMaster characterMaster, int referenceWeight)
        {
            if (characterMaster != null)
            {
                ParticipantData participantData = instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster);
                return referenceWeight - ( participantData.GetDuelTotal() * WEIGHT_MULT);
            }

            return 0;
        }

        /// <summary>
        /// Starts at 0, so an empty list yields 0.
        /// </summary>
        private int CalculateHighestWeight(in List<CharacterMaster> characterMasters)
        {
            int highestWeight = 0 ;
            for (int i = 0; i < characterMasters.Count; ++i)
            {
                int weight = CalculateWeight(characterMasters[i]);
                if ( weight > highestWeight )
                {
                    highestWeight = weight;
                }
            }

            return highestWeight;
        }

        /// <summary>
        /// Selection runs only while the round list is empty; once it is filled, later calls just
        /// compare its size with NUMBER_OF_DUELISTS.
        /// </summary>
        public override bool PrepareForRound()
        {
            if (m_roundCharacterMasters.Count == 0)
            {
                MainPlugin.DebugLog(nameof(LobbyWaitDuelState) + "::PrepareForRound(); Preparing!");

                List<CharacterMaster> applicableCharacterMasters = GenerateAvailableCharacterMasters();
                List<WeightedMaster> weightedMasters = new List<WeightedMaster>();

                // Computed before a previous duelist is removed, so the reference can come from a
                // master who is not in the draw.
                int highestWeight = CalculateHighestWeight(in applicableCharacterMasters);

                int totalWeight = 0;

                // Remove previous duel results
                if (instance.m_currentNetworkedGameModeData.HasDueledPreviously())
                {
                    CharacterMaster[] previousDuelists = new CharacterMaster[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];
                    for (int i = 0; i < KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS; ++i)
                    {
                        previousDuelists[i] = instance.m_currentNetworkedGameModeData.AccessDuelingParticipantData(i).GetCharacterMaster();
                    }

                    // With at least three candidates, removing one still leaves two or more, and
                    // one of the last duelists is kept out, so the same pairing cannot repeat
                    // straight away. If the chosen one is no longer in the list, Remove changes
                    // nothing.
                    if (applicableCharacterMasters.Count >= 3)
                    {
                        CharacterMaster randomlyRemovedDuelist = previousDuelists[UnityEngine.Random.Range(0, previousDuelists.Length)];
                        MainPlugin.DebugLog("Randomly removing previous duelist: " + MainPlugin.GetBestMasterName(randomlyRemovedDuelist));
                        applicableCharacterMasters.Remove(randomlyRemovedDuelist);
                    }
                }

                // Generate list of WeightedMasters
                for (int i = 0; i < applicableCharacterMasters.Count; ++i)
                {
                    int newWeight = CalculateInverseWeight(applicableCharacterMasters[i], highestWeight);
                    WeightedMaster newWeightedMaster = new WeightedMaster()
                    {
                        characterMaster = applicableCharacterMasters[i],
                        weight = newWeight,
                    };

                    weightedMasters.Add(newWeightedMaster);
                    MainPlugin.DebugLog("newWeightedMaster: name = " + newWeightedMaster.characterMaster.name + " | Weight = " + newWeightedMaster.weight.ToString());
                    totalWeight += newWeight;
                }

                for (int i = 0; i < KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS; ++i)
                {
                    // The integer Range excludes its upper bound, so the value runs from 0 to
                    // totalWeight-1. With weights 7, 5 and 1 (total 13), a value of 9 passes the
                    // first master at 7 and picks the second, where the running sum reaches 12.
                    int randomSelectionValue = UnityEngine.Random.Range(0, totalWeight);
                    int accumulatedWeight = 0;
                    MainPlugin.DebugLog("Finding Master; totalWeightPool = " + totalWeight.ToString() + " | randomSelectionValue = " + randomSelectionValue.ToString());
                    for (int j = 0; j < weightedMasters.Count; ++j)
                    {
                        WeightedMaster weightedMaster = weightedMasters[j];
                        accumulatedWeight += weightedMaster.weight;
                        if (accumulatedWeight > randomSelectionValue)
                        {
                            MainPlugin.DebugWarning("Selected : " + weightedMaster.characterMaster.name + " | accumulatedWeight = " + accumulatedWeight.ToString()); 
                            m_roundCharacterMasters.Add(weightedMaster.characterMaster);
                            // Taking the pick and its weight out of the pool makes the next draw
                            // cover only the remaining masters, so nobody is picked twice.
                            totalWeight -= weightedMaster.weight;
                            weightedMasters.RemoveAt(j);
                            break;
                        }
                        else
                        {
                            MainPlugin.DebugLog("Skipped : " + weightedMaster.characterMaster.name + " | accumulatedWeight = " + accumulatedWeight.ToString());
                        }
                    }
                }
            }

            return m_roundCharacterMasters.Count == KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS;
        }

        /// <summary>
        /// The state change comes first, and AI bets follow in the same call, reading the dueling
        /// participant data at indices 0 and 1.
        /// </summary>
        protected override void OnRoundStart()
        {
            DuelCombatState duelCombatState = m_parent.InstantiateState(typeof(DuelCombatState)) as DuelCombatState;
            duelCombatState.SetRoundCharacterMasters(m_roundCharacterMasters);

            m_parent.GoToState(duelCombatState);
            
            // Generate
            for (int i = 0; i < AccessKombatArenaInstance().m_currentAICharacterMasters.Count; ++i)
            {
                CharacterMaster aiMaster = AccessKombatArenaInstance().m_currentAICharacterMasters[i];
                if (aiMaster != null &&
                    aiMaster.GetBody() != null)
                {
                    // Have money betting code in the same place for the betting HUD to update
                    const uint MIN_MONEY_REQUIRED = 20u;
                    const float BETTING_TIMES_PER_PARTICIPANT = 0.5f;
                    const float NO_PREFERENCE_RATIO = 0.5f;
                    const float MIN_BET_RATIO_BAND = 0.2f;
                    float maxBetRatioBand = BettingHandler.GetMaxBetLimitMult(aiMaster);
                    // An AI needs at least 20 money, and then bets in about half of rounds.
                    if ( aiMaster.money >= MIN_MONEY_REQUIRED && 
                        UnityEngine.Random.Range( 0f, 1f ) < BETTING_TIMES_PER_PARTICIPANT )
                    {
                        BettingHandler aiBettingHandler = aiMaster.GetBody().GetComponent<BettingHandler>();
                        CharacterMaster betPreference = null;

                        ParticipantData participantData0 = instance.m_currentNetworkedGameModeData.GetDuelingParticipantData(0);
                        ParticipantData participantData1 = instance.m_currentNetworkedGameModeData.GetDuelingParticipantData(1);

                        // Bets on the duelist with the higher win chance. On a tie, half the time
                        // it picks one at random and otherwise places no bet.
                        if ( participantData0.CalculateWinChance() > participantData1.CalculateWinChance() )
                        {
                            betPreference = participantData0.GetCharacterMaster();
                        }
                        else if( participantData0.CalculateWinChance() < participantData1.CalculateWinChance())
                        {
                            betPreference = participantData1.GetCharacterMaster();
                        }
                        else
                        {
                            if (UnityEngine.Random.Range(0f, 1f) > NO_PREFERENCE_RATIO)
                            {
                                betPreference = instance.m_currentNetworkedGameModeData.GetDuelingParticipantData(UnityEngine.Random.Range(0, KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS)).GetCharacterMaster();
                            }
                        }

                        if (betPreference != null)
                        {
                            // The integer Range excludes the top, so with 100 money and a maximum
                            // multiplier of 0.5 the bet is 20 to 49.
                            uint betAmount = (uint)UnityEngine.Random.Range(Mathf.RoundToInt((float)aiMaster.money * MIN_BET_RATIO_BAND), Mathf.RoundToInt((float)aiMaster.money * maxBetRatioBand));
                            aiBettingHandler.AddBetServer(betAmount, aiMaster, betPreference);
                        }
                    }
                }
            }

            // Rounds 5, 10, 15 and so on advance the doppelganger interval count.
            if (instance.m_currentNetworkedGameModeData.currentRound % 5 == 0)
            {
                DoppelgangerHandler.IncremenetDoppelgangerIntervalCount();
            }
        }
    }
}
