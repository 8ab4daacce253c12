/*
 * Exercises the arena's state rules end to end: how a match starts, gives up, crowns a winner,
 * pays lunar coins, tears down, counts skip votes and picks duel pairs. Each test opens a match
 * with Arena.StartMatch, drives simulated time through RunFor, RunUntil or RunUntilState, then
 * checks the current state, participant data, chat log and posted sound events. Chat checks skip
 * lines logged before a count taken early in the test, so messages from earlier tests cannot
 * satisfy them. Arena.Describe() is passed as the failure message so a timeout reports where the
 * state machine stopped.
 */
using System.Collections.Generic;
using System.Linq;
using NS_KingKombatArena;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace KingKombatArena.Tests
{
    public class StateRuleTests
    {
        [Fact]
        public void Waiting_gives_up_after_twenty_seconds_when_a_body_never_appears()
        {
            Arena.StartMatch(cpus: 1);
            int chat = Chat.readOnlyLog.Count;
            // Removing the CPU's body right after the start means the waiting state never sees
            // every participant spawned.
            Object.Destroy(Arena.Instance.m_currentAICharacterMasters[0].GetBody().gameObject);
            // False within 19 seconds but true within two more pins the give-up time to the window
            // around twenty seconds.
            Assert.False(Arena.RunUntilState<GameOverState>(19f));
            Assert.True(Arena.RunUntilState<GameOverState>(2f), Arena.Describe());
            // A failed start ends with no winner.
            Assert.Null(((GameOverState)Arena.CurrentState).winnerMaster);
            Assert.Contains(Chat.readOnlyLog.Skip(chat), l => l.Contains("Failed to start"));
            // The run itself ends only afterwards, within four more seconds.
            Assert.True(Arena.RunUntil(() => Run.instance.isGameOverServer, 4f));
        }

        [Fact]
        public void Start_grants_extra_lives_and_builds_participants_that_follow_respawns()
        {
            Arena.StartMatch(cpus: 1, rules: () => Arena.Rules.lifeCount = 3);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            CharacterMaster cpu = Arena.Instance.m_currentAICharacterMasters[0];
            // Three lives show up as two ExtraLife items on each master, while GetLivesCount below
            // reports the full 3.
            Assert.All(new[] { Arena.LocalMaster, cpu }, m => Assert.Equal(2, m.inventory.GetItemCount(RoR2Content.Items.ExtraLife)));
            ParticipantData[] participants = Arena.Data.participantDatas;
            // Participants are listed player first and CPU second, which the index-based checks
            // below depend on.
            Assert.Equal(new[] { false, true }, participants.Select(p => p.isAi));
            Assert.Equal("Player1", participants[0].GetBestMasterName());
            Assert.Equal(cpu.GetBody().gameObject, participants[1].characterBodyGO);
            Assert.Equal(3, participants[0].GetLivesCount());

            Arena.RunFor(1f);
            // Gives the player a duel win count that must survive the respawn.
            Arena.Data.AccessParticipantData(0).duelWins = 2;
            GameObject oldBody = Arena.LocalMaster.GetBody().gameObject;
            Arena.LocalMaster.GetBody().healthComponent.Suicide();
            // Waits for a body whose GameObject differs from the old one, so the extra life has
            // produced a new body.
            Assert.True(Arena.RunUntil(() => Arena.LocalMaster.GetBody() != null && Arena.LocalMaster.GetBody().gameObject != oldBody, 10f));
            // One more short step lets the participant data catch up with the new body before it
            // is compared.
            Arena.RunFor(0.1f);
            Assert.Equal(Arena.LocalMaster.GetBody().gameObject, Arena.Data.participantDatas[0].characterBodyGO);
            Assert.Equal(2, Arena.Data.participantDatas[0].duelWins);
            Assert.True(KingKombatArenaMainPlugin.IsInWaitingArea(Arena.LocalMaster.GetBody().gameObject));
        }

        [Fact]
        public void Last_one_standing_wins_is_crowned_ends_the_run_and_earns_lunar_coins()
        {
            // hardAIMult and farmingDifficulty are fixed so the lunar coin payout checked at the
            // end has a known value.
            Arena.StartMatch(cpus: 1, rules: () => { Arena.Rules.hardAIMult = 1f; Arena.Rules.farmingDifficulty = 2; });
            int chat = Chat.readOnlyLog.Count;
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            Arena.Instance.DEBUG_SetRound(25);
            Arena.RunFor(1f);
            // With one CPU and one player, the CPU's death leaves the player as the last one
            // standing.
            Arena.Instance.m_currentAICharacterMasters[0].GetBody().healthComponent.Suicide();
            Assert.True(Arena.RunUntilState<GameOverState>(2f), Arena.Describe());
            Assert.Equal(Arena.LocalMaster, ((GameOverState)Arena.CurrentState).winnerMaster);
            Assert.Contains(Chat.readOnlyLog.Skip(chat), l => l.Contains("Player1 has won the King Kombat Arena!"));
            Arena.RunFor(0.1f);
            Assert.Contains(Arena.LocalMaster.GetBody().GetComponentsInChildren<Transform>(), t => t.name.StartsWith("WinnerCrownFXGO"));
            Assert.Contains(AkSoundEngine.postedEvents, e => e.eventId == KombatArenaSounds.ka_game_winner_sound);
            // The run is not ended at once; it ends within the next four seconds.
            Assert.False(Run.instance.isGameOverServer);
            Assert.True(Arena.RunUntil(() => Run.instance.isGameOverServer, 4f));
            Arena.RunFor(0.1f);
            // Coins are read after the run ends; 9 is the expected payout for round 25 under these
            // rules, matching the chat line.
            Assert.Equal(9u, Arena.LocalMaster.playerCharacterMasterController.networkUser.lunarCoins);
            Assert.Contains(Chat.readOnlyLog.Skip(chat), l => l.Contains("You earned 9 lunar coins!"));
        }

        [Fact]
        public void Last_one_standing_in_duel_preparation_ends_the_match_once()
        {
            Arena.StartMatch(cpus: 3, players: 0);
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(10f), Arena.Describe());
            // The extra 0.6 seconds lets LobbyWaitDuelState fill m_roundCharacterMasters with the
            // two duelists.
            Arena.RunFor(0.6f);
            int chat = Chat.readOnlyLog.Count;
            // Killing both duelists leaves only the third CPU, which must end the match from duel
            // preparation.
            foreach (CharacterMaster duelist in ((LobbyWaitDuelState)Arena.CurrentState).m_roundCharacterMasters)
                duelist.GetBody().healthComponent.Suicide();
            Assert.True(Arena.RunUntilState<GameOverState>(2f), Arena.Describe());
            Assert.True(Arena.RunUntil(() => Run.instance.isGameOverServer, 5f));
            // Staying a second past the run's end would catch a second game over or a repeated
            // winner message.
            Arena.RunFor(1f);
            Assert.IsType<GameOverState>(Arena.CurrentState);
            Assert.Single(Chat.readOnlyLog.Skip(chat), l => l.Contains("has won the King Kombat Arena!"));
            Assert.DoesNotContain(Chat.readOnlyLog.Skip(chat), l => l.Contains("disconnected"));
        }

        [Fact]
        public void Too_few_rounds_with_peace_rounds_earn_no_lunar_coins()
        {
            Arena.StartMatch(cpus: 1, rules: () => Arena.Rules.peaceRounds = 3);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            // Round 22 with three peace rounds is expected to fall short of a payout.
            Arena.Instance.DEBUG_SetRound(22);
            Arena.RunFor(1f);
            Arena.Instance.m_currentAICharacterMasters[0].GetBody().healthComponent.Suicide();
            Assert.True(Arena.RunUntil(() => Run.instance.isGameOverServer, 6f), Arena.Describe());
            Assert.Equal(0u, Arena.LocalMaster.playerCharacterMasterController.networkUser.lunarCoins);
        }

        [Fact]
        public void Ending_the_run_tears_the_arena_down()
        {
            Arena.StartMatch(cpus: 1);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            Arena.RunFor(0.1f);
            // The playing id of the latest lobby loop event identifies the music instance to check
            // after teardown.
            uint music = AkSoundEngine.postedEvents.Last(e => e.eventId == KombatArenaSounds.ka_lobby_music_loop).playingId;
            Assert.True(AkSoundEngine.IsPlaying(music));
            // Ending the run must clear the arena instance at once, stop its music and leave
            // OverrideMusic reporting false.
            GameHost.EndRun();
            Assert.Null(Arena.Instance);
            Assert.False(AkSoundEngine.IsPlaying(music));
            Assert.False(WorldAndParticipantTests.OverrideMusic());
        }

        [Fact]
        public void Pressing_skip_in_the_lobby_cuts_the_countdown_and_votes_reset_on_exit()
        {
            Arena.StartMatch(cpus: 1);
            int chat = Chat.readOnlyLog.Count;
            Rewired.Player input = Arena.LocalMaster.playerCharacterMasterController.networkUser.inputPlayer;
            // A press before the farming lobby is reached is not counted as a skip vote.
            Press(input);
            Assert.Equal(0, Arena.Data.GetSkipRequestCount());
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            Arena.RunFor(0.1f);
            // Two presses by the same player add only one vote, since votes are counted per
            // player.
            Press(input);
            Press(input);
            var lobby = (LobbyWaitFarmingState)Arena.CurrentState;
            Assert.Equal(1, Arena.Data.GetSkipRequestCount());
            Assert.InRange(lobby.GetRoundTimer(), 2.8f, 3f);
            Assert.Contains(Chat.readOnlyLog.Skip(chat), l => l.Contains("[1/1]"));
            // One player out of one is a full vote, so the message must not carry the "Majority"
            // tag.
            Assert.Contains(Chat.readOnlyLog.Skip(chat), l => l.Contains("Round Timer Quickened!") && !l.Contains("Majority"));
            Assert.True(Arena.RunUntilState<FarmingCombatState>(3.5f), Arena.Describe());
            // Votes are cleared once the lobby gives way to farming combat.
            Assert.Equal(0, Arena.Data.GetSkipRequestCount());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Three_of_four_votes_cut_the_countdown_only_with_majority_voting(bool majority)
        {
            // The setting is global, so it is saved here and restored in finally for later tests.
            bool saved = Configuration.EnableMajorityVotingForSkip.Value;
            try
            {
                Configuration.EnableMajorityVotingForSkip.Value = majority;
                Arena.StartMatch(cpus: 0, players: 4);
            int chat = Chat.readOnlyLog.Count;
                Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
                Arena.RunFor(0.1f);
                // Player 0 votes twice and players 1 and 2 once, giving three distinct voters out
                // of four; player 3 never votes.
                foreach (int i in new[] { 0, 0, 1, 2 })
                {
                    CharacterMaster master = PlayerCharacterMasterController.instances[i].master;
                    master.GetBody().GetComponent<KingKombatArenaComponent>().CallCmdRequestSkip(master.gameObject);
                }
                Arena.RunFor(0.1f);
                Assert.Equal(3, Arena.Data.GetSkipRequestCount());
                float timer = ((LobbyWaitFarmingState)Arena.CurrentState).GetRoundTimer();
                // Three of four is a majority but not everyone, so the countdown is cut only when
                // majority voting is on.
                Assert.Equal(majority, timer <= 3f);
                Assert.Equal(majority, Chat.readOnlyLog.Skip(chat).Any(l => l.Contains("[Majority Voted]")));
            }
            finally
            {
                Configuration.EnableMajorityVotingForSkip.Value = saved;
            }
        }

        [Fact]
        public void Duel_pick_favours_those_who_dueled_least_and_avoids_repeating_the_last_pair()
        {
            // Three CPUs give three possible pairs, so with even picks each CPU would appear in
            // two of every three, about 200 of 300.
            Arena.StartMatch(cpus: 3, players: 0);
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(10f), Arena.Describe());
            Arena.RunFor(0.6f);
            var state = (LobbyWaitDuelState)Arena.CurrentState;
            Assert.True(Arena.Data.IsPreparingDuel() && !Arena.Data.IsDueling() && Arena.Data.IsOnlyAILeft());
            CharacterMaster[] cpus = Arena.Data.participantDatas.Select(p => p.GetCharacterMaster()).ToArray();
            // A CPU that has already dueled three times must be picked far less often: 25 to 90 of
            // 300, well below the even 200.
            Arena.Data.AccessParticipantData(2).duelTotal = 3;
            // Clearing the last pair keeps the repeat rule out of this part of the check.
            Arena.Data.participantDataDuelIndexes = null;
            Assert.InRange(Picks(state, 300).Count(pair => pair.Contains(cpus[2])), 25, 90);

            Arena.Data.AccessParticipantData(2).duelTotal = 0;
            // With duel totals even and the last pair set to participants 0 and 1, every pick must
            // include participant 2.
            Arena.Data.participantDataDuelIndexes = new[] { 0, 1 };
            Assert.All(Picks(state, 50), pair => Assert.Contains(cpus[2], pair));

            state.SetRoundCharacterMasters(new List<CharacterMaster> { cpus[0], cpus[1] });
            // Killing participant 2 leaves only the last pair alive; the state must carry on
            // rather than end the match, and repeat that pair.
            cpus[2].GetBody().healthComponent.Suicide();
            Arena.RunFor(0.6f);
            Assert.Same(state, Arena.CurrentState);
            // Pairs are ordered by name so the comparison does not depend on which duelist comes
            // first.
            Assert.All(Picks(state, 50), pair => Assert.Equal(new[] { cpus[0], cpus[1] }, pair.OrderBy(m => m.name)));
        }

        /// <summary>
        /// Holds action 6 for one 0.05-second tick and releases it for another, so each call
        /// registers as one separate press.
        /// </summary>
        private static void Press(Rewired.Player input)
        {
            input.pressedActions.Add(6);
            EngineLoop.Tick(0.05f);
            input.pressedActions.Remove(6);
            EngineLoop.Tick(0.05f);
        }

        private static List<CharacterMaster[]> Picks(LobbyWaitDuelState state, int count)
        {
            var picks = new List<CharacterMaster[]>();
            for (int i = 0; i < count; i++)
            {
                // Clearing the round masters first makes each PrepareForRound call choose a fresh
                // pair instead of keeping the previous one.
                state.SetRoundCharacterMasters(new List<CharacterMaster>());
                Assert.True(state.PrepareForRound());
                Assert.NotEqual(state.m_roundCharacterMasters[0], state.m_roundCharacterMasters[1]);
                picks.Add(state.m_roundCharacterMasters.ToArray());
            }
            return picks;
        }
    }
}
