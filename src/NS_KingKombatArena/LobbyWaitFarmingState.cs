/*
 * Lobby before a farming round. Entering it advances the round counter, pays interest to
 * participants with the Capitalist trait and, every eighth round, pays a comeback bonus to the
 * worst participant. Preparation selects every human master whose body exists and who still has
 * lives; AI masters are never selected. If nobody qualifies, the state jumps straight to the duel
 * lobby; otherwise the selected list goes to a new FarmingCombatState when the timer runs out.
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
    /// <summary>
    /// This State is when the players are waiting for a farming round
    /// </summary>
    public class LobbyWaitFarmingState : LobbyWaitBaseState
    {
        public override string GetDisplayName()
        {
            return "Farming Preparation";
        }

        public override bool MustHaveAvailableCombatants()
        {
            return false;
        }

        public override bool CanAIPlayersBeActive()
        {
            return false;
        }

        /// <summary>
        /// Reached when PrepareForRound finds no humans with lives. The base logging is skipped
        /// because MustHaveAvailableCombatants is false, and the state moves to the duel lobby
        /// instead of waiting.
        /// </summary>
        protected override void OnPrepareForRoundFail()
        {
            base.OnPrepareForRoundFail();

            MainPlugin.DebugWarning(nameof(LobbyWaitFarmingState) + "::OnPrepareForRoundFail(); Failed to find selectable combatants, moving to duel state...");
            MainPlugin.SendChatMessageToAll("Only AI's left, Skipping " + GetDisplayName());
            m_parent.GoToState(typeof(LobbyWaitDuelState));
        }

        /// <summary>
        /// Fills the round list once, from every selectable master, and succeeds whenever at least
        /// one human qualifies.
        /// </summary>
        public override bool PrepareForRound()
        {
            if (m_roundCharacterMasters.Count == 0)
            {
                MainPlugin.DebugLog(nameof(LobbyWaitFarmingState) + "::PrepareForRound(); Preparing!");
                List<CharacterMaster> selectableCharacterMasters = GenerateSelectableCharacterMasters();

                for (int i = 0; i < selectableCharacterMasters.Count; ++i)
                {
                    MainPlugin.DebugLog("Selected : " + selectableCharacterMasters[i].name);
                    m_roundCharacterMasters.Add(selectableCharacterMasters[i]);
                }
            }

            return m_roundCharacterMasters.Count > 0;
        }


        private List<CharacterMaster> GenerateSelectableCharacterMasters()
        {
            List<CharacterMaster> selectableCharacterMasters = new List<CharacterMaster>();
            foreach (CharacterMaster characterMaster in AccessKombatArenaInstance().GetCachedAllCurrentCharacterMasters())
            {
                if (characterMaster != null)
                {
                    if (IsCharacterMasterSelectable(characterMaster))
                    {
                        selectableCharacterMasters.Add(characterMaster);
                        MainPlugin.DebugLog(nameof(LobbyWaitFarmingState) + "::GenerateSelectableCharacterMasters(); Adding " + characterMaster.name + " | IsDeadAndOutOfLivesServer() = " + characterMaster.IsDeadAndOutOfLivesServer().ToString());
                    }
                    else
                    {
                        MainPlugin.DebugLog(nameof(LobbyWaitFarmingState) + "::GenerateSelectableCharacterMasters(); Skipped " + characterMaster.name + " | IsDeadAndOutOfLivesServer() = " + characterMaster.IsDeadAndOutOfLivesServer().ToString());
                    }
                }
            }

            return selectableCharacterMasters;
        }

        /// <summary>
        /// A master is selectable only with a spawned body, a player controller and lives left;
        /// masters without a body are never selected.
        /// </summary>
        private bool IsCharacterMasterSelectable(CharacterMaster characterMaster)
        {
            CharacterBody body = characterMaster.GetBody();
            bool isSelectable = false;
            if (body != null)
            {
                bool isAI = body.master.playerCharacterMasterController == null;
                bool doesHavePositiveOrInfiniteLives = !characterMaster.IsDeadAndOutOfLivesServer();
                if (doesHavePositiveOrInfiniteLives && !isAI)
                {
                    isSelectable = true;
                }
            }

            return isSelectable;
        }

        protected override void OnRoundStart()
        {
            FarmingCombatState farmingCombatState = m_parent.InstantiateState(typeof(FarmingCombatState)) as FarmingCombatState;
            farmingCombatState.SetRoundCharacterMasters(m_roundCharacterMasters);

            m_parent.GoToState(farmingCombatState);
        }

        /// <summary>
        /// Each entry into this lobby counts as a new round, so the increment comes before the
        /// interest and the bonus check read the round number.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            AccessKombatArenaInstance().IncrementCurrentRound();

            foreach (ParticipantData participantData in instance.m_currentNetworkedGameModeData.participantDatas)
            {
                if (participantData.HasTrait(nameof(CapitalistTrait)))
                {
                    CapitalistTrait.GenerateInterest(participantData.GetCharacterMaster());
                }
            }

            if (AccessKombatArenaInstance().GetCurrentRound() % 8 == 0)
            {
                ref ParticipantData worstParticipantData = ref instance.m_currentNetworkedGameModeData.AccessWorstParticipantData();
                CharacterMaster worstCharacterMaster = worstParticipantData.GetCharacterMaster();
                if (worstCharacterMaster != null)
                {
                    // The bonus grows every eight rounds: round 8 pays one COMEBACK_MONEY_BONUS,
                    // round 16 pays two and round 24 pays three.
                    int comebackBonus = KingKombatArenaMainPlugin.COMEBACK_MONEY_BONUS * Mathf.FloorToInt(AccessKombatArenaInstance().GetCurrentRound() / 8f);
                    AccessKombatArenaInstance().GrantMoney(worstCharacterMaster, (uint)comebackBonus);
                    MainPlugin.SendChatMessageToAll(string.Format("Granting {0} comeback bonus to {1}", Util.GenerateColoredString("$" + comebackBonus.ToString("n0"), ColorCatalog.GetColor(ColorCatalog.ColorIndex.Money)), worstParticipantData.GetBestMasterName()));
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            
            // Debug only: each KeypadPlus press advances the round counter at once, which also
            // shifts which rounds meet the comeback and doppelganger checks.
            if (MainPlugin.DEBUG_MODE)
            {
                if (Input.GetKeyDown(KeyCode.KeypadPlus) )
                {
                    MainPlugin.DebugLog("Round Increased");
                    AccessKombatArenaInstance().IncrementCurrentRound();
                }
            }
        }
    }
}
