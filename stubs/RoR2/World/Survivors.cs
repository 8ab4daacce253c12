// Stand-in for body-side world components of the game (RoR2.CharacterDirection, HuntressTracker,
// VoidSurvivorController, SeekerController, SojournVehicle, CaptainSupplyDropController, DeployableMinionSpawner,
// RoR2.Items.MushroomBodyBehavior): the state the mod's hooks read and write. Hooked methods run through their
// On.* chains.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public float turnSpeed = 360f;

        private void Update() => Simulate(Time.deltaTime);

        public void Simulate(float deltaTime) => On.RoR2.CharacterDirection.Invoke_Simulate((s, dt) => s.SimulatePlain(dt), this, deltaTime);

        // Turns the body about the vertical axis toward moveVector at turnSpeed degrees a second.
        private void SimulatePlain(float deltaTime)
        {
            Vector3 flat = new Vector3(moveVector.x, 0f, moveVector.z);
            if (flat.sqrMagnitude < 0.0001f)
                return;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), turnSpeed * deltaTime);
        }
    }

    public class HuntressTracker : MonoBehaviour
    {
        public float maxTrackingDistance = 60f;
        public float maxTrackingAngle = 30f;
        public float trackerUpdateFrequency = 10f;
        private HurtBox trackingTarget;
        private CharacterBody characterBody;
        private float trackerUpdateStopwatch;

        private void Awake()
        {
            characterBody = GetComponent<CharacterBody>();
        }

        private void FixedUpdate()
        {
            trackerUpdateStopwatch += Time.fixedDeltaTime;
            if (trackerUpdateStopwatch < 1f / trackerUpdateFrequency || characterBody == null)
                return;
            trackerUpdateStopwatch = 0f;
            Vector3 direction = characterBody.inputBank != null ? characterBody.inputBank.aimDirection : transform.forward;
            SearchForTarget(new Ray(characterBody.corePosition, direction));
        }

        public HurtBox GetTrackingTarget() => trackingTarget;

        private void SearchForTarget(Ray aimRay) => On.RoR2.HuntressTracker.Invoke_SearchForTarget((s, r) => s.SearchForTargetPlain(r), this, aimRay);

        private void SearchForTargetPlain(Ray aimRay)
        {
            BullseyeSearch search = new BullseyeSearch
            {
                viewer = characterBody,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                maxDistanceFilter = maxTrackingDistance,
                maxAngleFilter = maxTrackingAngle,
                teamMaskFilter = TeamMask.GetEnemyTeams(characterBody != null ? characterBody.teamComponent.teamIndex : TeamIndex.Player),
                sortMode = BullseyeSearch.SortMode.DistanceAndAngle
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(gameObject);
            trackingTarget = search.GetResults().FirstOrDefault();
        }
    }

    public class VoidSurvivorController : MonoBehaviour
    {
        public float maxCorruption = 100f;
        public float corruption { get; private set; }
        public CharacterBody characterBody { get; private set; }

        private void Awake()
        {
            characterBody = GetComponent<CharacterBody>();
        }

        public void AddCorruption(float amount) => On.RoR2.VoidSurvivorController.Invoke_AddCorruption((s, a) => s.AddCorruptionPlain(a), this, amount);

        private void AddCorruptionPlain(float amount)
        {
            corruption = Mathf.Clamp(corruption + amount, 0f, maxCorruption);
        }
    }

    public class SeekerController : NetworkBehaviour
    {
        private CharacterBody characterBody;
        public byte pedalsValue { get; private set; }

        private void Awake()
        {
            characterBody = GetComponent<CharacterBody>();
        }

        public void UnlockGateEffects(byte chakraGate) => On.RoR2.SeekerController.Invoke_UnlockGateEffects((s, g) => s.UnlockGateEffectsPlain(g), this, chakraGate);

        private void UnlockGateEffectsPlain(byte chakraGate)
        {
            if (NetworkServer.active)
                CallRpcSetPedalsValue(chakraGate);
        }

        // The host is its own only client, so the RPC lands here at once.
        public void CallRpcSetPedalsValue(byte value)
        {
            pedalsValue = value;
        }
    }

    public class SojournVehicle : MonoBehaviour
    {
        public float minBlastRadius = 8f;
        public float maxBlastRadius = 24f;
        private CharacterBody characterBody;
        private float totalHealth;
        public float blastRadius { get; private set; }

        private void Start() => On.RoR2.SojournVehicle.Invoke_Start(s => s.StartPlain(), this);

        // The vehicle rides on (or under) its body and holds the body's health as its own.
        private void StartPlain()
        {
            characterBody = GetComponentInParent<CharacterBody>();
            totalHealth = characterBody != null ? characterBody.maxHealth : 0f;
            UpdateBlastRadius();
        }

        private void UpdateBlastRadius()
        {
            blastRadius = Mathf.Clamp(minBlastRadius + totalHealth / 100f, minBlastRadius, maxBlastRadius);
        }
    }

    public class CaptainSupplyDropController : MonoBehaviour
    {
        public GenericSkill supplyDrop1Skill;
        public GenericSkill supplyDrop2Skill;
        public GenericSkill orbitalStrikeSkill;

        private void FixedUpdate() => On.RoR2.CaptainSupplyDropController.Invoke_FixedUpdate(s => s.FixedUpdatePlain(), this);

        // The supply drops never recharge: their stock only goes down.
        private void FixedUpdatePlain()
        {
            foreach (GenericSkill skill in new[] { supplyDrop1Skill, supplyDrop2Skill })
            {
                if (skill != null && skill.stock > skill.maxStock)
                    skill.stock = skill.maxStock;
            }
        }
    }

    public class DeployableMinionSpawner : MonoBehaviour
    {
        public CharacterMaster ownerMaster;
        public GameObject minionMasterPrefab;
        public float respawnInterval = 30f;
        private float respawnStopwatch;
        private CharacterMaster spawnedMinion;

        private void FixedUpdate() => On.RoR2.DeployableMinionSpawner.Invoke_FixedUpdate(s => s.FixedUpdatePlain(), this);

        // While its owner lives and it has no living minion, summons one every respawnInterval seconds.
        private void FixedUpdatePlain()
        {
            CharacterBody ownerBody = ownerMaster != null ? ownerMaster.GetBody() : null;
            if (!NetworkServer.active || ownerBody == null || minionMasterPrefab == null || (spawnedMinion != null && spawnedMinion.GetBody() != null))
                return;
            respawnStopwatch += Time.fixedDeltaTime;
            if (respawnStopwatch < respawnInterval)
                return;
            respawnStopwatch = 0f;
            spawnedMinion = new MasterSummon
            {
                masterPrefab = minionMasterPrefab,
                position = ownerBody.transform.position + Vector3.right * 2f,
                summonerBodyObject = ownerBody.gameObject
            }.Perform();
        }
    }
}

namespace RoR2.Items
{
    public class MushroomBodyBehavior : MonoBehaviour
    {
        public CharacterBody body;
        public int stack = 1;
        private GameObject mushroomWardGameObject;
        private Vector3 lastPosition;
        private float notMovingStopwatch;

        private void FixedUpdate() => On.RoR2.Items.MushroomBodyBehavior.Invoke_FixedUpdate(s => s.FixedUpdatePlain(), this);

        // After a second standing still the body gets a healing ward around it; moving removes it.
        private void FixedUpdatePlain()
        {
            if (!NetworkServer.active || body == null)
                return;
            Vector3 position = body.transform.position;
            notMovingStopwatch = (position - lastPosition).sqrMagnitude < 0.0001f ? notMovingStopwatch + Time.fixedDeltaTime : 0f;
            lastPosition = position;
            bool standing = notMovingStopwatch >= 1f;
            if (standing && mushroomWardGameObject == null)
            {
                // A bare object with a HealingWard is built here and never spawned on the network;
                // the game instantiates its ward prefab and spawns it for clients.
                mushroomWardGameObject = new GameObject("MushroomWard");
                mushroomWardGameObject.transform.SetParent(body.transform, false);
                HealingWard ward = mushroomWardGameObject.AddComponent<HealingWard>();
                ward.teamIndex = body.teamComponent.teamIndex;
                ward.radius = 1f + 2f * stack;
                ward.healFraction = 0.02f * stack;
            }
            else if (!standing && mushroomWardGameObject != null)
            {
                Destroy(mushroomWardGameObject);
                mushroomWardGameObject = null;
            }
        }
    }
}
