using RoR2;
using System.Collections.Generic;

namespace NS_KingKombatArena
{
    /// <summary>
    /// Shared base of the farming and duel rounds. Entering starts the round after the base has
    /// reset the timer, so StartRound may set its own. Every update then asks IsRoundOver and calls
    /// OnRoundEnd on each frame it holds, so OnRoundEnd must guard against running twice.
    /// </summary>
    public abstract class CombatBaseState : KombatArenaBaseState
    {
        /// <summary>
        /// Minions of the round's combatants, in the order they were found. Destroyed ones stay
        /// listed as null.
        /// </summary>
        public List<CharacterMaster> m_minions = new List<CharacterMaster>();

        protected abstract void StartRound();
        protected abstract bool IsRoundOver();
        protected abstract void OnRoundEnd();

        /// <summary>
        /// Called once for each minion, on the frame it is first found.
        /// </summary>
        protected virtual void OnCombatMinionDiscovered(CharacterMaster minionMaster, CharacterMaster ownerMaster)
        {
        }

        /// <summary>
        /// Skip votes only shorten lobby countdowns; a running round cannot be skipped.
        /// </summary>
        public override bool CanRequestSkip()
        {
            return false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            StartRound();
            DiscoverCombatMinions();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Minions summoned during the round are picked up on the frame they appear.
            DiscoverCombatMinions();
            if (IsRoundOver())
            {
                OnRoundEnd();
            }
        }

        private void DiscoverCombatMinions()
        {
            foreach (CharacterMaster characterMaster in CharacterMaster.readOnlyInstancesList)
            {
                CharacterMaster ownerMaster = characterMaster.minionOwnership ? characterMaster.minionOwnership.ownerMaster : null;
                if (ownerMaster != null && m_roundCharacterMasters.Contains(ownerMaster) && !m_minions.Contains(characterMaster))
                {
                    m_minions.Add(characterMaster);
                    OnCombatMinionDiscovered(characterMaster, ownerMaster);
                }
            }
        }

        /// <summary>
        /// Only living combatants are moved; the dead wait for their respawn.
        /// </summary>
        protected void TeleportAllCombatantsBackToWaitingArea()
        {
            foreach (CharacterMaster characterMaster in m_roundCharacterMasters)
            {
                CharacterBody body = characterMaster != null ? characterMaster.GetBody() : null;
                if (body != null && body.healthComponent.alive)
                {
                    KingKombatArenaMainPlugin.TeleportBodyToWaitingArea(body.gameObject);
                }
            }
        }

        protected void LevelUpMonsterTeam()
        {
            LevelUpTeam(TeamIndex.Monster);
        }

        /// <summary>
        /// Both duel teams level together, so a duelist moved to the second team keeps its level.
        /// The first team's level is also the run's ambient level.
        /// </summary>
        protected void LevelUpPlayerTeam()
        {
            LevelUpTeam(KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX);
            LevelUpTeam(KingKombatArenaMainPlugin.CHARACTER_TEAM2_INDEX);
        }

        private static void LevelUpTeam(TeamIndex teamIndex)
        {
            TeamManager.instance.SetTeamLevel(teamIndex, TeamManager.instance.GetTeamLevel(teamIndex) + 1);
        }
    }
}
