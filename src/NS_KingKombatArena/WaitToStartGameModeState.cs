/*
 * First state of a match. It waits until every connected player and every configured AI has a
 * master with a spawned body and a short minimum time has passed, then sets up the match and moves
 * to the farming lobby. If that takes more than twenty seconds, it ends the game instead. Setup
 * builds the instance's master cache that later states draw participants from, grants extra lives,
 * prompts trait selection, rebuilds participant data, and sends item bans and reroll resets.
 */
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using static NS_KingKombatArena.NetworkedGameModeManager;

namespace NS_KingKombatArena
{
    public class WaitToStartGameModeState : KombatArenaBaseState
    {
        /// <summary>
        /// Network users plus the rules' AI count, fixed on entry.
        /// </summary>
        private int m_expectedBodyCount;

        private const float MAXIMUM_WAIT_TIME = 20.0f;

        public override string GetDisplayName()
        {
            return "Waiting For Players";
        }

        public override bool CanRequestSkip()
        {
            return false;
        }

        public override bool CanAIPlayersBeActive()
        {
            return false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            m_expectedBodyCount = NetworkUser.readOnlyInstancesList.Count + AccessKombatArenaInstance().GetKombatArenaRules().aiCount;
        }

        /// <summary>
        /// Five seconds in multiplayer and one otherwise; the start waits this long even when all
        /// bodies are already present.
        /// </summary>
        private float GetMinWaitingTime()
        {
            return RoR2Application.isInMultiPlayer ? 5f : 1f;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            List<CharacterMaster> characterMasters = AccessKombatArenaInstance().GetAllCurrentCharacterMasters();
            // The count must match exactly: with two users and three AI it waits for five masters,
            // each with a body.
            if ( characterMasters.Count == m_expectedBodyCount )
            {
                bool allBodiesFound = true;
                for ( int i = 0; i < characterMasters.Count; ++i )
                {
                    if ( characterMasters[i].GetBody() == null ) 
                    {
                        allBodiesFound = false;
                    }
                }

                if ( allBodiesFound && m_stateTime > GetMinWaitingTime() )
                {
                    OnGameModeStarted();
                }
            }
            
            // The twenty-second limit reaches the base timer through GetMaxRoundTime.
            if ( HasRoundTimerElapsed() )
            {
                MainPlugin.DebugWarning(nameof(WaitToStartGameModeState) + "::OnUpdate(); All players failed to join, Ending Game...");
                MainPlugin.SendChatMessageToAll("Failed to start, not all players joined; Ending Game...");
                m_parent.GoToState(typeof(GameOverState));
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        private void OnGameModeStarted()
        {
            MainPlugin.DebugWarning("OnGameModeStarted()");

            // Start updating continuously rebuilding participant data as stuff changes during the game
            AccessKombatArenaInstance().BuildAllCharacterMastersCache();

            // The cache must be built first, because this loop and the later availability checks
            // read it.
            CharacterMaster[] cachedCharacterMaster = AccessKombatArenaInstance().GetCachedAllCurrentCharacterMasters();
            for (int i = 0; i < cachedCharacterMaster.Length; ++i)
            {
                CharacterBody body = cachedCharacterMaster[i].GetBody();
                Inventory inventory = body.inventory;

                // Falls back to the master's inventory when the body has none.
                if ( inventory == null )
                {
                    inventory = cachedCharacterMaster[i].inventory;

                    if (inventory == null)
                    {
                        MainPlugin.DebugWarning("OnGameModeStarted(); " + cachedCharacterMaster[i].name + " Does not have a valid Inventory?!");
                    }
                }

                // lifeCount includes the current life, so lifeCount 3 grants 2 ExtraLife items and
                // lifeCount 1 grants none.
                int extraLivesAmount = AccessKombatArenaInstance().GetKombatArenaRules().lifeCount - 1;
                if (extraLivesAmount > 0 )
                {
                    MainPlugin.DebugLog(nameof(WaitToStartGameModeState) + "::OnGameModeStarted(); Granting Lives To " + cachedCharacterMaster[i].name);
                    inventory.GiveItem(RoR2Content.Items.ExtraLife, extraLivesAmount);
                }

                TraitHandler traitHandler = body.GetComponent<TraitHandler>();
                if ( traitHandler != null )
                {
                    traitHandler.CallRpcPromptTraitSelection();
                }
            }

            // Rebuilt with true only after lives and trait prompts are handed out; the lobby
            // states call it with false.
            NetworkedGameModeManager.instance.RebuildParticipantDatas(true);

            NetworkedGameModeManager.instance.CallRpcSendItemAndEquipmentBans(Configuration.AdditionalBannedItemsAndEquipmentNames.Value);
            NetworkedGameModeManager.instance.CallRpcResetRerolls();
            // Leaves this state for the farming lobby, whose entry counts the first round.
            AccessKombatArenaInstance().ReturnToLobbyWaitFarmingState();
        }

        protected override float GetMaxRoundTime()
        {
            return MAXIMUM_WAIT_TIME;
        }
    }
}
