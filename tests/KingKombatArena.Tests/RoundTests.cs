/*
 * Tests of the arena's round flow: farming waves, the boss round with overtime, duel jackpots and
 * the comeback bonus, and duel timeouts. Each test starts a fresh match through the Arena harness,
 * steps simulated time with RunFor or RunUntil, and checks money, team levels, sound events and
 * chat lines. Start, then ToFarming, then ToDuel must run in that order, since each one waits for
 * the state that the one before it leads to. The static chatFrom is shared by all tests and is
 * reset by Start, so LastChat only sees chat lines from the current match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NS_KingKombatArena;
using RoR2;
using Xunit;

namespace KingKombatArena.Tests
{
    public class RoundTests : System.IDisposable
    {
        // Leaves a duel through its own exit, so the next test ending the run cannot strand the duel's hooks.
        public void Dispose()
        {
            // Only a duel is left early; a match in any other state is left as it is.
            if (Arena.CurrentState is DuelCombatState)
                Arena.Instance.ReturnToLobbyWaitFarmingState();
        }

        static CharacterBody Me => Arena.LocalMaster.GetBody();
        static List<CharacterMaster> Cpus => Arena.Instance.m_currentAICharacterMasters;
        /// <summary>
        /// Counts only monster-team masters whose body exists and is alive, so the count drops as
        /// kills land.
        /// </summary>
        static List<CharacterMaster> Monsters => CharacterMaster.readOnlyInstancesList.Where(m => m.teamIndex == TeamIndex.Monster && m.GetBody() && m.GetBody().healthComponent.alive).ToList();
        /// <summary>
        /// Returns by reference into the arena's stored participant data, so reads see current
        /// totals rather than a snapshot.
        /// </summary>
        static ref ParticipantData Data(CharacterMaster m) => ref Arena.Data.AccessParticipantData(m);
        static bool Waiting(CharacterBody b) => KingKombatArenaMainPlugin.IsInWaitingArea(b.gameObject);
        /// <summary>
        /// Only events posted after index from are searched, so callers record the event count
        /// before the action they check.
        /// </summary>
        static bool Posted(uint id, int from) => AkSoundEngine.postedEvents.Skip(from).Any(e => e.eventId == id);
        static int chatFrom;
        /// <summary>
        /// Falls back to an empty string when no line matches, so assertions fail on the text and
        /// the waits can test for a non-empty result.
        /// </summary>
        static string LastChat(string part) => Chat.readOnlyLog.Skip(chatFrom).LastOrDefault(l => l.Contains(part)) ?? "";
        /// <summary>
        /// Sums the stack count of every boss-tier item, not the number of distinct items.
        /// </summary>
        static int BossItems(CharacterMaster m) => m.inventory.itemAcquisitionOrder.Where(i => ItemCatalog.GetItemDef(i).tier == ItemTier.Boss).Sum(i => m.inventory.GetItemCount(i));

        // The player takes a trait that changes no reward or damage.
        static void Start(int cpus, int lives = 1, Action rules = null, int round = 0)
        {
            // Marks where this match's chat starts, so lines from earlier tests cannot satisfy
            // LastChat.
            chatFrom = Chat.readOnlyLog.Count;
            // The test's own rules run after the defaults, so they can override lives or the
            // five-second lobby wait.
            Arena.StartMatch(cpus, rules: () => { Arena.Rules.lifeCount = lives; Arena.Rules.lobbyWaitTimeLimit = 5f; rules?.Invoke(); });
            // The counter goes up by one on entering the farming lobby, so round 9 here is played
            // as round 10.
            Arena.Instance.DEBUG_SetRound(round);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
            Me.GetComponent<TraitHandler>().CallCmdSetTrait(TraitBank.FindTraitIndex("CapitalistTrait"));
        }

        /// <summary>
        /// Setting the attacker credits the kill to by, which is how the player gets kill money;
        /// 1e7 damage is enough to kill in one hit.
        /// </summary>
        static void Kill(CharacterBody victim, CharacterBody by) =>
            victim.healthComponent.TakeDamage(new DamageInfo { damage = 1e7f, attacker = by.gameObject, position = victim.transform.position });

        static FarmingCombatState ToFarming()
        {
            // Matches on the display name, because the same state type later shows "Farming
            // Overtime".
            Assert.True(Arena.RunUntil(() => Arena.CurrentState is FarmingCombatState f && f.GetDisplayName() == "Farming", 60f), Arena.Describe());
            return (FarmingCombatState)Arena.CurrentState;
        }

        static DuelCombatState ToDuel()
        {
            ToFarming();
            // Killing the whole live wave as the player ends farming; the duel only follows after
            // the duel lobby wait.
            Monsters.ForEach(m => Kill(m.GetBody(), Me));
            Assert.True(Arena.RunUntilState<DuelCombatState>(30f), Arena.Describe());
            return (DuelCombatState)Arena.CurrentState;
        }

        [Fact]
        public void Farming_gives_the_player_a_private_wave_paying_kills_and_a_time_bonus_while_cpus_get_the_round_reward()
        {
            Start(cpus: 2);
            FarmingCombatState farm = ToFarming();
            // The player gets a private wave of five monsters while the CPUs stay in the waiting
            // area.
            Assert.Equal(5, Monsters.Count);
            Assert.False(Waiting(Me));
            Assert.All(Cpus, c => Assert.True(Waiting(c.GetBody())));
            uint[] cpuEarnt = Cpus.Select(c => Data(c).totalMoneyEarnt).ToArray();
            uint money = Arena.LocalMaster.money, monsterLevel = TeamManager.instance.GetTeamLevel(TeamIndex.Monster), playerLevel = TeamManager.instance.GetTeamLevel(TeamIndex.Player);
            int sounds = AkSoundEngine.postedEvents.Count;
            // Immune keeps the wave from killing the player during the fifteen-second wait below.
            Me.AddBuff(RoR2Content.Buffs.Immune);

            Monsters.Take(4).ToList().ForEach(m => Kill(m.GetBody(), Me));
            Arena.RunFor(0.1f);
            // Four kills pay 40, so each kill is worth 10.
            Assert.Equal(money + 40, Arena.LocalMaster.money);

            Arena.RunFor(15f);
            // The ratio is read just before the last kill, so the payout should be about
            // round(ratio * 50).
            int expectedBonus = UnityEngine.Mathf.RoundToInt(farm.GetRoundTimerRatio() * 50f);
            Kill(Monsters.Single().GetBody(), Me);
            Arena.RunFor(0.1f);
            // Subtracts the 50 paid for five kills at 10 each, leaving only the time bonus.
            int bonus = (int)(Arena.LocalMaster.money - money - 50);
            // One below the estimate is accepted in case the timer moves between reading the ratio
            // and the payout.
            Assert.InRange(bonus, expectedBonus - 1, expectedBonus);
            Assert.Contains("earnt a bonus $<color=#EFEB1A>" + bonus + "<", LastChat("has finished farming"));
            Assert.True(Waiting(Me));
            Assert.True(Posted(KombatArenaSounds.ka_announcer_farm_win, sounds));

            // Once the player finishes, farming ends and the duel lobby follows within a second.
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(1f), Arena.Describe());
            for (int i = 0; i < Cpus.Count; i++)
                Assert.InRange(Data(Cpus[i]).totalMoneyEarnt - cpuEarnt[i], 60u, 90u);
            Assert.Equal(monsterLevel + 1, TeamManager.instance.GetTeamLevel(TeamIndex.Monster));
            Assert.Equal(playerLevel + 1, TeamManager.instance.GetTeamLevel(TeamIndex.Player));
        }

        [Fact]
        public void Boss_round_doubles_the_time_then_overtime_kills_the_unfinished_farmer_and_survivors_get_a_boss_item()
        {
            // A five-second limit in round 10 checks the boss round doubling it to 10 seconds; two
            // lives keep the match going after the player dies.
            Start(cpus: 2, lives: 2, rules: () => Arena.Rules.farmingTimeLimit = 5f, round: 9);
            FarmingCombatState farm = ToFarming();
            Assert.Equal(10, Arena.Instance.GetCurrentRound());
            Assert.Equal(10f, farm.GetRoundTimer(), 1);
            int[] bossItems = Cpus.Select(BossItems).ToArray();
            int sounds = AkSoundEngine.postedEvents.Count;
            // The body is kept now because the assertion below must still reach it after death.
            CharacterBody me = Me;

            Assert.True(Arena.RunUntil(() => farm.GetDisplayName() == "Farming Overtime", 10.5f), Arena.Describe());
            // Overtime starts with the timer reset to five seconds.
            Assert.Equal(5f, farm.GetRoundTimer(), 1);
            // The player made no kills, so overtime ends by killing the player.
            Assert.True(Arena.RunUntil(() => !me.healthComponent.alive, 5.5f));

            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(1f), Arena.Describe());
            Arena.RunFor(0.1f);
            Assert.True(Posted(KombatArenaSounds.ka_announcer_farm_lose, sounds));
            // Each CPU, having survived, gains exactly one boss item.
            Assert.Equal(bossItems.Select(n => n + 1), Cpus.Select(BossItems));
            Assert.True(Chat.readOnlyLog.Skip(chatFrom).Count(l => l.Contains("was granted a boss item")) >= 2);
        }

        [Fact]
        public void Duel_splits_two_duelists_into_teams_and_a_KO_pays_the_round_scaled_jackpot_then_round_8_gives_the_poorest_a_comeback_bonus()
        {
            // Two lives keep the match running after the CPU is killed, so the comeback bonus in
            // round 8 can be seen.
            Start(cpus: 1, lives: 2);
            DuelCombatState duel = ToDuel();
            CharacterMaster cpu = Cpus.Single();
            // Compared in name order because the order of the duelist list is not what is tested
            // here.
            Assert.Equal(new[] { cpu, Arena.LocalMaster }.OrderBy(m => m.name), duel.m_roundCharacterMasters.OrderBy(m => m.name));
            CharacterMaster[] duelists = duel.m_roundCharacterMasters.ToArray();
            // The first duelist joins the Player team and the second joins Neutral, on both the
            // body and the master.
            Assert.Equal(new[] { TeamIndex.Player, TeamIndex.Neutral }, duelists.Select(m => m.GetBody().teamComponent.teamIndex));
            Assert.Equal(new[] { TeamIndex.Player, TeamIndex.Neutral }, duelists.Select(m => m.teamIndex));
            Assert.All(duelists, m => Assert.False(Waiting(m.GetBody())));
            Assert.All(duelists, m => Assert.True(m.GetBody().HasBuff(RoR2Content.Buffs.Immune)));
            // The starting immunity wears off within eight seconds, after which hits count.
            Assert.True(Arena.RunUntil(() => !Me.HasBuff(RoR2Content.Buffs.Immune), 8f));

            // Set during the duel so the jackpot uses round 7 scaling.
            Arena.Instance.DEBUG_SetRound(7);
            Arena.RunFor(0.6f);
            uint money = Arena.LocalMaster.money;
            int sounds = AkSoundEngine.postedEvents.Count;
            // The CPU dies with no attacker, yet the player is still paid as the last duelist
            // standing.
            cpu.GetBody().healthComponent.Suicide();
            Arena.RunFor(0.1f);
            // 100 * (1 + 0.05 * 6), doubled because nobody bet on the winner.
            Assert.Equal(money + 260, Arena.LocalMaster.money);
            Assert.Contains("Jackpot: $<color=#EFEB1A>260<", LastChat("won the Duel"));
            Assert.True(Posted(KombatArenaSounds.ka_announcer_duel_ko, sounds));
            Assert.Contains(Me.GetComponentsInChildren<UnityEngine.Transform>(), t => t.name.StartsWith(KingKombatArenaAssets.WinnerDuelFXGO.name));
            // One win out of one duel for the player, and one loss for the CPU.
            Assert.Equal((1, 1, 1), (Data(Arena.LocalMaster).GetDuelWins(), Data(Arena.LocalMaster).GetDuelTotal(), Data(cpu).GetDuelLosses()));
            Assert.Equal(Arena.Data.FindParticipantDataIndex(Arena.LocalMaster), Arena.Data.lastWinnerParticipantDataIndex);

            uint cpuEarnt = Data(cpu).totalMoneyEarnt;
            // After the KO the match returns to the farming lobby and the round goes up from 7 to
            // 8.
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(3.5f), Arena.Describe());
            Assert.True(Waiting(Me));
            Assert.Equal(8, Arena.Instance.GetCurrentRound());
            Assert.Contains("$400</color> comeback bonus to " + Data(cpu).GetBestMasterName(), LastChat("comeback bonus"));
            // At least 400 is checked, since other income may be added to the same total.
            Assert.True(Data(cpu).totalMoneyEarnt >= cpuEarnt + 400);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Timeout_kills_the_duelist_with_the_lower_health_fraction_and_equal_fractions_go_to_the_higher_raw_health(bool bigOneHurt)
        {
            // A twelve-second duel limit, with one life each, so the timeout kill ends the duel.
            Start(cpus: 1, rules: () => Arena.Rules.duelTimeLimit = 12f);
            DuelCombatState duel = ToDuel();
            Assert.True(Arena.RunUntil(() => !Me.HasBuff(RoR2Content.Buffs.Immune), 8f));
            // The second duelist is the bigger one, so a pick by order alone would get it wrong.
            CharacterBody small = duel.m_roundCharacterMasters[0].GetBody(), big = duel.m_roundCharacterMasters[1].GetBody();
            // Both are made immune so nothing but the timeout can decide the duel.
            small.AddBuff(RoR2Content.Buffs.Immune);
            big.AddBuff(RoR2Content.Buffs.Immune);
            // Raising base max health gives big a larger full health than small after
            // RecalculateStats.
            big.baseMaxHealth = 3000f;
            big.RecalculateStats();
            Assert.True(Arena.RunUntil(() => duel.GetRoundTimer() < 0.2f, 12f));
            foreach (CharacterBody b in new[] { small, big })
                (b.healthComponent.health, b.healthComponent.shield) = (b.healthComponent.fullHealth, b.healthComponent.fullShield);
            if (bigOneHurt)
                big.healthComponent.health /= 2f;
            int sounds = AkSoundEngine.postedEvents.Count;

            Assert.True(Arena.RunUntil(() => LastChat("won the Duel") != "", 1f), Arena.Describe());
            Arena.RunFor(0.1f);
            CharacterBody winner = bigOneHurt ? small : big, loser = bigOneHurt ? big : small;
            Assert.StartsWith(Data(winner.master).GetBestMasterName() + " won", LastChat("won the Duel"));
            Assert.True(winner.healthComponent.alive);
            // The loser dies even though it still has the Immune buff.
            Assert.False(loser.healthComponent.alive);
            Assert.True(Posted(KombatArenaSounds.ka_announcer_duel_timeout, sounds));
        }
    }
}
