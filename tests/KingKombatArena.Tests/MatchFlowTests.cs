/*
 * Runs a two-CPU match with default rules through every state in order: waiting, lobby before
 * farming, farming, lobby before the duel, duel, and game over. Each step gets a generous time
 * limit. The test then checks that a winner master is set and that the run itself reports game
 * over.
 */
using NS_KingKombatArena;
using RoR2;
using Xunit;

namespace KingKombatArena.Tests
{
    public class MatchFlowTests
    {
        [Fact]
        public void A_match_runs_from_waiting_through_farming_and_duels_to_game_over()
        {
            Arena.StartMatch(cpus: 2);
            Assert.IsType<WaitToStartGameModeState>(Arena.CurrentState);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            Assert.True(Arena.RunUntilState<FarmingCombatState>(120f), Arena.Describe());
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(300f), Arena.Describe());
            Assert.True(Arena.RunUntilState<DuelCombatState>(120f), Arena.Describe());
            Assert.True(Arena.RunUntilState<GameOverState>(600f), Arena.Describe());
            Assert.NotNull(((GameOverState)Arena.CurrentState).winnerMaster);
            Assert.True(Arena.RunUntil(() => Run.instance.isGameOverServer, 30f));
        }
    }
}
