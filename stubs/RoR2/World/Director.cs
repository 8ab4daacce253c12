// Stand-in for the game's spawning (RoR2.DirectorCore, DirectorSpawnRequest, DirectorPlacementRule, SpawnCard,
// CharacterSpawnCard, CombatDirector, CombatSquad, MasterSummon): places a spawn card's prefab by its placement rule
// and summons masters with their bodies. Hooked methods run through their On.* chains.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class DirectorPlacementRule
    {
        public enum PlacementMode
        {
            Direct,
            Approximate,
            ApproximateSimple,
            NearestNode,
            Random
        }

        public Transform spawnOnTarget;
        public Vector3 position;
        public PlacementMode placementMode;
        public float minDistance;
        public float maxDistance;

        public Vector3 targetPosition => spawnOnTarget != null ? spawnOnTarget.position : position;
    }

    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public DirectorPlacementRule placementRule;
        public Xoroshiro128Plus rng;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public GameObject summonerBodyObject;
        public Action<SpawnCard.SpawnResult> onSpawnedServer;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.placementRule = placementRule;
            this.rng = rng;
        }
    }

    public class SpawnCard : ScriptableObject
    {
        public struct SpawnResult
        {
            public GameObject spawnedInstance;
            public DirectorSpawnRequest spawnRequest;
            public Vector3 position;
            public Quaternion rotation;
            public bool success;
        }

        public GameObject prefab;
        public bool sendOverNetwork;
        public HullClassification hullSize;
        public Navigation.MapNodeGroup.GraphType nodeGraphType;
        public int directorCreditCost;

        public SpawnResult DoSpawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest spawnRequest)
        {
            SpawnResult result = Spawn(position, rotation, spawnRequest);
            result.position = position;
            result.rotation = rotation;
            result.spawnRequest = spawnRequest;
            result.success = result.spawnedInstance != null;
            return result;
        }

        protected virtual SpawnResult Spawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest spawnRequest)
        {
            GameObject instance = prefab != null ? Instantiate(prefab, position, rotation) : null;
            if (instance != null && sendOverNetwork)
                NetworkServer.Spawn(instance);
            return new SpawnResult { spawnedInstance = instance };
        }
    }

    public class CharacterSpawnCard : SpawnCard
    {
        /// <summary>
        /// runtimeLoadout is never assigned in this stub, so MasterSummon always gets a null
        /// loadout and skips SetLoadoutServer. The game's CharacterSpawnCard fills it from its
        /// serialized loadout.
        /// </summary>
        private Loadout runtimeLoadout;

        // The prefab is a master prefab; the master is summoned and its body spawned at the position.
        protected override SpawnResult Spawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest spawnRequest)
        {
            if (prefab == null)
                return default;
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = prefab,
                position = position,
                rotation = rotation,
                summonerBodyObject = spawnRequest.summonerBodyObject,
                teamIndexOverride = spawnRequest.teamIndexOverride,
                ignoreTeamMemberLimit = spawnRequest.ignoreTeamMemberLimit,
                loadout = runtimeLoadout
            }.Perform();
            return new SpawnResult { spawnedInstance = master != null ? master.gameObject : null };
        }
    }

    public class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public GameObject summonerBodyObject;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public Loadout loadout;

        public CharacterMaster Perform() => On.RoR2.MasterSummon.Invoke_Perform(s => s.PerformPlain(), this);

        private CharacterMaster PerformPlain()
        {
            CharacterBody summonerBody = summonerBodyObject != null ? summonerBodyObject.GetComponent<CharacterBody>() : null;
            TeamIndex team = teamIndexOverride ?? (summonerBody != null ? summonerBody.teamComponent.teamIndex : TeamIndex.Neutral);
            if (!ignoreTeamMemberLimit && TeamComponent.GetTeamMembers(team).Count >= DirectorCore.teamMemberLimit)
                return null;
            GameObject masterObject = UnityEngine.Object.Instantiate(masterPrefab, position, rotation);
            CharacterMaster master = masterObject.GetComponent<CharacterMaster>();
            master.teamIndex = team;
            if (loadout != null)
                master.SetLoadoutServer(loadout);
            if (summonerBody != null && summonerBody.master != null)
                master.minionOwnership.SetOwner(summonerBody.master);
            NetworkServer.Spawn(masterObject);
            master.SpawnBody(position, rotation);
            return master;
        }
    }

    public class DirectorCore : MonoBehaviour
    {
        public enum MonsterSpawnDistance
        {
            Standard,
            Close,
            Far
        }

        public const int teamMemberLimit = 40;
        public static DirectorCore instance { get; private set; }

        private void OnEnable()
        {
            instance = this;
        }

        private void OnDisable()
        {
            if (instance == this)
                instance = null;
        }

        public static void GetMonsterSpawnDistance(MonsterSpawnDistance input, out float minimumDistance, out float maximumDistance)
        {
            switch (input)
            {
                case MonsterSpawnDistance.Close: minimumDistance = 8f; maximumDistance = 20f; break;
                case MonsterSpawnDistance.Far: minimumDistance = 70f; maximumDistance = 120f; break;
                default: minimumDistance = 25f; maximumDistance = 40f; break;
            }
        }

        public GameObject TrySpawnObject(DirectorSpawnRequest request)
        {
            if (!NetworkServer.active || request.spawnCard == null)
                return null;
            Xoroshiro128Plus rng = request.rng ?? new Xoroshiro128Plus(0UL);
            Vector3 position = FindPosition(request.placementRule, request.spawnCard.nodeGraphType, rng);
            Quaternion rotation = Quaternion.Euler(0f, rng.RangeFloat(0f, 360f), 0f);
            SpawnCard.SpawnResult result = request.spawnCard.DoSpawn(position, rotation, request);
            if (result.success)
                request.onSpawnedServer?.Invoke(result);
            return result.spawnedInstance;
        }

        // Direct: the target itself. Otherwise a node of the stage's graph within the rule's distance band around the
        // target (any node for Random), or, with no such node, a point on that band.
        private static Vector3 FindPosition(DirectorPlacementRule rule, Navigation.MapNodeGroup.GraphType graphType, Xoroshiro128Plus rng)
        {
            Vector3 target = rule.targetPosition;
            if (rule.placementMode == DirectorPlacementRule.PlacementMode.Direct)
                return target;
            Navigation.NodeGraph graph = SceneInfo.instance != null ? SceneInfo.instance.GetNodeGraph(graphType) : null;
            List<Vector3> candidates = new List<Vector3>();
            if (graph != null)
            {
                // Every node counts here whatever the card's hullSize, and nodes already taken by
                // earlier spawns are not excluded. The game's DirectorCore keeps only nodes open
                // to the card's hull and flag conditions.
                foreach (Navigation.NodeGraph.Node node in graph.GetNodes())
                {
                    float distance = Vector3.Distance(node.position, target);
                    if (rule.placementMode == DirectorPlacementRule.PlacementMode.Random || (distance >= rule.minDistance && distance <= rule.maxDistance))
                        candidates.Add(node.position);
                }
            }
            // When no node fits, this stub still spawns, at a point on the distance band around
            // the target that keeps the target's height. The game's DirectorCore gives back no
            // object when approximate placement finds no node.
            if (candidates.Count > 0)
                return rng.NextElementUniform(candidates);
            float angle = rng.RangeFloat(0f, 2f * Mathf.PI);
            float radius = rng.RangeFloat(rule.minDistance, Mathf.Max(rule.minDistance, rule.maxDistance));
            return target + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
        }
    }

    public class CombatDirector : MonoBehaviour
    {
        public float monsterCredit;
        public float creditPerSecond = 1.5f;
        public float minSpawnInterval = 4.5f;
        public float maxSpawnInterval = 9f;
        private float spawnTimer;
        private Xoroshiro128Plus rng;

        private void Start()
        {
            rng = new Xoroshiro128Plus(Run.instance != null ? Run.instance.stageRng.nextUlong : 0UL);
            spawnTimer = maxSpawnInterval;
        }

        // Earns credit as the run's difficulty grows and, now and then, spends it near a random player.
        private void FixedUpdate()
        {
            if (!NetworkServer.active || rng == null)
                return;
            float coefficient = Run.instance != null ? Run.instance.compensatedDifficultyCoefficient : 1f;
            monsterCredit += creditPerSecond * coefficient * Time.fixedDeltaTime;
            spawnTimer -= Time.fixedDeltaTime;
            if (spawnTimer > 0f)
                return;
            spawnTimer = rng.RangeFloat(minSpawnInterval, maxSpawnInterval);
            List<Transform> targets = new List<Transform>();
            foreach (PlayerCharacterMasterController pcmc in PlayerCharacterMasterController.instances)
            {
                CharacterBody body = pcmc.master != null ? pcmc.master.GetBody() : null;
                if (body != null)
                    targets.Add(body.transform);
            }
            if (targets.Count > 0)
                AttemptSpawnOnTarget(rng.NextElementUniform(targets), DirectorPlacementRule.PlacementMode.Approximate);
        }

        private bool AttemptSpawnOnTarget(Transform spawnTarget, DirectorPlacementRule.PlacementMode placementMode)
            => On.RoR2.CombatDirector.Invoke_AttemptSpawnOnTarget((s, t, m) => s.AttemptSpawnOnTargetPlain(t, m), this, spawnTarget, placementMode);

        private bool AttemptSpawnOnTargetPlain(Transform spawnTarget, DirectorPlacementRule.PlacementMode placementMode)
        {
            // This stub spawns one monster of the picked card per attempt, with no elite tier
            // rolled and no wave of several members, and then takes the card's whole cost from the
            // credit. The game's CombatDirector also chooses an elite and may spend on several
            // spawns in a row.
            SpawnCard card = ClassicStageInfo.instance != null ? ClassicStageInfo.instance.PickMonsterCard(rng, monsterCredit) : null;
            if (card == null || DirectorCore.instance == null)
                return false;
            DirectorPlacementRule rule = new DirectorPlacementRule { spawnOnTarget = spawnTarget, placementMode = placementMode };
            DirectorCore.GetMonsterSpawnDistance(DirectorCore.MonsterSpawnDistance.Standard, out rule.minDistance, out rule.maxDistance);
            if (DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(card, rule, rng) { teamIndexOverride = TeamIndex.Monster }) == null)
                return false;
            monsterCredit -= card.directorCreditCost;
            return true;
        }
    }

    public class CombatSquad : NetworkBehaviour
    {
        private readonly List<CharacterMaster> membersList = new List<CharacterMaster>();
        public ReadOnlyCollection<CharacterMaster> readOnlyMembersList => membersList.AsReadOnly();

        public void AddMember(CharacterMaster memberMaster)
        {
            if (memberMaster != null && !membersList.Contains(memberMaster))
                membersList.Add(memberMaster);
        }
    }

    public class BossGroup : MonoBehaviour
    {
        public CombatSquad combatSquad;

        private void Awake()
        {
            combatSquad = GetComponent<CombatSquad>();
        }
    }
}
