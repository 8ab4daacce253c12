/*
 * Ends the match. On entry it announces the winner, shows a crown effect over them, plays a sound
 * and sets all players to spectate them. Once the state has run longer than the wait time, it
 * starts the run's game over, exactly once. If the winner is a human player and enough rounds were
 * played, it also awards them lunar coins.
 */
using NS_KingModUtilities;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;

namespace NS_KingKombatArena {
    
    public class GameOverState : KombatArenaBaseState {
        
        /// <summary>
        /// Must be assigned before OnEnter. A null value skips the announcement and the coin
        /// reward, and its body is used without a null check.
        /// </summary>
        public CharacterMaster winnerMaster;
        private readonly float m_waitTimeToEndGame = 3f;
        private bool m_gameEnded;
        private const int BASE_LUNAR_COIN_REWARD = 3;
        /// <summary>
        /// Coins added for each full ROUND_INTERVAL_REQ rounds played beyond the required count.
        /// </summary>
        private const int LUNAR_COIN_PER_INTERVAL = 2;
        private const int ROUND_INTERVAL_REQ = 5;
        public const int MIN_ROUNDS_TO_EARN_LUNAR_COINS = 20;

        public override string GetDisplayName() {
            return "Game Over";
        }
        
        public override bool CanRequestSkip() {
            return false;
        }
        
        public override bool CanAIPlayersBeActive() {
            return false;
        }
        
        public override void OnEnter() {
            base.OnEnter();
            if (winnerMaster != null) {
                MainPlugin.DebugWarning("GameoverState::OnEnter() Winner = " + winnerMaster.name);
                
                string winnerName = MainPlugin.GetBestMasterName(winnerMaster);
                MainPlugin.SendChatMessageToAll(Util.GenerateColoredString($"{winnerName} has won the King Kombat Arena!", ColorCatalog.GetColor(ColorCatalog.ColorIndex.Artifact)));

                NetworkedGameModeManager.instance.CallCmdSpawnAboveHeadFX(winnerMaster.GetBody().gameObject, KingKombatArenaAssets.WinnerCrownFXGO.name, 100f);
                NetworkedGameModeManager.instance.CallCmdPlaySoundEvent(winnerMaster.GetBody().gameObject, KombatArenaSounds.ka_game_winner_sound  );

                SetAllPlayersSpectating(true, winnerMaster.GetBody().gameObject);
            }
        }
        
        public override void OnUpdate() {
            base.OnUpdate();
            // m_gameEnded keeps OnGameEnded to a single call, even though OnUpdate keeps running
            // after the delay.
            if (m_gameEnded == false) {
                if (this.m_stateTime > this.m_waitTimeToEndGame) {
                    this.m_gameEnded = true;
                    OnGameEnded();
                }
            }
        }
        
        public override void OnExit() {
            base.OnExit();
        }
        
        public override void OnGUI() {
            base.OnGUI();
        }
        
        private void OnGameEnded() {
            GameEndingDef standardLoss = RoR2Content.GameEndings.StandardLoss;
            // Sets the ending text token on the shared StandardLoss definition, which is then
            // passed to BeginGameOver.
            standardLoss.endingTextToken = "King Kombat Arena!";
            Run.instance.BeginGameOver(standardLoss);
            // Only masters with a player controller have a network user who can receive coins, so
            // AI winners get none.
            if (winnerMaster != null && winnerMaster.playerCharacterMasterController != null) {
                NetworkedGameModeManager.instance.CallCmdPlayAnnouncerGameOverSound(winnerMaster.GetBody().gameObject);
                if (CanEarnLunarCoins()) {
                    // math milestone bonus rounds beyond required rounds
                    int intervalCount = 0;
                    if (AccessKombatArenaInstance().GetCurrentRound() >= GetRequiredRoundsToEarnLunarCoins()) {
                        // With 5 peace rounds the requirement is 25, so at round 37 this is
                        // floor(12 / 5) = 2 intervals, worth 4 coins.
                        intervalCount = Mathf.FloorToInt((AccessKombatArenaInstance().GetCurrentRound() - GetRequiredRoundsToEarnLunarCoins()) / (float)ROUND_INTERVAL_REQ);
                    }
            
                    int intervalReward = (LUNAR_COIN_PER_INTERVAL * intervalCount);
                    
                    // bonus lunar coins for hard AI
                    int aiBonus = 0;
                    float hardAIMult = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.hardAIMult;
                    if (hardAIMult > 0f && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.aiCount > 0) {
                        // Applies only when AI players are present, and adds one coin per full
                        // HARD_AI_MULT_INTERVAL of the hard AI multiplier.
                        aiBonus += Mathf.FloorToInt(hardAIMult / KingKombatArenaMainPlugin.HARD_AI_MULT_INTERVAL);
                    }
                    
                    // bonus according to farming difficulty
                    int farmingBonus = 0;
                    int farmingDifficulty = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.farmingDifficulty;
                    if (farmingDifficulty > 0) {
                        farmingBonus += farmingDifficulty;
                    }

                    // For example, base 3 + interval 4 + AI 0 + farming difficulty 2 = 9 coins.
                    // The RPC then notifies the winner of that count.
                    int coinAwardCount = (BASE_LUNAR_COIN_REWARD + intervalReward + aiBonus + farmingBonus);
                    winnerMaster.playerCharacterMasterController.networkUser.AwardLunarCoins((uint) coinAwardCount);
                    NetworkedGameModeManager.instance.CallRpcNotifyGrantLunarCoins(winnerMaster.gameObject, coinAwardCount);
                }
            }
        }
        
        private int GetRequiredRoundsToEarnLunarCoins() {
            // Peace rounds raise the threshold, so only rounds beyond them count toward the
            // minimum of 20.
            return (MIN_ROUNDS_TO_EARN_LUNAR_COINS + AccessKombatArenaInstance().GetKombatArenaRules().peaceRounds);
        }
        
        private bool CanEarnLunarCoins() {
            return AccessKombatArenaInstance().GetCurrentRound() >= GetRequiredRoundsToEarnLunarCoins();
        }

        protected override float GetMaxRoundTime() {
            return 0f;
        }
    }
}
