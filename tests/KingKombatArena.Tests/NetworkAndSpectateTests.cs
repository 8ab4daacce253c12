/*
 * Checks the networked side of the mode: what a spectator or a duelist sees in a duel, how a CPU
 * champion ends the game, how the mode data is synced and serialised, and that each command and
 * RPC has its effect on the local client. Tests drive the engine loop through the Arena harness.
 * They inspect the spectator TV, the duel intro camera, the boss bar, sound events, chat, GUI text
 * and spawned effects. The serialisation test alters a copy of the live data and round-trips it
 * through a NetworkWriter and NetworkReader.
 */
using System.Collections.Generic;
using System.Linq;
using NS_KingKombatArena;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using StandIn;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace KingKombatArena.Tests
{
    public class NetworkAndSpectateTests
    {
        [Fact]
        public void A_dead_player_watches_the_cpu_duel_on_the_tv_and_the_arena_camera()
        {
            // Three CPUs, so two of them duel while the dead player watches. The 12 s duel limit
            // keeps the test short.
            Arena.StartMatch(cpus: 3, rules: () => { Arena.Rules.lobbyWaitTimeLimit = 5f; Arena.Rules.duelTimeLimit = 12f; });
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            Arena.RunFor(1f);
            // The player dies in the lobby. An assert below confirms it is not one of the
            // duelists.
            Arena.LocalMaster.GetBody().healthComponent.Suicide();
            Assert.True(Arena.RunUntilState<DuelCombatState>(120f), Arena.Describe());
            Arena.RunFor(0.6f);
            // The TV holds exactly one forced camera, searched under its root including inactive
            // children.
            ForcedCamera tvCamera = Tv().root.GetComponentsInChildren<ForcedCamera>(true).Single();
            ForcedCamera introCamera = Object.FindObjectOfType<DuelIntroCamera>().GetComponentInChildren<ForcedCamera>(true);
            // For a spectator the TV camera is on and the intro camera off. The intro camera's
            // audio listener stays on, sits at the spectator camera holder, and the cover is
            // hidden.
            Assert.True(tvCamera.enabled);
            Assert.False(introCamera.enabled);
            Assert.True(introCamera.GetComponent<AkAudioListener>().enabled);
            Assert.False(KingKombatArenaMainPlugin.s_spectatorCameraCoverGO.activeSelf);
            Assert.True(Vector3.Distance(introCamera.transform.position, KingKombatArenaMainPlugin.s_spectatorCameraHolder.transform.position) < 0.5f);
            string[] names = { Arena.Data.GetDuelingParticipantData(0).GetBestMasterName(), Arena.Data.GetDuelingParticipantData(1).GetBestMasterName() };
            // The TV's title texts show both duelists' names in duel order.
            Assert.Equal(names, Tv().GetComponentsInChildren<Text>().Where(t => t.name == "TitleText").Select(t => t.text));
            Assert.False(Arena.Data.IsCharacterDueling(Arena.LocalMaster));
            // Spectators get no boss bar, and the scoreboard lists the three CPUs but not the
            // local player.
            Assert.False(HUD.readOnlyInstanceList[0].bossHealthBarController.container.activeSelf);
            Assert.Equal(3, HUD.readOnlyInstanceList[0].scoreboardPanel.strips.Count);
            Assert.DoesNotContain(HUD.readOnlyInstanceList[0].scoreboardPanel.strips, s => s.master == Arena.LocalMaster);

            Arena.RunFor(6f);
            Vector3 a = Arena.Data.GetDuelingParticipantData(0).characterBodyGO.transform.position, b = Arena.Data.GetDuelingParticipantData(1).characterBodyGO.transform.position;
            // Six seconds in, the spectator holder sits within 1 unit of the midpoint between the
            // two duelists.
            Assert.True(Vector3.Distance((a + b) / 2f, KingKombatArenaMainPlugin.s_spectatorCameraHolder.transform.position) < 1f);
            Assert.True(Arena.RunUntilState<LobbyWaitDuelState>(60f), Arena.Describe());
            Arena.RunFor(0.6f);
            // After the duel the TV camera is off and the winner display shows the result line.
            Assert.False(tvCamera.enabled);
            Transform winner = Tv().root.GetComponentsInChildren<Transform>(true).Single(t => t.name == "WinnerDisplay");
            Assert.True(winner.gameObject.activeSelf);
            Assert.EndsWith(" has won the duel!", winner.GetComponentInChildren<Text>().text);

            // With no camera rig (as on a dedicated server) the spectator still listens from the intro camera.
            foreach (CameraRigController rig in CameraRigController.readOnlyInstancesList.ToList())
                Object.Destroy(rig.gameObject);
            Assert.True(Arena.RunUntilState<DuelCombatState>(120f), Arena.Describe());
            Arena.RunFor(0.6f);
            Assert.True(introCamera.GetComponent<AkAudioListener>().enabled);
        }

        [Fact]
        public void A_dueling_player_gets_the_intro_camera_faces_the_opponent_and_sees_it_on_the_boss_bar()
        {
            // One CPU, with short lobby and farming limits, so the duel comes quickly.
            Arena.StartMatch(cpus: 1, rules: () => { Arena.Rules.lobbyWaitTimeLimit = 5f; Arena.Rules.farmingTimeLimit = 5f; });
            // KillMonsters always returns true, so it runs on every tick until the duel starts,
            // clearing each wave as it spawns.
            Assert.True(Arena.RunUntil(() => KillMonsters() && Arena.CurrentState is DuelCombatState, 200f), Arena.Describe());
            Arena.RunFor(1f);
            ForcedCamera introCamera = Object.FindObjectOfType<DuelIntroCamera>().GetComponentInChildren<ForcedCamera>(true);
            HUDBossHealthBarController bossBar = HUD.readOnlyInstanceList[0].bossHealthBarController;
            CharacterBody me = Arena.LocalMaster.GetBody(), opponent = Arena.Instance.m_currentAICharacterMasters[0].GetBody();
            // For a duelist the intro camera is on with its audio listener off, and the TV camera
            // is off.
            Assert.True(introCamera.enabled);
            Assert.False(introCamera.GetComponent<AkAudioListener>().enabled);
            Assert.False(Tv().root.GetComponentsInChildren<ForcedCamera>(true).Single().enabled);
            Vector3 toOpponent = opponent.transform.position - me.transform.position;
            // The vertical part of the offset is dropped, so the player must face the opponent on
            // the flat plane to within 5 degrees.
            Assert.True(Vector3.Angle(me.transform.forward, new Vector3(toOpponent.x, 0f, toOpponent.z)) < 5f);
            Arena.RunFor(6f);
            // After the intro the boss bar shows the CPU by its best master name, taken from
            // participant 1.
            Assert.False(introCamera.enabled);
            Assert.True(bossBar.container.activeSelf);
            Assert.Equal(Arena.Data.participantDatas[1].GetBestMasterName(), bossBar.bossNameLabel.text);
            // Sets half health through the networked setter. After a short tick the bar fills to
            // 0.5, to two decimals.
            opponent.healthComponent.Networkhealth = opponent.healthComponent.fullHealth / 2f;
            Arena.RunFor(0.05f);
            Assert.Equal(0.5f, bossBar.fillRectImage.fillAmount, 2);
        }

        [Fact]
        public void A_cpu_champion_is_spectated_by_everyone_and_earns_no_coins()
        {
            Arena.StartMatch(cpus: 1);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            // Skips to round 25. From there the player's death must hand the win to the CPU within
            // 2 s.
            Arena.Instance.DEBUG_SetRound(25);
            Arena.RunFor(1f);
            Arena.LocalMaster.GetBody().healthComponent.Suicide();
            Assert.True(Arena.RunUntilState<GameOverState>(2f), Arena.Describe());
            CharacterMaster cpu = Arena.Instance.m_currentAICharacterMasters[0];
            Assert.Equal(cpu, ((GameOverState)Arena.CurrentState).winnerMaster);
            Arena.RunFor(0.1f);
            // Exactly one ForceSpectate exists and it targets the CPU's body. The scene camera
            // sits 3 up and 8 back from that body, to within 0.01.
            Assert.Equal(cpu.GetBody().gameObject, Object.FindObjectsOfType<ForceSpectate>().Single().target);
            Assert.True(Vector3.Distance(cpu.GetBody().transform.position + new Vector3(0f, 3f, -8f), CameraRigController.readOnlyInstancesList[0].sceneCam.transform.position) < 0.01f);
            Assert.True(Arena.RunUntil(() => Run.instance.isGameOverServer, 4f));
            Arena.RunFor(0.1f);
            // A CPU win leaves the local player with no lunar coins.
            Assert.Equal(0u, Arena.LocalMaster.playerCharacterMasterController.networkUser.lunarCoins);
        }

        [Fact]
        public void Mode_data_is_refreshed_every_half_second_in_multiplayer_and_survives_the_wire()
        {
            // Two players make the run multiplayer, where the mode data is pushed on a timer.
            Arena.StartMatch(cpus: 1, players: 2);
            Assert.True(RoR2Application.isInMultiPlayer);
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            int errors = EngineLoop.Errors.Count;
            var times = new List<float>();
            // Forty ticks of 0.05 s cover 2 s. With a refresh every half second, the synced round
            // time takes 4 or 5 distinct values, depending on where the first refresh falls.
            for (int i = 0; i < 40; i++)
            {
                EngineLoop.Tick(0.05f);
                times.Add(Arena.Data.currentRoundTime);
            }
            Assert.InRange(times.Distinct().Count(), 4, 5);
            // The synced time may differ from the state's own timer by no more than 0.55 s.
            Assert.InRange(Arena.Data.currentRoundTime - ((LobbyWaitFarmingState)Arena.CurrentState).GetRoundTimer(), 0f, 0.55f);
            Assert.Equal("Farming Preparation", Arena.Data.currentStateDisplayName);
            Assert.Equal(1, Arena.Data.currentRound);
            Assert.Equal(Arena.Instance.GetKombatArenaRules(), Arena.Data.m_cachedKombatArenaRules);
            // No engine errors were logged during the refresh ticks.
            Assert.Equal(errors, EngineLoop.Errors.Count);

            NetworkedGameModeData sent = Arena.Data;
            // The participant array is cloned, and fields are set to non-default values. A field
            // the writer skipped would then show up as a mismatch.
            sent.participantDatas = (ParticipantData[])sent.participantDatas.Clone();
            sent.participantDatas[1].SetTraitIndex(4);
            sent.participantDatas[2].totalMoneyEarnt = 77;
            sent.participantDatas[2].betMultiplier = 1.75f;
            sent.participantDatas[0].AddDuelResult(true);
            sent.participantDataDuelIndexes = new[] { 2, 0 };
            sent.lastWinnerParticipantDataIndex = 2;
            var writer = new NetworkWriter();
            // Written and read back through the manager's own serialiser pair.
            NetworkedGameModeManager.WriteNetworkedGameModeData(writer, sent);
            NetworkedGameModeData got = NetworkedGameModeManager.ReadNetworkedGameModeData(new NetworkReader(writer));
            Assert.Equal((sent.isBuiltAndReady, sent.m_cachedKombatArenaRules, sent.currentRoundTime, sent.currentRoundTimeRatio, sent.currentRound, sent.currentStateDisplayName, sent.lastWinnerParticipantDataIndex),
                (got.isBuiltAndReady, got.m_cachedKombatArenaRules, got.currentRoundTime, got.currentRoundTimeRatio, got.currentRound, got.currentStateDisplayName, got.lastWinnerParticipantDataIndex));
            Assert.Equal(sent.participantDataDuelIndexes, got.participantDataDuelIndexes);
            // Each participant's fields are compared as one tuple, in order.
            System.Func<ParticipantData, object> fields = p => (p.characterBodyGO, p.isAi, p.isDeadAndOutOfLives, p.m_bestMasterName, p.duelWins, p.duelTotal, p.totalBetMoney, p.betMultiplier, p.traitIndex, p.traitAssigned, p.totalMoneyEarnt);
            Assert.Equal(sent.participantDatas.Select(fields), got.participantDatas.Select(fields));
            // The player's master can be resolved from the deserialised data.
            Assert.Equal(Arena.LocalMaster, got.participantDatas[0].GetCharacterMaster());
        }

        [Fact]
        public void Every_mode_command_reaches_the_clients_through_its_rpc()
        {
            Arena.StartMatch(cpus: 1);
            int chat = Chat.readOnlyLog.Count;
            Assert.True(Arena.RunUntilState<LobbyWaitFarmingState>(10f), Arena.Describe());
            Arena.RunFor(0.1f);
            NetworkedGameModeManager m = NetworkedGameModeManager.instance;
            CharacterMaster cpuMaster = Arena.Instance.m_currentAICharacterMasters[0];
            GameObject me = Arena.LocalMaster.GetBody().gameObject, cpu = cpuMaster.GetBody().gameObject;
            // The event count is taken first, so only events from these commands are checked.
            int posted = AkSoundEngine.postedEvents.Count;
            m.CallCmdPlaySoundEvent(cpu, 101u);
            m.CallCmdPlayMusicEvent(cpu, 102u);
            m.CallCmdPlayAnnouncerSoundEvent(103u);
            m.CallCmdPlayExclusiveAnnouncerSoundEvent(cpu, 104u);
            m.CallCmdPlayExclusiveAnnouncerSoundEvent(me, 105u);
            m.CallCmdPlayAnnouncerGameOverSound(me);
            m.CallCmdSetCurrentMusic(106u);
            m.CallCmdSpawnAboveHeadFX(cpu, "BetWinningFXGO", 1f);
            m.CallCmdForceSpectateBody(cpu, true);
            m.AddRerollCount(-2);
            m.CallRpcResetRerolls();
            m.CallRpcNotifyGrantLunarCoins(Arena.LocalMaster.gameObject, 4);
            m.CallRpcNotifyGrantLunarCoins(cpuMaster.gameObject, 5);
            m.SendPopUpTextToAll("Hello arena");
            m.CallRpcAllPlayVideoClip("KO");
            // All the commands and RPCs above are issued first; a single tick follows before
            // anything is checked.
            EngineLoop.Tick(0.05f);

            var events = AkSoundEngine.postedEvents.Skip(posted).ToList();
            // Sound and music events play on the object they were given. The plain announcer plays
            // on the plugin's object.
            Assert.Contains(events, e => e.eventId == 101u && e.gameObject == cpu);
            Assert.Contains(events, e => e.eventId == 102u && e.gameObject == cpu);
            Assert.Contains(events, e => e.eventId == 103u && e.gameObject == KingKombatArenaMainPlugin.instance.gameObject);
            // The exclusive announcer event posts only for the local player's body: 104, aimed at
            // the CPU, is absent, while 105 is posted.
            Assert.DoesNotContain(events, e => e.eventId == 104u);
            Assert.Contains(events, e => e.eventId == 105u);
            Assert.Contains(events, e => e.eventId == KombatArenaSounds.ka_announcer_youwin);
            // Music 106 is posted exactly once and is still playing. Setting the music to 0 later
            // stops it.
            uint music = events.Single(e => e.eventId == 106u).playingId;
            Assert.True(AkSoundEngine.IsPlaying(music));
            Transform fx = cpu.GetComponentsInChildren<Transform>().Single(t => t.name.StartsWith("BetWinningFXGO"));
            // The above-head effect sits 2.2 up on the CPU's body.
            Assert.Equal(new Vector3(0f, 2.2f, 0f), fx.localPosition);
            Assert.Equal(cpu, Object.FindObjectsOfType<ForceSpectate>().Single().target);
            // After AddRerollCount(-2), the reset RPC brings the count back to the cached rules'
            // value.
            Assert.Equal(Arena.Data.m_cachedKombatArenaRules.rerollCount, m.GetRerollCount());
            // The coin notice reaches chat only for the local master: 4 coins is announced, 5 for
            // the CPU is not.
            Assert.Contains("You earned 4 lunar coins!", Chat.readOnlyLog.Last());
            Assert.DoesNotContain(Chat.readOnlyLog.Skip(chat), l => l.Contains("You earned 5"));
            Assert.Contains("Hello arena", GUI.Drawn);
            Assert.Contains(Object.FindObjectsOfType<VideoPlayer>(), v => v.isPlaying && v.clip.name == "KO");

            // Clearing the music and ending the spectating; 1.1 s later the music has stopped, no
            // ForceSpectate is left and the effect spawned with 1 s is gone.
            m.CallCmdSetCurrentMusic(0u);
            m.CallCmdForceSpectateBody(cpu, false);
            Arena.RunFor(1.1f);
            Assert.False(AkSoundEngine.IsPlaying(music));
            Assert.Empty(Object.FindObjectsOfType<ForceSpectate>());
            Assert.DoesNotContain(cpu.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("BetWinningFXGO"));
        }

        /// <summary>
        /// Kills every monster-team body and returns true, so it can be used inside a RunUntil
        /// condition. The array copy lets the body list change during the loop.
        /// </summary>
        private static bool KillMonsters()
        {
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.Where(b => b.teamComponent.teamIndex == TeamIndex.Monster).ToArray())
                body.healthComponent.Suicide();
            return true;
        }

        /// <summary>
        /// Transform of the single SpectatorTVUI. Its root holds the TV camera and the winner
        /// display.
        /// </summary>
        private static Transform Tv() => Object.FindObjectOfType<SpectatorTVUI>().transform;
    }
}
