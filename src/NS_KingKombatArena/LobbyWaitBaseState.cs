/*
 * Lobby phase between rounds. It counts down the rules' lobby wait time with AI idle, lets AI
 * players shop, puts everyone on one team, and on each update asks the subclass to prepare the
 * next round. Once preparation succeeds and the timer runs out, the subclass's OnRoundStart takes
 * over; skip votes from humans can cut the timer to three seconds. A last-one-standing check runs
 * first on every update and ends the game when it succeeds.
 */
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
    public abstract class LobbyWaitBaseState : KombatArenaBaseState
    {
        /// <summary>
        /// Available masters captured once in OnEnter; only the AI purchasing step reads them.
        /// </summary>
        protected List<CharacterMaster> m_availableCharacterMasters = new List<CharacterMaster>();

        public abstract bool MustHaveAvailableCombatants();
        public abstract bool PrepareForRound();
        protected abstract void OnRoundStart();

        protected override float GetMaxRoundTime()
        {
            return AccessKombatArenaInstance().GetKombatArenaRules().lobbyWaitTimeLimit;
        }

        public override bool CanRequestSkip()
        {
            return true;
        }

        public override bool CanAIPlayersBeActive()
        {
            return false;
        }

        /// <summary>
        /// Masters with no player controller count as AI. Each one whose body carries a
        /// LobbyShopHandler gets one purchase attempt per lobby entry.
        /// </summary>
        private void TriggerPurchasingForAI()
        {
            foreach (CharacterMaster characterMaster in m_availableCharacterMasters)
            {
                if (characterMaster.playerCharacterMasterController == null)
                {
                    CharacterBody body = characterMaster.GetBody();
                    if (body != null)
                    {
                        LobbyShopHandler lobbyShopHandler = body.GetComponent<LobbyShopHandler>();
                        if (lobbyShopHandler != null)
                        {
                            lobbyShopHandler.AttemptPurchaseAI();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after base.OnEnter, so the availability list and team changes work on a state whose
        /// timer and master snapshot are already set.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            m_availableCharacterMasters = GenerateAvailableCharacterMasters();
            TriggerPurchasingForAI();
            UpdateTeamIndexes();

            NetworkedGameModeManager.instance.CallCmdSetCurrentMusic(KombatArenaSounds.ka_lobby_music_loop);
            NetworkedGameModeManager.instance.RebuildParticipantDatas(false);
        }

        /// <summary>
        /// Every current master, and its body if one is spawned, is put on the same team.
        /// </summary>
        private void UpdateTeamIndexes()
        {
            foreach (CharacterMaster characterMaster in AccessKombatArenaInstance().GetAllCurrentCharacterMasters())
            {
                if (characterMaster != null)
                {
                    characterMaster.teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;

                    if (characterMaster.GetBody() != null)
                        characterMaster.GetBody().teamComponent.teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Returns at once when the game is over, because CheckForLastOneStandingGameOver has
            // already switched states.
            if( CheckForLastOneStandingGameOver() || SinglePlayerCheckGameOver() )
            {
                return;
            }

            // Called on every update. Subclasses pick the round masters on the first call; later
            // calls only report whether the selection is complete.
            if ( PrepareForRound() )
            {
                if ( HasRoundTimerElapsed() )
                {
                    OnRoundStart();
                    return;
                }
                else
                {
                    if (MainPlugin.DEBUG_MODE && NetworkServer.active)
                    {
                        if (Input.GetKeyDown(KeyCode.Keypad0))
                        {
                            // Zeroing the timer makes the round start on the next update, when
                            // HasRoundTimerElapsed sees it.
                            SetRoundTimer(0f);
                        }
                    }

                    // "Skip" if everyone is ready
                    if (NetworkedGameModeManager.instance != null)
                    {
                        int skipRequestCount = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetSkipRequestCount();
                        float minimumTimerRemaining = 3f;
                        if ( skipRequestCount > 0 )
                        {
                            // Example with four alive humans: three skip votes give 0.75, which is
                            // a majority if the config allows it; four votes count as all players
                            // skipping.
                            float playerSkipRatio = (float)skipRequestCount / (float)NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetNumberOfAliveHumans();
                            bool isMajorityVoteSkip = Configuration.EnableMajorityVotingForSkip.Value && playerSkipRatio >= 0.75f;
                            bool areAllPlayersSkipping = skipRequestCount >= NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetNumberOfAliveHumans();

                            // The timer is only shortened when it is above three seconds, so the
                            // message goes out once; after that the timer is already at or below
                            // three.
                            if ((areAllPlayersSkipping || isMajorityVoteSkip) && GetRoundTimer() > minimumTimerRemaining)
                            {
                                SetRoundTimer(minimumTimerRemaining);

                                string skipMessage = $"Round Timer Quickened!";

                                if (isMajorityVoteSkip && !areAllPlayersSkipping)
                                {
                                    skipMessage += " [Majority Voted]";
                                }

                                MainPlugin.SendChatMessageToAll(Util.GenerateColoredString(skipMessage, ColorCatalog.GetColor(ColorCatalog.ColorIndex.Teleporter)));
                            }
                        }
                    }
                }
            }
            else
            {
                OnPrepareForRoundFail();
            }
        }

        /// <summary>
        /// Only logs, and only when the subclass requires combatants; subclasses override it to
        /// change state.
        /// </summary>
        protected virtual void OnPrepareForRoundFail()
        {
            if (MustHaveAvailableCombatants())
            {
                MainPlugin.DebugWarning("LobbyWaitState::OnUpdate(); PrepareForRound() Failed to find selectable combatants, Game Should be Ending...");
            }
        }

        /// <summary>
        /// Skip votes and music are reset before base.OnExit destroys the recorded spawns.
        /// </summary>
        public override void OnExit()
        {
            if (NetworkedGameModeManager.instance != null)
            {
                NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.ResetSkipRequests();
                NetworkedGameModeManager.instance.CallCmdSetCurrentMusic(0u);
            }

            base.OnExit();
        }

        public override void OnGUI()
        {
            base.OnGUI();
        }
    }
}
