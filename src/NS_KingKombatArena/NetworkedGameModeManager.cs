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
    public class NetworkedGameModeManager : NetworkBehaviour
    {
        const float DATA_SEND_INTERVAL = 0.5f;
        float m_dataSendTimer;

        public NetworkedGameModeData m_currentNetworkedGameModeData;
        public BetManager m_betManager;

        public static NetworkedGameModeManager instance;

        int m_localRerollCount;

        private void Awake()
        {
            UIManager.s_onSetupHUDEnd += InitHUD;
        }

        void InitHUD()
        {
            UI_GameModeHUD gameModeHUD = UIManager.Get().FindHUDUIElement("UI_GameModeHUD") as UI_GameModeHUD;
            if (gameModeHUD != null)
            {
                if (gameModeHUD.Init(this))
                {
                    gameModeHUD.SetUIActive(true);
                }
            }
        }

        void Start()
        {
            MainPlugin.DebugWarning("NetworkedGameModeManager::Start()");
            instance = this;
            m_betManager = new BetManager();
            m_currentNetworkedGameModeData.Init();
        }

        void Update()
        {
            UpdateDataSending();

            if (MainPlugin.DEBUG_MODE && Input.GetKeyDown(KeyCode.Keypad3))
            {
                m_localRerollCount++;
            }
        }

        private void OnDestroy()
        {
            instance = null;
            UIManager.s_onSetupHUDEnd -= InitHUD;
        }

        public void ResetRerolls()
        {
            m_localRerollCount = m_currentNetworkedGameModeData.m_cachedKombatArenaRules.rerollCount;
        }

        public int GetRerollCount()
        {
            return m_localRerollCount;
        }

        public void AddRerollCount(int val)
        {
            m_localRerollCount += val;
        }

        public bool CanReroll()
        {
            if(GetRerollCount() <= 0)
            {
                return false;
            }

            return true;
        }

        public void RebuildParticipantDatas(bool firstTime = false)
        {
            CharacterMaster[] allCharacterMasters = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetCachedAllCurrentCharacterMasters();
            MainPlugin.DebugWarning($"RebuildParticipantDatas(); allCharacterMasters.Length = {allCharacterMasters.Length}");

            if(firstTime)
            {
                m_currentNetworkedGameModeData.participantDatas = new ParticipantData[allCharacterMasters.Length];
            }

            for(int i = 0; i < allCharacterMasters.Length; i++)
            {
                CharacterMaster currentCharacterMaster = allCharacterMasters[i];
                if(currentCharacterMaster)
                {
                    if(firstTime)
                    {
                        m_currentNetworkedGameModeData.participantDatas[i].isAi = currentCharacterMaster.playerCharacterMasterController == null;
                    }

                    if (!currentCharacterMaster.IsDeadAndOutOfLivesServer())
                    {
                        CharacterBody bodyToCheck = currentCharacterMaster.GetBody();
                        if (bodyToCheck)
                        {
                            m_currentNetworkedGameModeData.participantDatas[i].characterBodyGO = bodyToCheck.gameObject;
                            m_currentNetworkedGameModeData.participantDatas[i].m_bestMasterName = MainPlugin.GetBestMasterName(currentCharacterMaster);
                        }
                    }
                }
            }

            m_currentNetworkedGameModeData.isBuiltAndReady = true;
        }

        public void ForcePrepareAndSendData()
        {
            PrepareAndSendData();
        }

        void UpdateDataSending()
        {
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

        void PrepareAndSendData()
        {
            KombatArenaBaseState kombatArenaBaseState = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetKombatArenaStateMachine().GetCurrentState() as KombatArenaBaseState;
            if (kombatArenaBaseState != null)
            {
                m_currentNetworkedGameModeData.currentRoundTime = kombatArenaBaseState.GetRoundTimer();
                m_currentNetworkedGameModeData.currentRoundTimeRatio = kombatArenaBaseState.GetRoundTimerRatio();

                List<CharacterMaster> chacterMastersToCheck = null;
                if(kombatArenaBaseState is DuelCombatState || kombatArenaBaseState is LobbyWaitDuelState)
                {
                    chacterMastersToCheck = kombatArenaBaseState.m_roundCharacterMasters;
                }

                if(chacterMastersToCheck != null && chacterMastersToCheck.Count > 0)
                {
                    m_currentNetworkedGameModeData.participantDataDuelIndexes = new int[chacterMastersToCheck.Count];

                    for (int i = 0; i < chacterMastersToCheck.Count; i++)
                    {
                        CharacterMaster currentCharacterMaster = chacterMastersToCheck[i];
                        int participantDataIndex = m_currentNetworkedGameModeData.FindParticipantDataIndex(currentCharacterMaster);
                        m_currentNetworkedGameModeData.participantDataDuelIndexes[i] = participantDataIndex;
                    }
                }

                m_currentNetworkedGameModeData.currentStateDisplayName = kombatArenaBaseState.GetDisplayName();
            }

            m_currentNetworkedGameModeData.currentRound = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetCurrentRound();

            if(m_currentNetworkedGameModeData.isBuiltAndReady)
            {
                for (int i = 0; i < m_currentNetworkedGameModeData.participantDatas.Length; i++)
                {
                    ref ParticipantData currentParticipantData = ref m_currentNetworkedGameModeData.AccessParticipantData(i);

                    CharacterMaster characterMaster = currentParticipantData.GetCharacterMaster();
                    bool isDeadAndOutOfLives = true;
                    if(characterMaster)
                    {
                        currentParticipantData.totalBetMoney = m_betManager.GetTotalBetAmount(characterMaster);
                        isDeadAndOutOfLives = characterMaster.IsDeadAndOutOfLivesServer();
                    }

                    currentParticipantData.isDeadAndOutOfLives = isDeadAndOutOfLives;
                }
            }

            if(m_currentNetworkedGameModeData.IsPreparingDuel())
            {
                m_betManager.RecalculateBetMultipliers();
            }

            if (RoR2Application.isInMultiPlayer)
            {
                CallCmdSendNetworkedGameModeData(m_currentNetworkedGameModeData);
            }
        }

        [Command]
        void CmdSendNetworkedGameModeData(NetworkedGameModeData dataToSend)
        {
            // Server passes this data through to clients first.
            CallRpcSendNetworkedGameModeData(dataToSend);
        }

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

        void OnDataReceived(in NetworkedGameModeData dataReceived)
        {
            m_currentNetworkedGameModeData = dataReceived;
        }

        public void SendPopUpTextToAll(string popUpText)
        {
            // Make sure we have the text for the server.

            OnPopUpTextReceived(popUpText);

            // Pass it on to everybody
            CallCmdSendPopUpText(popUpText);
        }

        [Command]
        void CmdSendPopUpText(string popUpText) 
        {
            CallRpcSendPopUpText(popUpText);
        }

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

        void OnPopUpTextReceived(string popUpText)
        {
            KingKombatArenaMainPlugin.GetPopUpTextHandler().AddNewPopUpText(popUpText);
        }

        public void SendWinnerPopUpText(CharacterMaster winningCharacterMaster, string extraText)
        {
            if (winningCharacterMaster != null && winningCharacterMaster.GetBody() != null)
            {
                string bestMasterName = MainPlugin.GetBestMasterName(winningCharacterMaster);
                SendPopUpTextToAll(string.Format("{0} Wins" + extraText, bestMasterName));
            }
        }

        [Command]
        public void CmdSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            CallRpcSpawnAboveHeadFX(winnerBodyGO, fxToSpawnName, duration);
        }

        [ClientRpc]
        void RpcSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            InternalSpawnAboveHeadFX(winnerBodyGO, fxToSpawnName, duration);
        }

        void InternalSpawnAboveHeadFX(GameObject winnerBodyGO, string fxToSpawnName, float duration)
        {
            GameObject fxToSpawn = MainPlugin.SpawnFX(AssetFinder.FindAsset(fxToSpawnName).assetGO, Vector3.zero, Quaternion.identity);
            fxToSpawn.transform.SetParent(winnerBodyGO.transform);
            fxToSpawn.transform.localPosition = new Vector3(0f, 2.2f, 0f);
            Destroy(fxToSpawn, duration);
        }

        [Command]
        public void CmdPlayExclusiveAnnouncerSoundEvent(GameObject bodyGO, uint soundID)
        {
            CallRpcPlayExclusiveAnnouncerSoundEvent(bodyGO, soundID);
        }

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

            if(master != KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster)
            {
                return;
            }

            KingKombatArenaMainPlugin.PlayAnnouncerSoundEvent(soundID);
        }

        [Command]
        public void CmdPlayAnnouncerGameOverSound(GameObject winnerBodyGO)
        {
            CallRpcPlayAnnouncerGameOverSound(winnerBodyGO);
        }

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

        [Command]
        public void CmdPlayMusicEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            CallRpcPlayMusicEvent(soundSourceGO, soundIDToPlay);
        }

        [ClientRpc]
        void RpcPlayMusicEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            if(Configuration.EnableMusic.Value == false)
            {
                return;
            }

            MainPlugin.PlaySoundEvent(soundSourceGO, soundIDToPlay);
        }

        [Command]
        public void CmdPlayAnnouncerSoundEvent(uint soundIDToPlay)
        {
            CallRpcPlayAnnouncerSoundEvent(soundIDToPlay);
        }

        [ClientRpc]
        void RpcPlayAnnouncerSoundEvent(uint soundIDToPlay)
        {
            KingKombatArenaMainPlugin.PlayAnnouncerSoundEvent(soundIDToPlay);
        }


        [Command]
        public void CmdPlaySoundEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            CallRpcPlaySoundEvent(soundSourceGO, soundIDToPlay);
        }

        [ClientRpc]
        void RpcPlaySoundEvent(GameObject soundSourceGO, uint soundIDToPlay)
        {
            MainPlugin.PlaySoundEvent(soundSourceGO, soundIDToPlay);
        }

        [Command]
        public void CmdSetCurrentMusic(uint musicSoundID)
        {
            CallRpcSetCurrentMusic(musicSoundID);
        }

        [ClientRpc]
        void RpcSetCurrentMusic(uint musicSoundID)
        {
            KingKombatArenaMainPlugin.instance.SetCurrentMusic(musicSoundID);
        }


        public bool IsFinalBattle()
        {
            int livesCount = 0;
            foreach (ParticipantData participantData in m_currentNetworkedGameModeData.participantDatas)
            {
                livesCount += participantData.GetLivesCount();
            }

            // if total remaining lives on clients are 2, then this is a final battle because it can only be
            // left with 2 opponents remaining on final battle.
            return livesCount == 2;
        }

        [Command]
        public void CmdForceSpectateBody(GameObject bodyGO, bool doSpectate)
        {
            CallRpcForceSpectateBody(bodyGO, doSpectate);
        }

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

        [ClientRpc]
        public void RpcSendItemAndEquipmentBans(string bannedItemAndEquipmentString)
        {
            // Need the bans for server before sending to client, so it can early out.
            if (NetworkServer.active)
            {
                return;
            }

            List<ItemDef> bannedItemList = Bans.GetBannedItemsList(KingUtil.CreateListFromString(bannedItemAndEquipmentString));
            List<EquipmentDef> bannedEquipmentList = Bans.GetBannedEquipmentList(KingUtil.CreateListFromString(bannedItemAndEquipmentString));

            Bans.ProcessDropTableBans(Run.instance, bannedItemList, bannedEquipmentList);

            MainPlugin.DebugWarning("SendItemAndEquipmentBans(); data recieved, called ProcessDropTableBans()!");
        }

        [ClientRpc]
        public void RpcAllPlayVideoClip(string clipName)
        {
            UI_GameModeHUD gameModeHUD = UIManager.Get().FindHUDUIElement("UI_GameModeHUD") as UI_GameModeHUD;
            gameModeHUD.PlayClip(clipName);
        }

        [ClientRpc]
        public void RpcPlayVideoClip(string clipName, GameObject characterMasterGO)
        {
            MainPlugin.DebugWarning("RpcPlayVideoClip()");
            CharacterMaster characterMaster = characterMasterGO.GetComponent<CharacterMaster>();
            if (characterMaster != null && characterMaster.hasAuthority)
            {
                MainPlugin.DebugWarning("RpcPlayVideoClip(): hasAuthority");
                UI_GameModeHUD gameModeHUD = UIManager.Get().FindHUDUIElement("UI_GameModeHUD") as UI_GameModeHUD;
                gameModeHUD.PlayClip(clipName);
            }
        }

        [ClientRpc]
        public void RpcResetRerolls()
        {
            ResetRerolls();
        }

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

            if(characterMaster != KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster)
            {
                return;
            }

            Chat.AddMessage(Util.GenerateColoredString($"You earned {lunarCoinCount} lunar coins!", ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin)));
        }
    }
}
