// The host's part of the game, for the example and the tests: what the game does when the host starts a run,
// when a stage loads, and when the run ends. Not part of any real library.
using System.Collections.Generic;
using RoR2;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.Networking;

namespace StandIn
{
    public static class GameHost
    {
        private static readonly List<GameObject> s_runObjects = new List<GameObject>();
        private static readonly Dictionary<NetworkUser, CameraRigController> s_cameraRigs = new Dictionary<NetworkUser, CameraRigController>();

        // The lobby closes; the host starts networking, the run object (with its artifact manager), and one network user with a player
        // master and a camera rig per local player, whose body will be survivorBodyName. The first frame runs the run's Start.
        public static Run StartRun(int localPlayerCount, string survivorBodyName, ulong seed = 0UL)
        {
            GameUI.CloseCharacterSelect();
            NetworkHost.StartHost();
            RoR2Application.isInSinglePlayer = localPlayerCount == 1;
            PlayerCharacterMasterController.Init();
            GameObject runObject = Keep(new GameObject("Run", typeof(NetworkIdentity), typeof(RunArtifactManager)));
            Run run = runObject.AddComponent<Run>();
            run.seed = seed;
            NetworkServer.Spawn(runObject);
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(survivorBodyName);
            for (int i = 0; i < localPlayerCount; i++)
            {
                GameObject userObject = Keep(new GameObject("NetworkUser" + i, typeof(NetworkIdentity)));
                NetworkUser user = userObject.AddComponent<NetworkUser>();
                user.userName = "Player" + (i + 1);
                NetworkServer.AddPlayerForConnection(ClientScene.readyConnection, userObject, (short)i);
                GameObject masterObject = Keep(Object.Instantiate(MasterCatalog.FindMasterPrefab("PlayerMaster")));
                CharacterMaster master = masterObject.GetComponent<CharacterMaster>();
                master.bodyPrefab = bodyPrefab;
                master.teamIndex = TeamIndex.Player;
                PlayerCharacterMasterController pcmc = masterObject.GetComponent<PlayerCharacterMasterController>() ?? masterObject.AddComponent<PlayerCharacterMasterController>();
                pcmc.networkUser = user;
                user.masterObject = masterObject;
                NetworkServer.Spawn(masterObject);
                CameraRigController rig = GameUI.CreateCameraRig();
                Keep(rig.gameObject);
                s_cameraRigs[user] = rig;
            }
            EngineLoop.Tick();
            return run;
        }

        // Loads a stage: the run picks the scene (sceneName, or any first stage when null), the scene's objects
        // appear (terrain, prop holders, zones, node graph, directors), the next frames run Stage.Start,
        // SceneDirector.Start (PopulateScene) and the players' respawns, and then each local player's HUD appears.
        public static Stage StartStage(string sceneName = null)
        {
            Run run = Run.instance;
            if (Stage.instance != null)
            {
                EngineLoop.UnloadScene();
                run.stageClearCount++;
            }
            WeightedSelection<SceneDef> choices = new WeightedSelection<SceneDef>();
            foreach (SceneDef def in SceneCatalog.allSceneDefs)
            {
                if (sceneName == null ? def.sceneType == SceneType.Stage && def.stageOrder == 1 : def.cachedName == sceneName)
                    choices.AddChoice(def, 1f);
            }
            run.PickNextStageScene(choices);
            SceneDef sceneDef = run.nextStageScene;
            BuildSceneContent(sceneDef.cachedName);

            GameObject director = new GameObject("Director", typeof(NetworkIdentity), typeof(DirectorCore), typeof(SceneDirector), typeof(CombatDirector));
            NetworkServer.Spawn(director);
            GameObject stageObject = new GameObject("Stage", typeof(NetworkIdentity));
            SceneInfo sceneInfo = stageObject.AddComponent<SceneInfo>();
            sceneInfo.groundNodes = NodeGraph.CreateGrid(Vector3.zero, 8, 15f);
            sceneInfo.airNodes = NodeGraph.CreateGrid(Vector3.up * 20f, 4, 30f);
            ClassicStageInfo stageInfo = stageObject.AddComponent<ClassicStageInfo>();
            foreach (string card in new[] { "cscBeetle", "cscGolem", "cscLemurian", "cscLesserWisp" })
            {
                SpawnCard spawnCard = LegacyResourcesAPI.Load<SpawnCard>("SpawnCards/CharacterSpawnCards/" + card);
                if (spawnCard != null)
                    stageInfo.monsterCards.Add(spawnCard);
            }
            Stage stage = stageObject.AddComponent<Stage>();
            stage.sceneDef = sceneDef;
            NetworkServer.Spawn(stageObject);
            EngineLoop.Tick();
            EngineLoop.Tick();
            foreach (NetworkUser user in NetworkUser.readOnlyInstancesList)
            {
                if (user.isLocalPlayer)
                    GameUI.CreateHUD(user.master, s_cameraRigs[user]);
            }
            return stage;
        }

        // The scene's own objects that the mode looks for or clears: the terrain (with its surface), prop and foliage
        // holders, and the zone holder with its out-of-bounds zones.
        private static void BuildSceneContent(string sceneName)
        {
            string terrainName = sceneName.StartsWith("golemplains") ? "GP_Terrain Northwest" : sceneName + "_Terrain";
            GameObject terrain = new GameObject(terrainName, typeof(BoxCollider));
            terrain.layer = 11;
            terrain.AddComponent<SurfaceDefProvider>().surfaceDef = ScriptableObject.CreateInstance<SurfaceDef>();
            new GameObject("HOLDER: Props");
            new GameObject("Rock").transform.SetParent(new GameObject("FOLIAGE: Rocks").transform, false);
            Transform zones = new GameObject("HOLDER: Zones").transform;
            foreach (string zoneName in new[] { "TPBackZone", "OOBZone" })
            {
                GameObject zone = new GameObject(zoneName, typeof(BoxCollider));
                zone.AddComponent<MapZone>().zoneType = MapZone.ZoneType.OutOfBounds;
                zone.transform.SetParent(zones, false);
            }
        }

        // The run ends: the run object and the camera rigs are destroyed (the run's OnDisable runs), the stage unloads, and the host stops.
        public static void EndRun()
        {
            foreach (GameObject runObject in s_runObjects)
            {
                if (runObject != null)
                    Object.DestroyImmediate(runObject);
            }
            s_runObjects.Clear();
            s_cameraRigs.Clear();
            EngineLoop.UnloadScene();
            NetworkHost.StopHost();
        }

        private static GameObject Keep(GameObject runObject)
        {
            Object.DontDestroyOnLoad(runObject);
            s_runObjects.Add(runObject);
            return runObject;
        }
    }
}
