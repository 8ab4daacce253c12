/*
 * Checks what the client sees and hears as a one-CPU match moves through its states: the HUD
 * panels, texts and images the mode adds, and the sound events it posts under the music and
 * announcer switches. HUD elements are found by name anywhere under the first HUD, or under a
 * given row, and are read from their Text, Image, RawImage or VideoPlayer components. Sound and
 * chat checks only look at entries added after a count taken first, so earlier tests don't leak
 * in. Config switches are restored in finally.
 */
using System.Linq;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace KingKombatArena.Tests
{
    public class HudAndSoundTests : System.IDisposable
    {
        // Leaves a duel through its own exit, so the next test ending the run cannot strand the duel's hooks.
        public void Dispose()
        {
            if (Arena.CurrentState is DuelCombatState)
                Arena.Instance.ReturnToLobbyWaitFarmingState();
        }

        static CharacterBody Me => Arena.LocalMaster.GetBody();
        /// <summary>
        /// Searches from root, or from the first HUD when no root is given. Names such as TitleText
        /// occur in several panels, so passing a root narrows the search.
        /// </summary>
        static Transform Hud(string name, Transform root = null) => MainPlugin.FindTransformRecursive(root ?? HUD.readOnlyInstanceList[0].transform, name);
        static string Text(string name, Transform root = null) => Hud(name, root).GetComponent<Text>().text;
        /// <summary>
        /// Uses activeInHierarchy, so an element under a disabled parent counts as hidden.
        /// </summary>
        static bool Shown(string name) => Hud(name).gameObject.activeInHierarchy;

        static void Start(float duelTime = 60f)
        {
            // The lobby wait is kept short to reach farming fast. The duel limit is a parameter so
            // the sound test can give the duel a shorter limit.
            Arena.StartMatch(cpus: 1, rules: () => { Arena.Rules.lobbyWaitTimeLimit = 5f; Arena.Rules.duelTimeLimit = duelTime; });
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(30f), Arena.Describe());
        }

        static void KillMonsters()
        {
            // The masters are copied into a list first, so the instance list can change while the
            // killing hits are dealt.
            foreach (CharacterMaster m in CharacterMaster.readOnlyInstancesList.Where(m => m.teamIndex == TeamIndex.Monster).ToList())
                m.GetBody().healthComponent.TakeDamage(new DamageInfo { damage = 1e7f, attacker = Me.gameObject });
        }

        [Fact]
        public void Hud_shows_timer_round_and_title_the_monster_preview_participants_icons_the_duel_vs_panel_and_the_KO_clip()
        {
            Start();
            // Runs one second so the HUD has updated from the mode data before it is read.
            Arena.RunFor(1f);
            Transform topRight = Hud("TopRightPanel");
            Assert.Equal("Farming Preparation", Text("TitleText", topRight));
            Assert.Equal("Round: 1", Text("RoundCountText", topRight));
            // The timer text is the round time rounded up, so 4.2 shows as 5.
            Assert.Equal(Mathf.CeilToInt(Arena.Data.currentRoundTime).ToString(), Text("RoundTimeText", topRight));
            Assert.Equal(Arena.Data.currentRoundTimeRatio, Hud("RoundTimeBar").GetComponent<Image>().fillAmount);
            Assert.True(Shown("PreFarmInfo_UIGO") && !Shown("CharacterPreDuelVSInfo_UIGO"));
            // The pre-farm preview writes its round count without a space, unlike the top-right
            // panel.
            Assert.Equal("Round:1", Text("RoundCountText", Hud("PreFarmInfo_UIGO")));
            // The first preview slot names the beetle by its body's display name. The second slot
            // stays hidden.
            Assert.Equal(MonsterSpawnCards.beetle.prefab.GetComponent<CharacterMaster>().bodyPrefab.GetComponent<CharacterBody>().GetDisplayName(), Text("TitleText", Hud("MonsterInfo_UIGO_0")));
            Assert.False(Shown("MonsterInfo_UIGO_1"));
            Assert.True(Shown("ShopImage") && Shown("DisabledBetImage"));

            // One row per participant: the player and the single CPU.
            Transform[] rows = Hud("CharacterInfoListHolder").Cast<Transform>().ToArray();
            Assert.Equal(2, rows.Length);
            Assert.Contains(rows, r => Text("TitleText", r) == "Player1");
            CharacterMaster cpu = Arena.Instance.m_currentAICharacterMasters.Single();
            // The CPU's trait is found through its participant data. Its row must show that
            // trait's icon, and its tooltip must show the trait's name and description.
            Trait cpuTrait = TraitBank.GetTrait(Arena.Data.AccessParticipantData(cpu).GetTraitIndex());
            Transform cpuRow = rows.Single(r => Text("TitleText", r) != "Player1");
            Assert.Equal(cpuTrait.GetSpriteIcon(), Hud("TraitIcon", cpuRow).GetComponent<Image>().sprite);
            Assert.Equal((cpuTrait.GetDisplayName(), cpuTrait.GetDescription()), (cpuRow.GetComponent<TooltipProvider>().overrideTitleText, cpuRow.GetComponent<TooltipProvider>().overrideBodyText));

            Arena.ToFarming();
            Arena.RunFor(0.6f);
            // Once farming starts, both the bottom-right panel and the pre-farm preview are
            // hidden. The 0.6 s wait gives the HUD time to catch up.
            Assert.False(Shown("BottomRightPanel") || Shown("PreFarmInfo_UIGO"));
            Assert.Equal("Farming", Text("TitleText", topRight));
            KillMonsters();
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(5f), Arena.Describe());
            Arena.RunFor(0.6f);
            Assert.Equal("Duel Preparation", Text("TitleText", topRight));
            Assert.True(Shown("CharacterPreDuelVSInfo_UIGO") && !Shown("PreFarmInfo_UIGO"));
            // The VS panel's two slots show the duelists' names in duel order.
            Assert.Equal(new[] { Arena.Data.GetDuelingParticipantData(0).GetBestMasterName(), Arena.Data.GetDuelingParticipantData(1).GetBestMasterName() },
                new[] { 0, 1 }.Select(i => Text("TitleText", Hud("CharacterPreDuelInfo_UIGO_" + i))));
            Assert.Contains("0", Text("KDText", Hud("CharacterPreDuelInfo_UIGO_0")));
            // The first row shows the highest total money earned, formatted with thousands
            // separators.
            Assert.Equal(Text("MoneyText", rows[0]), Arena.Data.participantDatas.Max(p => p.totalMoneyEarnt).ToString("n0"));

            Assert.True(Arena.RunUntil(() => Arena.CurrentState is DuelCombatState d && d.CanAIPlayersBeActive(), 15f), Arena.Describe());
            // The video image is enabled once the duel's AI may act.
            Assert.True(Hud("VideoImageUIGO").GetComponent<Image>().enabled);
            // The richer CPU heads the list; once eliminated it drops below the living player and
            // its new row shows its own money and portrait.
            Arena.Instance.GrantMoney(cpu, 5000);
            Arena.RunFor(0.1f);
            // After the grant the CPU's row is first.
            Assert.Equal(Arena.Data.AccessParticipantData(cpu).GetBestMasterName(), Text("TitleText", rows[0]));
            // The portrait is read before the kill, so the comparison doesn't depend on the dead
            // body.
            Texture cpuPortrait = cpu.GetBody().portraitIcon;
            cpu.GetBody().healthComponent.Suicide();
            Arena.RunFor(0.1f);
            VideoPlayer video = Hud("VideoImageUIGO").GetComponent<VideoPlayer>();
            // The kill starts the KO clip within a tenth of a second.
            Assert.True(video.isPlaying);
            Assert.Equal("KO", video.clip.name);
            Arena.RunFor(0.6f);
            Assert.Equal(new[] { "Player1", Arena.Data.AccessParticipantData(cpu).GetBestMasterName() }, rows.Select(r => Text("TitleText", r)));
            Assert.Equal(Arena.Data.AccessParticipantData(cpu).totalMoneyEarnt.ToString("n0"), Text("MoneyText", rows[1]));
            Assert.Equal(cpuPortrait, Hud("PortraitImage", rows[1]).GetComponent<RawImage>().texture);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Lobby_and_duel_music_and_every_announcer_line_follow_their_switches_while_the_win_fanfare_always_plays(bool on)
        {
            Arena.Load();
            bool music = Configuration.EnableMusic.Value, announcer = Configuration.EnableAnnouncer.Value;
            try
            {
                // Both switches get the same value, so one run checks that every switched sound is
                // either present or absent as a group.
                Configuration.EnableMusic.Value = Configuration.EnableAnnouncer.Value = on;
                // Counts are taken before the match, so only this run's sound events and chat
                // lines are inspected.
                int from = AkSoundEngine.postedEvents.Count, chat = Chat.readOnlyLog.Count;
                Start(duelTime: 20f);
                Arena.ToFarming();
                KillMonsters();
                Assert.True(Arena.RunUntil(() => Arena.CurrentState is DuelCombatState d && d.CanAIPlayersBeActive(), 20f), Arena.Describe());
                // The player is made immune, so it survives until the duel is decided within the
                // 20 s limit.
                Me.AddBuff(RoR2Content.Buffs.Immune);
                Assert.True(Arena.RunUntil(() => Chat.readOnlyLog.Skip(chat).Any(l => l.Contains("won the Duel")), 15f), Arena.Describe());
                Arena.RunFor(0.1f);

                var posted = AkSoundEngine.postedEvents.Skip(from).ToList();
                var switched = new[] { KombatArenaSounds.ka_lobby_music_loop, KombatArenaSounds.ka_duel_intro_anthem, KombatArenaSounds.ka_duel_arena_music,
                    KombatArenaSounds.ka_announcer_preduel, KombatArenaSounds.ka_announcer_duelintro, KombatArenaSounds.ka_announcer_duelstart,
                    KombatArenaSounds.ka_announcer_duel_countdown_10, KombatArenaSounds.ka_announcer_duel_countdown_5, KombatArenaSounds.ka_announcer_duel_countdown_1,
                    KombatArenaSounds.ka_announcer_duel_timeout, KombatArenaSounds.ka_announcer_farm_win };
                // Each switched sound is posted exactly when the switches are on. The win fanfare
                // is posted either way.
                Assert.All(switched, id => Assert.Equal(on, posted.Any(e => e.eventId == id)));
                Assert.Contains(posted, e => e.eventId == KombatArenaSounds.ka_duelwinfanfare);
                if (on)
                {
                    // The lobby loop, found by its playing id, must no longer be playing by the
                    // end of the duel.
                    Assert.False(AkSoundEngine.IsPlaying(posted.First(e => e.eventId == KombatArenaSounds.ka_lobby_music_loop).playingId));
                    // Fanfare posts are dropped first. Then the ten events starting at countdown
                    // 10 must run 10, 9, …, 1, each id read from the sound class's fields by name.
                    Assert.Equal(Enumerable.Range(1, 10).Reverse().Select(n => (uint)typeof(KombatArenaSounds).GetField("ka_announcer_duel_countdown_" + n).GetValue(null)),
                        posted.Select(e => e.eventId).Where(id => id != KombatArenaSounds.ka_duelwinfanfare).SkipWhile(id => id != KombatArenaSounds.ka_announcer_duel_countdown_10).Take(10));
                }
            }
            finally
            {
                // Restores the saved switches even if an assert failed.
                Configuration.EnableMusic.Value = music;
                Configuration.EnableAnnouncer.Value = announcer;
            }
        }
    }
}
