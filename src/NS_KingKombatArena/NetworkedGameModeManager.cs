/*
 * Keeps the arena game mode's shared state and one-off events (pop-ups, effects, sounds, music,
 * spectating, bans, video clips, rerolls and coin notices) in step between the server and every
 * client. On the server, Update rebuilds a NetworkedGameModeData snapshot from the current arena
 * state every half second and pushes it to clients; clients only overwrite their copy with what
 * arrives. Most events go from a public Cmd method to a matching Rpc method, which each client
 * turns into a local action, often only for the client whose character is involved. The static
 * constructor ties numeric ids to Invoke methods that read arguments back in exactly the order the
 * Call methods wrote them. The static instance is valid only between Start and OnDestroy.
 */
using BepInEx.Configuration;
using NS_KingModUtilities;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
    /// <summary>
    /// NetworkBehaviour holding the snapshot, the bet manager and this client's reroll count. It is
    /// reached through the static instance field.
    /// </summary>
    public class NetworkedGameModeManager : NetworkBehaviour
    {
        /// <summary>
        /// Runs once per type before first use. It registers every command and RPC id with a
        /// delegate, so an incoming message carrying one of these ids reaches the right Invoke
        /// method. Each id here must match what the matching Call method writes with
        /// WritePackedUInt32, or messages will reach the wrong handler or none.
        /// </summary>
        static NetworkedGameModeManager()
        {
            // Commands
            NetworkedGameModeManager.kCmdCmdSendNetworkedGameModeData = 2017462456;
            NetworkedGameModeManager.kCmdCmdSendPopUpText = -770569705;
            NetworkedGameModeManager.kCmdCmdSpawnAboveHeadFX = -447224048;
            NetworkedGameModeManager.kCmdCmdPlayExclusiveAnnouncerSoundEvent = -909686944;
            NetworkedGameModeManager.kCmdCmdPlayAnnouncerGameOverSound = 1042403504;
            NetworkedGameModeManager.kCmdCmdPlayMusicEvent = 1301002531;
            NetworkedGameModeManager.kCmdCmdPlayAnnouncerSoundEvent = -902627184;
            NetworkedGameModeManager.kCmdCmdPlaySoundEvent = 1194658843;
            NetworkedGameModeManager.kCmdCmdSetCurrentMusic = -1782053972;
            NetworkedGameModeManager.kCmdCmdForceSpectateBody = -1873579388;
            // Each command id is paired with the Invoke method of the same name, which reads that
            // command's arguments.
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdSendNetworkedGameModeData, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdSendNetworkedGameModeData));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdSendPopUpText, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdSendPopUpText));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdSpawnAboveHeadFX, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdSpawnAboveHeadFX));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdPlayExclusiveAnnouncerSoundEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdPlayExclusiveAnnouncerSoundEvent));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdPlayAnnouncerGameOverSound, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdPlayAnnouncerGameOverSound));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdPlayMusicEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdPlayMusicEvent));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdPlayAnnouncerSoundEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdPlayAnnouncerSoundEvent));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdPlaySoundEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdPlaySoundEvent));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdSetCurrentMusic, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdSetCurrentMusic));
            NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kCmdCmdForceSpectateBody, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeCmdCmdForceSpectateBody));

            // RPCs
            NetworkedGameModeManager.kRpcRpcSendNetworkedGameModeData = 1704664477;
            NetworkedGameModeManager.kRpcRpcSendPopUpText = -10526122;
            NetworkedGameModeManager.kRpcRpcSpawnAboveHeadFX = 1592077467;
            NetworkedGameModeManager.kRpcRpcPlayExclusiveAnnouncerSoundEvent = 1742911799;
            NetworkedGameModeManager.kRpcRpcPlayAnnouncerGameOverSound = -1455661973;
            NetworkedGameModeManager.kRpcRpcPlayMusicEvent = -2031535624;
            NetworkedGameModeManager.kRpcRpcPlayAnnouncerSoundEvent = 797921737;
            NetworkedGameModeManager.kRpcRpcPlaySoundEvent = 817487496;
            NetworkedGameModeManager.kRpcRpcSetCurrentMusic = -1077455579;
            NetworkedGameModeManager.kRpcRpcForceSpectateBody = -359449403;
            NetworkedGameModeManager.kRpcRpcSendItemAndEquipmentBans = -1801621453;
            NetworkedGameModeManager.kRpcRpcAllPlayVideoClip = 1121659069;
            NetworkedGameModeManager.kRpcRpcResetRerolls = -1819090343;
            NetworkedGameModeManager.kRpcRpcNotifyGrantLunarCoins = 85444286;
            // RPC ids are a separate table from command ids. The last four RPCs here have no
            // command counterpart and are sent by calling their Call methods on the server
            // directly.
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcSendNetworkedGameModeData, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcSendNetworkedGameModeData));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcSendPopUpText, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcSendPopUpText));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcSpawnAboveHeadFX, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcSpawnAboveHeadFX));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcPlayExclusiveAnnouncerSoundEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcPlayExclusiveAnnouncerSoundEvent));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcPlayAnnouncerGameOverSound, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcPlayAnnouncerGameOverSound));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcPlayMusicEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcPlayMusicEvent));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcPlayAnnouncerSoundEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcPlayAnnouncerSoundEvent));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcPlaySoundEvent, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcPlaySoundEvent));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcSetCurrentMusic, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcSetCurrentMusic));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcForceSpectateBody, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcForceSpectateBody));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcSendItemAndEquipmentBans, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcSendItemAndEquipmentBans));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcAllPlayVideoClip, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcAllPlayVideoClip));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcResetRerolls, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcResetRerolls));
            NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedGameModeManager), NetworkedGameModeManager.kRpcRpcNotifyGrantLunarCoins, new NetworkBehaviour.CmdDelegate(NetworkedGameModeManager.InvokeRpcRpcNotifyGrantLunarCoins));

            // Network CRC
            NetworkCRC.RegisterBehaviour("NetworkedGameModeManager", 0);
        }

        /// <summary>
        /// Seconds between snapshot sends. At 0.5 the server sends about twice a second, whatever
        /// the frame rate.
        /// </summary>
        const float DATA_SEND_INTERVAL = 0.5f;
        /// <summary>
        /// Counts down by frame time; it starts at zero, so the first active server Update sends at
        /// once.
        /// </summary>
        float m_dataSendTimer;

        /// <summary>
        /// Latest game mode snapshot. The server writes it in place each send, and clients replace
        /// it whole in OnDataReceived.
        /// </summary>
        public NetworkedGameModeData m_currentNetworkedGameModeData;
        /// <summary>
        /// Created in Start. It is queried for bet totals and told to recalculate multipliers while
        /// a duel is being prepared.
        /// </summary>
        public BetManager m_betManager;

        /// <summary>
        /// Set in Start and cleared in OnDestroy, so it is null before Start and after destruction.
        /// </summary>
        public static NetworkedGameModeManager instance;

        /// <summary>
        /// Kept per client and never put in the snapshot. It is set from the rules by ResetRerolls
        /// and changed by AddRerollCount.
        /// </summary>
        int m_localRerollCount;

        /// <summary>
        /// Subscribes before Start runs, so a HUD setup that finishes early still calls InitHUD.
        /// </summary>
        private void Awake()
        {
            // The handler is removed in OnDestroy; otherwise the static event would keep calling
            // into a destroyed component.
            UIManager.s_onSetupHUDEnd += InitHUD;
        }

        /// <summary>
        /// Hooks the game mode HUD element to this manager once the HUD is built. If the element is
        /// missing or Init fails, the HUD stays inactive.
        /// </summary>
        void InitHUD()
        {
            UI_GameModeHUD gameModeHUD = UIManager.Get().FindHUDUIElement("UI_GameModeHUD") as UI_GameModeHUD;
            if (gameModeHUD != null)
            {
                // The HUD is shown only when Init reports success.
                if (gameModeHUD.Init(this))
                {
                    gameModeHUD.SetUIActive(true);
                }
            }
        }

        /// <summary>
        /// Sets up the singleton, bet manager and snapshot before any Update can send data.
        /// </summary>
        void Start()
        {
            MainPlugin.DebugWarning("NetworkedGameModeManager::Start()");
            instance = this;
            m_betManager = new BetManager();
            // Must run before UpdateDataSending first reads or sends the snapshot.
            m_currentNetworkedGameModeData.Init();
        }

        /// <summary>
        /// Runs on every peer. UpdateDataSending returns at once unless this is an active server
        /// with the mode on.
        /// </summary>
        void Update()
        {
            UpdateDataSending();

            // Debug-only key that grants one extra local reroll.
            if (MainPlugin.DEBUG_MODE && Input.GetKeyDown(KeyCode.Keypad3))
            {
                m_localRerollCount++;
            }
        }

        /// <summary>
        /// Clears the singleton and unhooks the HUD event, undoing Start and Awake.
        /// </summary>
        private void OnDestroy()
        {
            instance = null;
            UIManager.s_onSetupHUDEnd -= InitHUD;
        }

        /// <summary>
        /// Refills the local reroll count from the rules in the current snapshot. On a client this
        /// is the last received copy, so the result depends on a snapshot having arrived.
        /// </summary>
        public void ResetRerolls()
        {
            m_localRerollCount = m_currentNetworkedGameModeData.m_cachedKombatArenaRules.rerollCount;
        }

        public int GetRerollCount()
        {
            return m_localRerollCount;
        }

        /// <summary>
        /// Negative values subtract, which is how spent rerolls can be taken away.
        /// </summary>
        public void AddRerollCount(int val)
        {
            m_localRerollCount += val;
        }

        /// <summary>
        /// True only when at least one reroll remains. For example, 1 gives true; 0 or -1 give
        /// false.
        /// </summary>
        public bool CanReroll()
        {
            if(GetRerollCount() <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills participantDatas on the server from the arena's cached character masters. Index i
        /// in the array matches index i in that master list. With firstTime set, the array is
        /// reallocated to the master count and isAi is recorded once. Later calls only refresh body
        /// and name for masters still alive.
        /// </summary>
        public void RebuildParticipantDatas(bool firstTime = false)
        {
            // The order of this array fixes the participant indexes used by the duel indexes and
            // by FindParticipantDataIndex.
            CharacterMaster[] allCharacterMasters = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetCachedAllCurrentCharacterMasters();
            MainPlugin.DebugWarning($"RebuildParticipantDatas(); allCharacterMasters.Length = {allCharacterMasters.Length}");

            // Replacing the array drops any earlier per-participant values such as wins or bet
            // totals.
            if(firstTime)
            {
                m_currentNetworkedGameModeData.participantDatas = new ParticipantData[allCharacterMasters.Length];
            }

            for(int i = 0; i < allCharacterMasters.Length; i++)
            {
                CharacterMaster currentCharacterMaster = allCharacterMasters[i];
                // Null or destroyed masters leave their slot as it was.
                if(currentCharacterMaster)
                {
                    // A master is AI when it has no player controller. This is decided only on the
                    // first build.
                    if(firstTime)
                    {
                        m_currentNetworkedGameModeData.participantDatas[i].isAi = currentCharacterMaster.playerCharacterMasterController == null;
                    }

                    // Masters that are dead and out of lives keep their previous body and name, so
                    // a knocked-out player's last body stays recorded.
                    if (!currentCharacterMaster.IsDeadAndOutOfLivesServer())
                    {
                        CharacterBody bodyToCheck = currentCharacterMaster.GetBody();
                        if (bodyToCheck)
                        {
                            // A master without a current body keeps the previous body reference.
                            m_currentNetworkedGameModeData.participantDatas[i].characterBodyGO = bodyToCheck.gameObject;
                            m_currentNetworkedGameModeData.participantDatas[i].m_bestMasterName = MainPlugin.GetBestMasterName(currentCharacterMaster);
                        }
                    }
                }
            }

            // Marks the array as usable. PrepareAndSendData only walks participantDatas after this
            // flag is set.
            m_currentNetworkedGameModeData.isBuiltAndReady = true;
        }

        /// <summary>
        /// Sends a snapshot now without waiting for or resetting the half-second timer.
        /// </summary>
        public void ForcePrepareAndSendData()
        {
            PrepareAndSendData();
        }

        /// <summary>
        /// Runs the send timer on an active server while the game mode is active. When the timer
        /// reaches zero or below, it refills to DATA_SEND_INTERVAL and sends, without counting down
        /// that frame. With a 0.5 timer at 60 fps, that is a send about every 31 frames.
        /// </summary>
        void UpdateDataSending()
        {
            // Clients never build snapshots; they only receive them through
            // RpcSendNetworkedGameModeData.
            if(!NetworkServer.active || !KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE)
            {
                return;
            }

            if (m_dataSendTimer <= 0)
            {
                m_dataSendTimer = DATA_SEND_INTERVAL;
                PrepareAndSendData();
                return;
            }

            m_dataSendTimer -= Time.deltaTime;
        }

        /// <summary>
        /// Updates the server snapshot from the arena state machine, the round counter, living
        /// masters and bets, then broadcasts it in multiplayer. Round timer, state name and duel
        /// indexes change only when the current state is a KombatArenaBaseState; otherwise they
        /// keep their last values.
        /// </summary>
        void PrepareAndSendData()
        {
            // The as-cast yields null for any other state type, which skips the state-dependent
            // fields below.
            KombatArenaBaseState kombatArenaBaseState = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetKombatArenaStateMachine().GetCurrentState() as KombatArenaBaseState;
            if (kombatArenaBaseState != null)
            {
                m_currentNetworkedGameModeData.currentRoundTime = kombatArenaBaseState.GetRoundTimer();
                m_currentNetworkedGameModeData.currentRoundTimeRatio = kombatArenaBaseState.GetRoundTimerRatio();

                List<CharacterMaster> chacterMastersToCheck = null;
                // Only the duel and duel lobby states supply round masters; in any other state the
                // list stays null.
                if(kombatArenaBaseState is DuelCombatState || kombatArenaBaseState is LobbyWaitDuelState)
                {
                    chacterMastersToCheck = kombatArenaBaseState.m_roundCharacterMasters;
                }

                // When there is no duel list, the previous participantDataDuelIndexes array is
                // kept as it was, not cleared.
                if(chacterMastersToCheck != null && chacterMastersToCheck.Count > 0)
                {
                    // One slot per round master, in the state's order. For two duelists the array
                    // holds their two participant indexes.
                    m_currentNetworkedGameModeData.participantDataDuelIndexes = new int[chacterMastersToCheck.Count];

                    for (int i = 0; i < chacterMastersToCheck.Count; i++)
                    {
                        CharacterMaster currentCharacterMaster = chacterMastersToCheck[i];
                        // Maps a master to its slot in participantDatas, so clients can find the
                        // duelists from the array alone.
                        int participantDataIndex = m_currentNetworkedGameModeData.FindParticipantDataIndex(currentCharacterMaster);
                        m_currentNetworkedGameModeData.participantDataDuelIndexes[i] = participantDataIndex;
                    }
                }

                m_currentNetworkedGameModeData.currentStateDisplayName = kombatArenaBaseState.GetDisplayName();
            }

            // Read every send, whatever the current state type.
            m_currentNetworkedGameModeData.currentRound = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetCurrentRound();

            // Skips the per-participant refresh until RebuildParticipantDatas has filled the
            // array.
            if(m_currentNetworkedGameModeData.isBuiltAndReady)
            {
                for (int i = 0; i < m_currentNetworkedGameModeData.participantDatas.Length; i++)
                {
                    // A ref to the element itself, so the writes below change the stored snapshot
                    // entry.
                    ref ParticipantData currentParticipantData = ref m_currentNetworkedGameModeData.AccessParticipantData(i);

                    CharacterMaster characterMaster = currentParticipantData.GetCharacterMaster();
                    // Defaults to true, so a participant whose master can no longer be resolved is
                    // reported as out.
                    bool isDeadAndOutOfLives = true;
                    if(characterMaster)
                    {
                        currentParticipantData.totalBetMoney = m_betManager.GetTotalBetAmount(characterMaster);
                        isDeadAndOutOfLives = characterMaster.IsDeadAndOutOfLivesServer();
                    }

                    // Written for every slot, including those whose master was missing.
                    currentParticipantData.isDeadAndOutOfLives = isDeadAndOutOfLives;
                }
            }

            // Multipliers are recalculated only during duel preparation, and in the same pass just
            // before the snapshot goes out.
            if(m_currentNetworkedGameModeData.IsPreparingDuel())
            {
                m_betManager.RecalculateBetMultipliers();
            }

            // In single player nothing is sent; the local snapshot is already the one the HUD
            // reads.
            if (RoR2Application.isInMultiPlayer)
            {
                // On a host this calls the command body directly, which then calls the RPC send.
                CallCmdSendNetworkedGameModeData(m_currentNetworkedGameModeData);
            }
        }

        /// <summary>
        /// Runs on the server. It only relays the snapshot to all clients.
        /// </summary>
        [Command]
        void CmdSendNetworkedGameModeData(NetworkedGameModeData dataToSend)
        {
            // Server passes this data through to clients first.
            CallRpcSendNetworkedGameModeData(dataToSend);
        }

        /// <summary>
        /// Runs on every client. The host returns early, because its snapshot is already the
        /// source.
        /// </summary>
        [ClientRpc]
        void RpcSendNetworkedGameModeData(NetworkedGameModeData dataToReceive) 
        {
            // Server already has this data, so it can early out here.
            if (NetworkServer.active)
            {
                return;
            }

            OnDataReceived(in dataToReceive);
        }

        /// <summary>
        /// Replaces the whole local snapshot, including participant and duel index arrays that were
        /// rebuilt during reading.
        /// </summary>
        void OnDataReceived(in NetworkedGameModeData dataReceived)
        {
            m_currentNetworkedGameModeData = dataReceived;
        }

        /// <summary>
        /// Shows the text on the calling peer first, then relays it. On the host, RpcSendPopUpText
        /// returns early, so the host shows it only once.
        /// </summary>
        public void SendPopUpTextToAll(string popUpText)
        {
            // Make sure we have the text for the server.

            OnPopUpTextReceived(popUpText);

            // Pass it on to everybody
            CallCmdSendPopUpText(popUpText);
        }

        /// <summary>
        /// Server-side relay of pop-up text to every client.
        /// </summary>
        [Command]
        void CmdSendPopUpText(string popUpText) 
        {
            CallRpcSendPopUpText(popUpText);
        }

        /// <summary>
        /// Client-side display of relayed pop-up text, skipped on the server.
        /// </summary>
        [ClientRpc]
        void RpcSendPopUpText(string popUpText) 
        {
            // Server already has the text above, so it can early out here.
            if (NetworkServer.active)
            {
                return;
            }

            MainPlugin.DebugWarning($"RpcSendPopUpText(); popUpText = {popUpText}");

            OnPopUpTextReceived(popUpText);
        }

        /// <summary>
        /// Every display path ends here. The text is queued on the plugin's pop-up handler.
        /// </summary>
        void OnPopUpTextReceived(string popUpText)
        {
            KingKombatArenaMainPlugin.GetPopUpTextHandler().AddNewPopUpText(popUpText);
        }

        /// <summary>
        /// Sends a winner message only when the master exists and still has a body; otherwise
        /// nothing is shown.
        /// </summary>
        public void SendWinnerPopUpText(CharacterMaster winningCharacterMaster, string extraText)
        {
            if (winningCharacterMaster != null && winningCharacterMaster.GetBody() != null)
            {
                string bestMasterName = MainPlugin.GetBestMasterName(winningCharacterMaster);
                // extraText is appended to the format string before formatting. For example,
                // extraText "!" and a resolved name N give "N Wins!".
                SendPopUpTextToAll(string.Format("{0} Wins" + extraText, bestMasterName));
            }
        }

        /// <summary>
        /// Relays an effect request to all clients by effect asset name, so every peer spawns its
        /// own copy.
        /// </summary>
        [Command]
        public void CmdSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            CallRpcSpawnAboveHeadFX(winnerBodyGO, fxToSpawnName, duration);
        }

        /// <summary>
        /// Runs on every client, host included, since there is no server early-out here.
        /// </summary>
        [ClientRpc]
        void RpcSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            InternalSpawnAboveHeadFX(winnerBodyGO, fxToSpawnName, duration);
        }

        /// <summary>
        /// Spawns the named effect asset, attaches it above the given body and removes it after
        /// duration seconds.
        /// </summary>
        void InternalSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            // Spawned at the origin; the parenting below then moves it to the body.
            GameObject fxToSpawn = MainPlugin.SpawnFX(AssetFinder.FindAsset(fxToSpawnName).assetGO, Vector3.zero, Quaternion.identity);
            // Parenting makes the effect follow the body as it moves.
            fxToSpawn.transform.SetParent(winnerBodyGO.transform);
            // Local offset of 2.2 units up the body's Y axis, applied after parenting so it is
            // relative to the body.
            fxToSpawn.transform.localPosition = new Vector3(0f, 2.2f, 0f);
            // Destroyed after duration seconds. A body destroyed earlier takes the child effect
            // with it.
            Destroy(fxToSpawn, duration);
        }

        /// <summary>
        /// Relays a sound meant for one player only. Every client receives it, and the RPC filters.
        /// </summary>
        [Command]
        public void CmdPlayExclusiveAnnouncerSoundEvent(GameObject bodyGO, uint soundID)
        {
            CallRpcPlayExclusiveAnnouncerSoundEvent(bodyGO, soundID);
        }

        /// <summary>
        /// Plays the sound only on the client whose cached local master owns bodyGO. Any missing
        /// link in the body, CharacterBody and master chain drops it silently.
        /// </summary>
        [ClientRpc]
        void RpcPlayExclusiveAnnouncerSoundEvent(GameObject bodyGO, uint soundID)
        {
            if(!bodyGO)
            {
                return;
            }

            CharacterBody body = bodyGO.GetComponent<CharacterBody>();
            if(!body)
            {
                return;
            }

            CharacterMaster master = body.master;
            if(!master)
            {
                return;
            }

            // Compares against this client's own master, so other clients ignore the event.
            if(master != KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster)
            {
                return;
            }

            KingKombatArenaMainPlugin.PlayAnnouncerSoundEvent(soundID);
        }

        /// <summary>
        /// Relays the game-over announcement for the winning body.
        /// </summary>
        [Command]
        public void CmdPlayAnnouncerGameOverSound(GameObject winnerBodyGO)
        {
            CallRpcPlayAnnouncerGameOverSound(winnerBodyGO);
        }

        /// <summary>
        /// Plays the win line only for the client controlling the winner, after the same body,
        /// CharacterBody and master checks as the exclusive sound event.
        /// </summary>
        [ClientRpc]
        void RpcPlayAnnouncerGameOverSound(GameObject winnerBodyGO)
        {
            if (!winnerBodyGO)
            {
                return;
            }

            CharacterBody body = winnerBodyGO.GetComponent<CharacterBody>();
            if (!body)
            {
                return;
            }

            CharacterMaster master = body.master;
            if (!master)
            {
                return;
            }

            if (master != KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster)
            {
                return;
            }

            KingKombatArenaMainPlugin.PlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_youwin);
        }

        /// <summary>
        /// Relays a music event played from a given source object.
        /// </summary>
        [Command]
        public void CmdPlayMusicEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            CallRpcPlayMusicEvent(soundSourceGO, soundIDToPlay);
        }

        /// <summary>
        /// Each client checks its own EnableMusic setting, so a client can mute music while others
        /// still hear it.
        /// </summary>
        [ClientRpc]
        void RpcPlayMusicEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            if(Configuration.EnableMusic.Value == false)
            {
                return;
            }

            MainPlugin.PlaySoundEvent(soundSourceGO, soundIDToPlay);
        }

        /// <summary>
        /// Relays an announcer sound that every client plays.
        /// </summary>
        [Command]
        public void CmdPlayAnnouncerSoundEvent(uint soundIDToPlay)
        {
            CallRpcPlayAnnouncerSoundEvent(soundIDToPlay);
        }

        /// <summary>
        /// Plays on every client, host included, with no owner filter.
        /// </summary>
        [ClientRpc]
        void RpcPlayAnnouncerSoundEvent(uint soundIDToPlay)
        {
            KingKombatArenaMainPlugin.PlayAnnouncerSoundEvent(soundIDToPlay);
        }


        /// <summary>
        /// Relays a sound event on a source object to all clients.
        /// </summary>
        [Command]
        public void CmdPlaySoundEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            CallRpcPlaySoundEvent(soundSourceGO, soundIDToPlay);
        }

        /// <summary>
        /// Unlike music, this plays whatever the EnableMusic setting is.
        /// </summary>
        [ClientRpc]
        void RpcPlaySoundEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            MainPlugin.PlaySoundEvent(soundSourceGO, soundIDToPlay);
        }

        /// <summary>
        /// Relays a change of the current music track.
        /// </summary>
        [Command]
        public void CmdSetCurrentMusic(uint musicSoundID)
        {
            CallRpcSetCurrentMusic(musicSoundID);
        }

        /// <summary>
        /// Each client updates its own plugin music state.
        /// </summary>
        [ClientRpc]
        void RpcSetCurrentMusic(uint musicSoundID)
        {
            KingKombatArenaMainPlugin.instance.SetCurrentMusic(musicSoundID);
        }


        /// <summary>
        /// Adds up the lives count over all participants in the current snapshot and reports a
        /// final battle when exactly 2 remain. For example, lives 1, 1, 0 give 2 and true; lives 2
        /// and 1 give 3 and false. On a client the answer reflects the last snapshot received.
        /// </summary>
        public bool IsFinalBattle()
        {
            int livesCount = 0;
            // Iterates the snapshot array, so participantDatas must not be null when this is
            // called.
            foreach (ParticipantData participantData in m_currentNetworkedGameModeData.participantDatas)
            {
                livesCount += participantData.GetLivesCount();
            }

            // if total remaining lives on clients are 2, then this is a final battle because it can only be
            // left with 2 opponents remaining on final battle.
            return livesCount == 2;
        }

        /// <summary>
        /// Relays a request to switch forced spectating of a body on or off.
        /// </summary>
        [Command]
        public void CmdForceSpectateBody(GameObject bodyGO, bool doSpectate)
        {
            CallRpcForceSpectateBody(bodyGO, doSpectate);
        }

        /// <summary>
        /// doSpectate picks between enabling and disabling forced spectating of bodyGO on each
        /// client.
        /// </summary>
        [ClientRpc]
        void RpcForceSpectateBody(GameObject bodyGO, bool doSpectate)
        {
            if(doSpectate)
            {
                KombatArenaInstance.EnableForceSpectate(bodyGO);
            }
            else
            {
                KombatArenaInstance.DisableForceSpectate(bodyGO);
            }
        }

        /// <summary>
        /// Clients parse the ban string and apply it to the current run's drop tables.
        /// </summary>
        [ClientRpc]
        public void RpcSendItemAndEquipmentBans(string bannedItemAndEquipmentString)
        {
            // Need the bans for server before sending to client, so it can early out.
            if (NetworkServer.active)
            {
                return;
            }

            // The same string feeds both lookups; item and equipment entries are separated by the
            // Bans helpers.
            List<ItemDef> bannedItemList = Bans.GetBannedItemsList(KingUtil.CreateListFromString(bannedItemAndEquipmentString));
            List<EquipmentDef> bannedEquipmentList = Bans.GetBannedEquipmentList(KingUtil.CreateListFromString(bannedItemAndEquipmentString));

            // Applied to Run.instance, so this needs an active run on the client when the RPC
            // arrives.
            Bans.ProcessDropTableBans(Run.instance, bannedItemList, bannedEquipmentList);

            MainPlugin.DebugWarning("SendItemAndEquipmentBans(); data recieved, called ProcessDropTableBans()!");
        }

        /// <summary>
        /// Plays the named clip on every client's game mode HUD.
        /// </summary>
        [ClientRpc]
        public void RpcAllPlayVideoClip(string clipName)
        {
            UI_GameModeHUD gameModeHUD = UIManager.Get().FindHUDUIElement("UI_GameModeHUD") as UI_GameModeHUD;
            gameModeHUD.PlayClip(clipName);
        }

        /// <summary>
        /// Plays the clip only on the client with authority over the given master.
        /// </summary>
        [ClientRpc]
        public void RpcPlayVideoClip(string clipName, GameObject characterMasterGO)
        {
            MainPlugin.DebugWarning("RpcPlayVideoClip()");
            CharacterMaster characterMaster = characterMasterGO.GetComponent<CharacterMaster>();
            // hasAuthority limits playback to the owning peer.
            if (characterMaster != null && characterMaster.hasAuthority)
            {
                MainPlugin.DebugWarning("RpcPlayVideoClip(): hasAuthority");
                UI_GameModeHUD gameModeHUD = UIManager.Get().FindHUDUIElement("UI_GameModeHUD") as UI_GameModeHUD;
                gameModeHUD.PlayClip(clipName);
            }
        }

        /// <summary>
        /// Makes every client, host included, refill its own local reroll count from its current
        /// snapshot rules.
        /// </summary>
        [ClientRpc]
        public void RpcResetRerolls()
        {
            ResetRerolls();
        }

        /// <summary>
        /// Shows a chat notice about earned lunar coins only to the player whose master is given.
        /// </summary>
        [ClientRpc]
        public void RpcNotifyGrantLunarCoins(GameObject characterMasterGO, int lunarCoinCount)
        {
            if(characterMasterGO == null)
            {
                return;
            }

            CharacterMaster characterMaster = characterMasterGO.GetComponent<CharacterMaster>();
            if(characterMaster == null)
            {
                return;
            }

            // Every other client returns here, so only the recipient sees the message.
            if(characterMaster != KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster)
            {
                return;
            }

            // The count is inserted as written. For example, 5 gives "You earned 5 lunar coins!"
            // in the lunar coin color.
            Chat.AddMessage(Util.GenerateColoredString($"You earned {lunarCoinCount} lunar coins!", ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin)));
        }

        #region Reflection Functions
        /// <summary>
        /// Command entry point. It refuses to run where no server is active, then reads the
        /// snapshot in the same field order WriteNetworkedGameModeData uses.
        /// </summary>
        protected static void InvokeCmdCmdSendNetworkedGameModeData(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSendNetworkedGameModeData called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdSendNetworkedGameModeData(ReadNetworkedGameModeData(reader));
        }
        /// <summary>
        /// Reads one string, matching the single Write in CallCmdSendPopUpText.
        /// </summary>
        protected static void InvokeCmdCmdSendPopUpText(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSendPopUpText called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdSendPopUpText(reader.ReadString());
        }
        /// <summary>
        /// Reads the game object, then the string, then the float, which is the order
        /// CallCmdSpawnAboveHeadFX writes them.
        /// </summary>
        protected static void InvokeCmdCmdSpawnAboveHeadFX(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSpawnAboveHeadFX called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdSpawnAboveHeadFX(reader.ReadGameObject(), reader.ReadString(), reader.ReadSingle());
        }
        /// <summary>
        /// Reads the body object, then the packed sound id.
        /// </summary>
        protected static void InvokeCmdCmdPlayExclusiveAnnouncerSoundEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPlayExclusiveAnnouncerSoundEvent called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdPlayExclusiveAnnouncerSoundEvent(reader.ReadGameObject(), reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Reads only the winner body object.
        /// </summary>
        protected static void InvokeCmdCmdPlayAnnouncerGameOverSound(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPlayAnnouncerGameOverSound called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdPlayAnnouncerGameOverSound(reader.ReadGameObject());
        }
        /// <summary>
        /// Reads the source object, then the packed sound id.
        /// </summary>
        protected static void InvokeCmdCmdPlayMusicEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPlayMusicEvent called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdPlayMusicEvent(reader.ReadGameObject(), reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Reads a single packed sound id.
        /// </summary>
        protected static void InvokeCmdCmdPlayAnnouncerSoundEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPlayAnnouncerSoundEvent called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdPlayAnnouncerSoundEvent(reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Same layout as the music event: object, then packed id.
        /// </summary>
        protected static void InvokeCmdCmdPlaySoundEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPlaySoundEvent called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdPlaySoundEvent(reader.ReadGameObject(), reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Reads a single packed music id.
        /// </summary>
        protected static void InvokeCmdCmdSetCurrentMusic(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCurrentMusic called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdSetCurrentMusic(reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Reads the body object, then the spectate flag.
        /// </summary>
        protected static void InvokeCmdCmdForceSpectateBody(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdForceSpectateBody called on client.");
                return;
            }
            ((NetworkedGameModeManager)obj).CmdForceSpectateBody(reader.ReadGameObject(), reader.ReadBoolean());
        }
        /// <summary>
        /// Client-side sender for the snapshot command. The host skips serialization and calls the
        /// command body directly. Other clients write a header, the command id, this object's netId
        /// and the snapshot.
        /// </summary>
        public void CallCmdSendNetworkedGameModeData(NetworkedGameModeData dataToSend)
        {
            // Needs an active local client; otherwise it logs and sends nothing.
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSendNetworkedGameModeData called on server.");
                return;
            }

            // On the host the data never goes over the wire; the command body runs in the same
            // frame.
            if (isServer)
            {
                CmdSendNetworkedGameModeData(dataToSend);
                return;
            }

            // The write order from here on must match what the server reads before dispatching to
            // InvokeCmdCmdSendNetworkedGameModeData.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSendNetworkedGameModeData);
            // The netId tells the receiver which object's command this is.
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // Uses the same serializer the RPC path uses, so both directions share one field
            // order.
            WriteNetworkedGameModeData(networkWriter, dataToSend);
            SendCommandInternal(networkWriter, 0, "CmdSendNetworkedGameModeData");
        }
        /// <summary>
        /// Same pattern as the snapshot command, carrying one string.
        /// </summary>
        public void CallCmdSendPopUpText(string popUpText)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSendPopUpText called on server.");
                return;
            }

            if (isServer)
            {
                CmdSendPopUpText(popUpText);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSendPopUpText);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(popUpText);
            SendCommandInternal(networkWriter, 0, "CmdSendPopUpText");
        }
        /// <summary>
        /// Writes the object, name and duration in the order InvokeCmdCmdSpawnAboveHeadFX reads
        /// them.
        /// </summary>
        public void CallCmdSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSpawnAboveHeadFX called on server.");
                return;
            }

            if (isServer)
            {
                CmdSpawnAboveHeadFX(winnerBodyGO, fxToSpawnName, duration);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSpawnAboveHeadFX);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(winnerBodyGO);
            networkWriter.Write(fxToSpawnName);
            networkWriter.Write(duration);
            SendCommandInternal(networkWriter, 0, "CmdSpawnAboveHeadFX");
        }
        /// <summary>
        /// Writes the body, then the sound id packed as a variable-length integer.
        /// </summary>
        public void CallCmdPlayExclusiveAnnouncerSoundEvent(GameObject bodyGO, uint soundID)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPlayExclusiveAnnouncerSoundEvent called on server.");
                return;
            }

            if (isServer)
            {
                CmdPlayExclusiveAnnouncerSoundEvent(bodyGO, soundID);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPlayExclusiveAnnouncerSoundEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(bodyGO);
            networkWriter.WritePackedUInt32(soundID);
            SendCommandInternal(networkWriter, 0, "CmdPlayExclusiveAnnouncerSoundEvent");
        }
        /// <summary>
        /// Carries only the winner body.
        /// </summary>
        public void CallCmdPlayAnnouncerGameOverSound(GameObject winnerBodyGO)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPlayAnnouncerGameOverSound called on server.");
                return;
            }

            if (isServer)
            {
                CmdPlayAnnouncerGameOverSound(winnerBodyGO);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPlayAnnouncerGameOverSound);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(winnerBodyGO);
            SendCommandInternal(networkWriter, 0, "CmdPlayAnnouncerGameOverSound");
        }
        /// <summary>
        /// Writes the source object, then the packed sound id.
        /// </summary>
        public void CallCmdPlayMusicEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPlayMusicEvent called on server.");
                return;
            }

            if (isServer)
            {
                CmdPlayMusicEvent(soundSourceGO, soundIDToPlay);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPlayMusicEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(soundSourceGO);
            networkWriter.WritePackedUInt32(soundIDToPlay);
            SendCommandInternal(networkWriter, 0, "CmdPlayMusicEvent");
        }
        /// <summary>
        /// Carries one packed sound id.
        /// </summary>
        public void CallCmdPlayAnnouncerSoundEvent(uint soundIDToPlay)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPlayAnnouncerSoundEvent called on server.");
                return;
            }

            if (isServer)
            {
                CmdPlayAnnouncerSoundEvent(soundIDToPlay);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPlayAnnouncerSoundEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(soundIDToPlay);
            SendCommandInternal(networkWriter, 0, "CmdPlayAnnouncerSoundEvent");
        }
        /// <summary>
        /// Same layout as the music event sender.
        /// </summary>
        public void CallCmdPlaySoundEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPlaySoundEvent called on server.");
                return;
            }

            if (isServer)
            {
                CmdPlaySoundEvent(soundSourceGO, soundIDToPlay);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPlaySoundEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(soundSourceGO);
            networkWriter.WritePackedUInt32(soundIDToPlay);
            SendCommandInternal(networkWriter, 0, "CmdPlaySoundEvent");
        }
        /// <summary>
        /// Carries one packed music id.
        /// </summary>
        public void CallCmdSetCurrentMusic(uint musicSoundID)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetCurrentMusic called on server.");
                return;
            }

            if (isServer)
            {
                CmdSetCurrentMusic(musicSoundID);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSetCurrentMusic);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(musicSoundID);
            SendCommandInternal(networkWriter, 0, "CmdSetCurrentMusic");
        }
        /// <summary>
        /// Writes the body, then the spectate flag.
        /// </summary>
        public void CallCmdForceSpectateBody(GameObject bodyGO, bool doSpectate)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdForceSpectateBody called on server.");
                return;
            }

            if (isServer)
            {
                CmdForceSpectateBody(bodyGO, doSpectate);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdForceSpectateBody);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(bodyGO);
            networkWriter.Write(doSpectate);
            SendCommandInternal(networkWriter, 0, "CmdForceSpectateBody");
        }
        /// <summary>
        /// RPC entry point on clients. It reads the snapshot and hands it to
        /// RpcSendNetworkedGameModeData, where the host's copy is ignored.
        /// </summary>
        protected static void InvokeRpcRpcSendNetworkedGameModeData(NetworkBehaviour obj, NetworkReader reader)
        {
            // Logs and drops the call where no client is active.
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendNetworkedGameModeData called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcSendNetworkedGameModeData(ReadNetworkedGameModeData(reader));
            }
        }
        /// <summary>
        /// Reads the pop-up string for RpcSendPopUpText.
        /// </summary>
        protected static void InvokeRpcRpcSendPopUpText(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendPopUpText called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcSendPopUpText(reader.ReadString());
            }
        }
        /// <summary>
        /// Reads object, string and float in the order CallRpcSpawnAboveHeadFX wrote them.
        /// </summary>
        protected static void InvokeRpcRpcSpawnAboveHeadFX(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSpawnAboveHeadFX called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcSpawnAboveHeadFX(reader.ReadGameObject(), reader.ReadString(), reader.ReadSingle());
            }
        }
        /// <summary>
        /// Reads the body, then the packed id.
        /// </summary>
        protected static void InvokeRpcRpcPlayExclusiveAnnouncerSoundEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcPlayExclusiveAnnouncerSoundEvent called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcPlayExclusiveAnnouncerSoundEvent(reader.ReadGameObject(), reader.ReadPackedUInt32());
            }
        }
        /// <summary>
        /// Reads the winner body.
        /// </summary>
        protected static void InvokeRpcRpcPlayAnnouncerGameOverSound(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcPlayAnnouncerGameOverSound called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcPlayAnnouncerGameOverSound(reader.ReadGameObject());
            }
        }
        /// <summary>
        /// Reads the source object and the packed id.
        /// </summary>
        protected static void InvokeRpcRpcPlayMusicEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcPlayMusicEvent called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcPlayMusicEvent(reader.ReadGameObject(), reader.ReadPackedUInt32());
            }
        }
        /// <summary>
        /// Reads one packed sound id.
        /// </summary>
        protected static void InvokeRpcRpcPlayAnnouncerSoundEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcPlayAnnouncerSoundEvent called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcPlayAnnouncerSoundEvent(reader.ReadPackedUInt32());
            }
        }
        /// <summary>
        /// Reads the source object and the packed id.
        /// </summary>
        protected static void InvokeRpcRpcPlaySoundEvent(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcPlaySoundEvent called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcPlaySoundEvent(reader.ReadGameObject(), reader.ReadPackedUInt32());
            }
        }
        /// <summary>
        /// Reads one packed music id.
        /// </summary>
        protected static void InvokeRpcRpcSetCurrentMusic(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetCurrentMusic called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcSetCurrentMusic(reader.ReadPackedUInt32());
            }
        }
        /// <summary>
        /// Reads the body and the flag.
        /// </summary>
        protected static void InvokeRpcRpcForceSpectateBody(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcForceSpectateBody called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcForceSpectateBody(reader.ReadGameObject(), reader.ReadBoolean());
            }
        }
        /// <summary>
        /// Reads the ban string.
        /// </summary>
        protected static void InvokeRpcRpcSendItemAndEquipmentBans(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendItemAndEquipmentBans called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcSendItemAndEquipmentBans(reader.ReadString());
            }
        }
        /// <summary>
        /// Reads the clip name.
        /// </summary>
        protected static void InvokeRpcRpcAllPlayVideoClip(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcAllPlayVideoClip called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcAllPlayVideoClip(reader.ReadString());
            }
        }
        /// <summary>
        /// Carries no arguments, so nothing is read.
        /// </summary>
        protected static void InvokeRpcRpcResetRerolls(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcResetRerolls called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcResetRerolls();
            }
        }
        /// <summary>
        /// The count was written as a uint and is cast back, so a negative count sent round-trips
        /// to the same int.
        /// </summary>
        protected static void InvokeRpcRpcNotifyGrantLunarCoins(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcNotifyGrantLunarCoins called on server.");
            }
            else
            {
                ((NetworkedGameModeManager)obj).RpcNotifyGrantLunarCoins(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
            }
        }
        /// <summary>
        /// Server-side broadcast of the snapshot. It writes a header, the RPC id, the netId and the
        /// snapshot, and sends to all clients.
        /// </summary>
        public void CallRpcSendNetworkedGameModeData(NetworkedGameModeData dataToReceive)
        {
            // Only a server can send RPCs; on a pure client this logs and does nothing.
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendNetworkedGameModeData called on client.");
                return;
            }
            // The header written here differs from the command senders' header, and the receiver
            // relies on it.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendNetworkedGameModeData);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // Must stay paired with ReadNetworkedGameModeData in
            // InvokeRpcRpcSendNetworkedGameModeData.
            WriteNetworkedGameModeData(networkWriter, dataToReceive);
            SendRPCInternal(networkWriter, 0, "RpcSendNetworkedGameModeData");
        }
        /// <summary>
        /// Broadcasts one string.
        /// </summary>
        public void CallRpcSendPopUpText(string popUpText)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendPopUpText called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendPopUpText);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(popUpText);
            SendRPCInternal(networkWriter, 0, "RpcSendPopUpText");
        }
        /// <summary>
        /// Broadcasts object, name and duration.
        /// </summary>
        public void CallRpcSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSpawnAboveHeadFX called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSpawnAboveHeadFX);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(winnerBodyGO);
            networkWriter.Write(fxToSpawnName);
            networkWriter.Write(duration);
            SendRPCInternal(networkWriter, 0, "RpcSpawnAboveHeadFX");
        }
        /// <summary>
        /// Broadcasts the body and the packed sound id.
        /// </summary>
        public void CallRpcPlayExclusiveAnnouncerSoundEvent(GameObject bodyGO, uint soundID)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcPlayExclusiveAnnouncerSoundEvent called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcPlayExclusiveAnnouncerSoundEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(bodyGO);
            networkWriter.WritePackedUInt32(soundID);
            SendRPCInternal(networkWriter, 0, "RpcPlayExclusiveAnnouncerSoundEvent");
        }
        /// <summary>
        /// Broadcasts the winner body.
        /// </summary>
        public void CallRpcPlayAnnouncerGameOverSound(GameObject winnerBodyGO)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcPlayAnnouncerGameOverSound called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcPlayAnnouncerGameOverSound);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(winnerBodyGO);
            SendRPCInternal(networkWriter, 0, "RpcPlayAnnouncerGameOverSound");
        }
        /// <summary>
        /// Broadcasts the source object and the packed id.
        /// </summary>
        public void CallRpcPlayMusicEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcPlayMusicEvent called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcPlayMusicEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(soundSourceGO);
            networkWriter.WritePackedUInt32(soundIDToPlay);
            SendRPCInternal(networkWriter, 0, "RpcPlayMusicEvent");
        }
        /// <summary>
        /// Broadcasts one packed sound id.
        /// </summary>
        public void CallRpcPlayAnnouncerSoundEvent(uint soundIDToPlay)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcPlayAnnouncerSoundEvent called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcPlayAnnouncerSoundEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(soundIDToPlay);
            SendRPCInternal(networkWriter, 0, "RpcPlayAnnouncerSoundEvent");
        }
        /// <summary>
        /// Broadcasts the source object and the packed id.
        /// </summary>
        public void CallRpcPlaySoundEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcPlaySoundEvent called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcPlaySoundEvent);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(soundSourceGO);
            networkWriter.WritePackedUInt32(soundIDToPlay);
            SendRPCInternal(networkWriter, 0, "RpcPlaySoundEvent");
        }
        /// <summary>
        /// Broadcasts one packed music id.
        /// </summary>
        public void CallRpcSetCurrentMusic(uint musicSoundID)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSetCurrentMusic called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSetCurrentMusic);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(musicSoundID);
            SendRPCInternal(networkWriter, 0, "RpcSetCurrentMusic");
        }
        /// <summary>
        /// Broadcasts the body and the spectate flag.
        /// </summary>
        public void CallRpcForceSpectateBody(GameObject bodyGO, bool doSpectate)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcForceSpectateBody called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcForceSpectateBody);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(bodyGO);
            networkWriter.Write(doSpectate);
            SendRPCInternal(networkWriter, 0, "RpcForceSpectateBody");
        }
        /// <summary>
        /// Sent straight from server code, with no command step, since only the server decides
        /// bans.
        /// </summary>
        public void CallRpcSendItemAndEquipmentBans(string bannedItemAndEquipmentString)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendItemAndEquipmentBans called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendItemAndEquipmentBans);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(bannedItemAndEquipmentString);
            SendRPCInternal(networkWriter, 0, "RpcSendItemAndEquipmentBans");
        }
        /// <summary>
        /// Broadcasts a clip name for every HUD to play.
        /// </summary>
        public void CallRpcAllPlayVideoClip(string clipName)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcAllPlayVideoClip called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcAllPlayVideoClip);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(clipName);
            SendRPCInternal(networkWriter, 0, "RpcAllPlayVideoClip");
        }
        /// <summary>
        /// Broadcasts with no arguments; clients use their own snapshot rules.
        /// </summary>
        public void CallRpcResetRerolls()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcResetRerolls called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcResetRerolls);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcResetRerolls");
        }
        /// <summary>
        /// Broadcasts the master object and the coin count.
        /// </summary>
        public void CallRpcNotifyGrantLunarCoins(GameObject characterMasterGO, int lunarCoinCount)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcNotifyGrantLunarCoins called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcNotifyGrantLunarCoins);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(characterMasterGO);
            // The int is cast to uint for packing and cast back by the reader.
            networkWriter.WritePackedUInt32((uint)lunarCoinCount);
            SendRPCInternal(networkWriter, 0, "RpcNotifyGrantLunarCoins");
        }

        /// <summary>
        /// Serializes a snapshot field by field. ReadNetworkedGameModeData must read the same
        /// fields, in the same order, with the same encodings. Adding a field needs a matching
        /// change in both methods, or every later field is read wrongly.
        /// </summary>
        public static void WriteNetworkedGameModeData(NetworkWriter writer, NetworkedGameModeData value)
        {
            writer.Write(value.isBuiltAndReady);
            // Only the rule fields listed here are sent; any other KombatArenaRules field arrives
            // at its default.
            KombatArenaRules rules = value.m_cachedKombatArenaRules;
            // Ints are cast to uint and packed. Negative values still round-trip: -1 becomes
            // 4294967295 and is cast back to -1.
            writer.WritePackedUInt32((uint)rules.aiCount);
            writer.WritePackedUInt32((uint)rules.lifeCount);
            writer.WritePackedUInt32((uint)rules.startingMoney);
            writer.WritePackedUInt32((uint)rules.rerollCount);
            writer.WritePackedUInt32((uint)rules.peaceRounds);
            writer.Write(rules.duelTimeLimit);
            writer.Write(rules.farmingTimeLimit);
            writer.Write(rules.lobbyWaitTimeLimit);
            writer.Write(rules.duelStartImmunityTime);
            writer.Write(rules.hardAIMult);
            writer.WritePackedUInt32((uint)rules.farmingDifficulty);
            writer.Write(rules.config_bannedTraits);
            writer.Write(value.currentRoundTime);
            writer.Write(value.currentRoundTimeRatio);
            writer.WritePackedUInt32((uint)value.currentRound);
            writer.Write(value.currentStateDisplayName);

            // A null array is sent as an empty one.
            ParticipantData[] participantDatas = value.participantDatas ?? new ParticipantData[0];
            // Counts go out as ushort, so array lengths must stay within 0 to 65535 to be read
            // back as written.
            writer.Write((ushort)participantDatas.Length);
            foreach (ParticipantData participantData in participantDatas)
            {
                writer.Write(participantData.characterBodyGO);
                writer.Write(participantData.isAi);
                writer.Write(participantData.isDeadAndOutOfLives);
                writer.Write(participantData.m_bestMasterName);
                writer.WritePackedUInt32((uint)participantData.duelWins);
                writer.WritePackedUInt32((uint)participantData.duelTotal);
                writer.WritePackedUInt32(participantData.totalBetMoney);
                writer.Write(participantData.betMultiplier);
                writer.WritePackedUInt32((uint)participantData.traitIndex);
                writer.Write(participantData.traitAssigned);
                writer.WritePackedUInt32(participantData.totalMoneyEarnt);
            }

            // A null duel index array is sent as empty, like the participant array.
            int[] duelIndexes = value.participantDataDuelIndexes ?? new int[0];
            writer.Write((ushort)duelIndexes.Length);
            foreach (int duelIndex in duelIndexes)
            {
                writer.WritePackedUInt32((uint)duelIndex);
            }

            // A negative index such as -1 survives the uint cast and comes back as -1.
            writer.WritePackedUInt32((uint)value.lastWinnerParticipantDataIndex);
        }
        /// <summary>
        /// Rebuilds a snapshot from the stream in WriteNetworkedGameModeData's order. Both arrays
        /// are always non-null after reading, possibly empty.
        /// </summary>
        public static NetworkedGameModeData ReadNetworkedGameModeData(NetworkReader reader)
        {
            // The skip requests are server-only and are not sent.
            NetworkedGameModeData value = new NetworkedGameModeData();
            value.isBuiltAndReady = reader.ReadBoolean();
            // A new rules object is built, so fields that are not sent stay at their defaults on
            // clients.
            value.m_cachedKombatArenaRules = new KombatArenaRules
            {
                aiCount = (int)reader.ReadPackedUInt32(),
                lifeCount = (int)reader.ReadPackedUInt32(),
                startingMoney = (int)reader.ReadPackedUInt32(),
                rerollCount = (int)reader.ReadPackedUInt32(),
                peaceRounds = (int)reader.ReadPackedUInt32(),
                duelTimeLimit = reader.ReadSingle(),
                farmingTimeLimit = reader.ReadSingle(),
                lobbyWaitTimeLimit = reader.ReadSingle(),
                duelStartImmunityTime = reader.ReadSingle(),
                hardAIMult = reader.ReadSingle(),
                farmingDifficulty = (int)reader.ReadPackedUInt32(),
                config_bannedTraits = reader.ReadString()
            };
            value.currentRoundTime = reader.ReadSingle();
            value.currentRoundTimeRatio = reader.ReadSingle();
            value.currentRound = (int)reader.ReadPackedUInt32();
            value.currentStateDisplayName = reader.ReadString();

            // The array is sized from the ushort count before any entries are read.
            value.participantDatas = new ParticipantData[reader.ReadUInt16()];
            for (int i = 0; i < value.participantDatas.Length; i++)
            {
                value.participantDatas[i] = new ParticipantData
                {
                    characterBodyGO = reader.ReadGameObject(),
                    isAi = reader.ReadBoolean(),
                    isDeadAndOutOfLives = reader.ReadBoolean(),
                    m_bestMasterName = reader.ReadString(),
                    duelWins = (int)reader.ReadPackedUInt32(),
                    duelTotal = (int)reader.ReadPackedUInt32(),
                    totalBetMoney = reader.ReadPackedUInt32(),
                    betMultiplier = reader.ReadSingle(),
                    traitIndex = (int)reader.ReadPackedUInt32(),
                    traitAssigned = reader.ReadBoolean(),
                    totalMoneyEarnt = reader.ReadPackedUInt32()
                };
            }

            // Read after all participants, matching the write order.
            value.participantDataDuelIndexes = new int[reader.ReadUInt16()];
            for (int i = 0; i < value.participantDataDuelIndexes.Length; i++)
            {
                value.participantDataDuelIndexes[i] = (int)reader.ReadPackedUInt32();
            }

            // The last field, read after the duel indexes.
            value.lastWinnerParticipantDataIndex = (int)reader.ReadPackedUInt32();
            return value;
        }

        #region Networking

        // dont use
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // Defers to the base, which sends no extra state; the snapshot travels only by RPC.
            return base.OnSerialize(writer, forceAll);
        }

        // dont use
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion

        #endregion

        /// <summary>
        /// Command ids, set in the static constructor and written by the CallCmd methods.
        /// </summary>
        private static int kCmdCmdSendNetworkedGameModeData;
        private static int kCmdCmdSendPopUpText;
        private static int kCmdCmdSpawnAboveHeadFX;
        private static int kCmdCmdPlayExclusiveAnnouncerSoundEvent;
        private static int kCmdCmdPlayAnnouncerGameOverSound;
        private static int kCmdCmdPlayMusicEvent;
        private static int kCmdCmdPlayAnnouncerSoundEvent;
        private static int kCmdCmdPlaySoundEvent;
        private static int kCmdCmdSetCurrentMusic;
        private static int kCmdCmdForceSpectateBody;
        /// <summary>
        /// RPC ids, set in the static constructor and written by the CallRpc methods.
        /// </summary>
        private static int kRpcRpcSendNetworkedGameModeData;
        private static int kRpcRpcSendPopUpText;
        private static int kRpcRpcSpawnAboveHeadFX;
        private static int kRpcRpcPlayExclusiveAnnouncerSoundEvent;
        private static int kRpcRpcPlayAnnouncerGameOverSound;
        private static int kRpcRpcPlayMusicEvent;
        private static int kRpcRpcPlayAnnouncerSoundEvent;
        private static int kRpcRpcPlaySoundEvent;
        private static int kRpcRpcSetCurrentMusic;
        private static int kRpcRpcForceSpectateBody;
        private static int kRpcRpcSendItemAndEquipmentBans;
        private static int kRpcRpcAllPlayVideoClip;
        private static int kRpcRpcResetRerolls;
        private static int kRpcRpcNotifyGrantLunarCoins;
    }
}
