/*
 * Holds one arena session: the rules it was created with, a state machine that drives its phases,
 * the current round number, and the player and AI CharacterMasters taking part. The constructor
 * stores the rules, spawns a networked game mode manager object and starts the state machine in
 * its waiting state. OnUpdate then steps the state machine and, once the manager's static instance
 * exists, copies the rules into the manager's shared data. Helper methods spawn monsters near a
 * point, grant money while recording it, and switch a forced spectator view on and off.
 */
namespace NS_KingKombatArena
{
    using KingKombatArena_Data;
    using NS_KingModUtilities;
    using R2API.Networking;
    using R2API.Networking.Interfaces;
    using RoR2;
    using RoR2.UI;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Networking;

    //Manages the crux of lobby functionality;
    public class KombatArenaInstance
    {
        private KombatArenaRules m_kombatArenaRules;
        private KombatArenaStateMachine m_kombatArenaStateMachine;
        /// <summary>
        /// Starts at 0 because the constructor never sets it. Only IncrementCurrentRound and
        /// DEBUG_SetRound change it.
        /// </summary>
        private int m_currentRound;

        /// <summary>
        /// Stays null until BuildAllCharacterMastersCache runs. After that it is a snapshot with
        /// players first, then AI.
        /// </summary>
        public CharacterMaster[] m_allCharacterMasters = null;
        /// <summary>
        /// This field is static, so a single forced-spectate object is tracked across all
        /// instances. Each EnableForceSpectate call that passes its checks overwrites it.
        /// </summary>
        private static GameObject s_currentForcedSpectatorGO;
        /// <summary>
        /// Ensures OnUpdate copies the rules into the networked data only once.
        /// </summary>
        private bool m_hasSentKombatArenaRules = false;

        /// <summary>
        /// Returns true in every state other than WaitToStartGameModeState.
        /// </summary>
        public bool HasGameModeStarted()
        {
            return !m_kombatArenaStateMachine.IsInState(typeof(WaitToStartGameModeState));
        }

        public KombatArenaRules GetKombatArenaRules()
        {
            return m_kombatArenaRules;
        }

        public KombatArenaStateMachine GetKombatArenaStateMachine()
        {
            return m_kombatArenaStateMachine;
        }

        /// <summary>
        /// Returns one less than the current round: round 3 gives farming level 2, and a new
        /// instance still at round 0 gives -1.
        /// </summary>
        public int GetFarmingLevel()
        {
            return GetCurrentRound() - 1;
        }

        public void IncrementCurrentRound()
        {
            m_currentRound++;
        }

        public int GetCurrentRound()
        {
            return m_currentRound;
        }

        public void DEBUG_SetRound(int value)
        {
            m_currentRound = value;
        }

        public List<CharacterMaster> m_currentPlayerCharacterMasters = new List<CharacterMaster>();
        public List<CharacterMaster> m_currentAICharacterMasters = new List<CharacterMaster>();

        public KombatArenaInstance(KombatArenaRules newKombatArenaRules)
        {
            m_kombatArenaRules = newKombatArenaRules;
            OnConstruction();
        }

        public int GetHumanPlayerCount()
        {
            return m_currentPlayerCharacterMasters.Count;
        }


        /// <summary>
        /// Builds a new list on every call, with players first and then AI. Callers can change the
        /// returned list without affecting this instance's lists.
        /// </summary>
        public List<CharacterMaster> GetAllCurrentCharacterMasters()
        {
            List<CharacterMaster> tempCharcterMasters = new List<CharacterMaster>();

            tempCharcterMasters.AddRange(m_currentPlayerCharacterMasters);
            tempCharcterMasters.AddRange(m_currentAICharacterMasters);

            return tempCharcterMasters;
        }

        public void BuildAllCharacterMastersCache()
        {
            // This block runs only the first time. Masters added to either list afterwards do not
            // appear in the array while it stays non-null.
            if (m_allCharacterMasters == null)
            {
                int numCharacters = m_currentPlayerCharacterMasters.Count + m_currentAICharacterMasters.Count;
                MainPlugin.DebugWarning("BuildAllCharacterMastersCache(); numCharacters = " + numCharacters);
                // The array is sized from the two counts. For example, 2 players and 3 AI give a
                // length of 5, with the players at indices 0–1 and the AI at indices 2–4.
                m_allCharacterMasters = new CharacterMaster[(m_currentPlayerCharacterMasters.Count + m_currentAICharacterMasters.Count)];
                List<CharacterMaster> tempCharacterMasters = GetAllCurrentCharacterMasters();
                for (int i = 0; i < tempCharacterMasters.Count; i++)
                {
                    m_allCharacterMasters[i] = tempCharacterMasters[i];
                }
            }
        }

        /// <summary>
        /// Returns null if BuildAllCharacterMastersCache has not run yet.
        /// </summary>
        public CharacterMaster[] GetCachedAllCurrentCharacterMasters()
        {
            return m_allCharacterMasters;
        }

        public void OnUpdate()
        {
            m_kombatArenaStateMachine.Update();

            // If the manager's instance is still null, nothing is copied and the check repeats on
            // the next update.
            if (!m_hasSentKombatArenaRules)
            {
                if (NetworkedGameModeManager.instance != null)
                {
                    NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules = m_kombatArenaRules;
                    m_hasSentKombatArenaRules = true;
                }
            }
        }

        /// <summary>
        /// Runs from the constructor after m_kombatArenaRules has been set, so the state machine
        /// created here can already reach the rules through this instance.
        /// </summary>
        public void OnConstruction()
        {
            MainPlugin.DebugWarning("KombatArenaInstance::OnConstruction");

            GameObject newNetworkedGameModeManagerInstance = GameObject.Instantiate(KingKombatArenaMainPlugin.s_cachedNetworkedGameModeManagerGO, new Vector3(0, 0, 0), Quaternion.identity);

            // NetworkServer.Spawn replicates the object to connected clients and requires an
            // active server.
            NetworkServer.Spawn(newNetworkedGameModeManagerInstance);

            //This creates our state machine, which then starts in WaitToStartGameModeState.
            m_kombatArenaStateMachine = new KombatArenaStateMachine(this);
            m_kombatArenaStateMachine.GoToState(typeof(WaitToStartGameModeState), false);
        }

        public void OnDestruction()
        {
            MainPlugin.DebugWarning("KombatArenaInstance::OnDestruction");

            // Only the current state's OnExit runs here.
            m_kombatArenaStateMachine.GetCurrentState().OnExit();
        }

        public GameObject SpawnEnemyMonster(CharacterSpawnCard monsterSpawnCard, Transform spawnTransform)
        {
            GameObject spawnedObject = null;

            // UnityEngine.Random.Range with int arguments excludes the upper bound, so x and z
            // each get an integer offset from -16 to 15, and y gets none. For example, a spawn
            // point at (100, 0, 50) with draws of 3 and -16 gives (103, 0, 34).
            int range = 16;
            Vector3 randRange = new Vector3(Random.Range(-range, range), 0, Random.Range(-range, range));

            DirectorPlacementRule directorPlacementRule = new DirectorPlacementRule
            {
                placementMode = DirectorPlacementRule.PlacementMode.Direct,
                position = spawnTransform.position + randRange
            };

            MainPlugin.DebugLog($"SpawnEnemyMonster(); Attempting Spawn at position={directorPlacementRule.position}");

            // Fills the rule's minDistance and maxDistance through out parameters.
            DirectorCore.GetMonsterSpawnDistance(DirectorCore.MonsterSpawnDistance.Close, out directorPlacementRule.minDistance, out directorPlacementRule.maxDistance);
            // The random generator for this request is seeded with a fixed value of 0.
            DirectorSpawnRequest directorSpawnRequest = new DirectorSpawnRequest(monsterSpawnCard, directorPlacementRule, new Xoroshiro128Plus(0UL));
            // The spawn ignores the team member limit and puts the monster on the Monster team.
            directorSpawnRequest.ignoreTeamMemberLimit = true;
            directorSpawnRequest.teamIndexOverride = TeamIndex.Monster;

            spawnedObject = DirectorCore.instance.TrySpawnObject(directorSpawnRequest);

            // TrySpawnObject returns null when the spawn fails. Here that null is logged and then
            // returned, so callers must check for it.
            if (spawnedObject == null)
            {
                Debug.LogFormat("Spawn card {0} failed to spawn. Aborting cost procedures.", monsterSpawnCard);
            }

            return spawnedObject;
        }

        /// <summary>
        /// Does nothing if the object has no CharacterBody, or if that body belongs to the local
        /// player.
        /// </summary>
        public static void EnableForceSpectate(GameObject characterBodyToSpectateGO)
        {
            CharacterBody bodyToSpectate = characterBodyToSpectateGO.GetComponent<CharacterBody>();

            if (bodyToSpectate != null)
            {
                if (!bodyToSpectate.isLocalPlayer)
                {
                    MainPlugin.DebugLog("TriggerForceSpectate(); characterBodyToSpectateGO = " + characterBodyToSpectateGO.name);
                    s_currentForcedSpectatorGO = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/ForceSpectate"));

                    s_currentForcedSpectatorGO.GetComponent<ForceSpectate>().Networktarget = characterBodyToSpectateGO;
                }
            }
        }

        /// <summary>
        /// The parameter is not read. Whatever object the last EnableForceSpectate call stored is
        /// destroyed.
        /// </summary>
        public static void DisableForceSpectate(GameObject unusedGO)
        {
            MainPlugin.DebugLog("DisableForceSpectate()");

            GameObject.Destroy(s_currentForcedSpectatorGO);
        }

        public void ReturnToLobbyWaitDuelState()
        {
            GetKombatArenaStateMachine().GoToState(typeof(LobbyWaitDuelState), false);
        }

        public void ReturnToLobbyWaitFarmingState()
        {
            GetKombatArenaStateMachine().GoToState(typeof(LobbyWaitFarmingState), false);
        }

        /// <summary>
        /// A null master is skipped. Otherwise the master is given the money, and the same amount
        /// is added to that participant's totalMoneyEarnt, which needs
        /// NetworkedGameModeManager.instance to be non-null.
        /// </summary>
        public void GrantMoney(CharacterMaster characterMaster, uint money)
        {
            if (characterMaster != null)
            {
                characterMaster.GiveMoney(money);
                NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster).totalMoneyEarnt += money;
                MainPlugin.DebugLog("KombatArenaInstance::GrantMoney(); characterMaster = " + characterMaster.name + " | money = " + money.ToString());
            }
        }
    }
}
