// Stand-in for the game's CharacterMaster (the persistent side of a character: body prefab, team, money,
// inventory, loadout; spawning and respawning its body; death with extra-life respawn) and MinionOwnership.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace RoR2
{
    public class CharacterMaster : NetworkBehaviour
    {
        public static readonly List<CharacterMaster> instancesList = new List<CharacterMaster>();
        public static readonly ReadOnlyCollection<CharacterMaster> readOnlyInstancesList = instancesList.AsReadOnly();

        public const float extraLifeRespawnDelay = 2f;

        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        public uint money;
        public bool isBoss, destroyOnBodyDeath;
        public bool seekerSelfRevive = true, seekerRevitalize;
        public byte seekerChakraGate;
        public UnityEvent onBodyDeath = new UnityEvent();
        public Loadout loadout = new Loadout();

        public bool lostBodyToDeath { get; private set; }
        public Vector3 deathFootPosition { get; private set; }
        public Inventory inventory => GetComponent<Inventory>();
        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();

        private GameObject bodyInstanceObject;
        private bool pendingExtraLife;
        private float extraLifeTimer;

        private void Awake() => loadout = new Loadout();
        private void OnEnable() => instancesList.Add(this);
        private void OnDisable() => instancesList.Remove(this);

        private void FixedUpdate()
        {
            if (pendingExtraLife && (extraLifeTimer -= Time.fixedDeltaTime) <= 0f)
                RespawnExtraLife();
        }

        public CharacterBody GetBody() => bodyInstanceObject ? bodyInstanceObject.GetComponent<CharacterBody>() : null;
        public GameObject GetBodyObject() => bodyInstanceObject ? bodyInstanceObject : null;

        public void GiveMoney(uint amount)
        {
            money += amount;
            Stats.StatManager.OnGoldCollected(this, amount);
        }

        public void SetLoadoutServer(Loadout newLoadout)
        {
            if (NetworkServer.active)
                newLoadout.Copy(loadout);
        }

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            if (!NetworkServer.active || !bodyPrefab)
                return null;
            if (bodyInstanceObject)
                return GetBody();
            var bodyObject = Object.Instantiate(bodyPrefab, position, rotation);
            var body = bodyObject.GetComponent<CharacterBody>();
            bodyInstanceObject = bodyObject;
            lostBodyToDeath = false;
            var team = bodyObject.GetComponent<TeamComponent>();
            if (team)
                team.teamIndex = teamIndex;
            body.SetMaster(this);
            body.SetLoadoutServer(loadout);
            NetworkServer.Spawn(bodyObject);
            if (playerCharacterMasterController)
                bodyObject.GetComponent<NetworkIdentity>().AssignClientAuthority(ClientScene.readyConnection);
            return body;
        }

        public void DestroyBody()
        {
            if (bodyInstanceObject)
            {
                Object.Destroy(bodyInstanceObject);
                bodyInstanceObject = null;
            }
        }

        public CharacterBody Respawn(Vector3 footPosition, Quaternion rotation, bool wasRevivedMidStage = false)
            => On.RoR2.CharacterMaster.Invoke_Respawn_Vector3_Quaternion_bool((self, p, r, w) => self.RespawnPlain(p, r, w), this, footPosition, rotation, wasRevivedMidStage);
        private CharacterBody RespawnPlain(Vector3 footPosition, Quaternion rotation, bool wasRevivedMidStage)
        {
            DestroyBody();
            return SpawnBody(footPosition, rotation);
        }

        /// <summary>
        /// Runs the respawn in place instead of sending a command to the server. On a client,
        /// SpawnBody therefore returns null and nothing spawns, whereas in the game the call is
        /// forwarded to the server.
        /// </summary>
        public void CallCmdRespawn(string bodyName)
        {
            if (!string.IsNullOrEmpty(bodyName) && BodyCatalog.FindBodyPrefab(bodyName) is GameObject prefab)
                bodyPrefab = prefab;
            if (Stage.instance)
                Stage.instance.RespawnCharacter(this);
            else
                Respawn(Vector3.zero, Quaternion.identity);
        }

        public void RespawnExtraLife() => On.RoR2.CharacterMaster.Invoke_RespawnExtraLife(self => self.RespawnExtraLifePlain(), this);
        private void RespawnExtraLifePlain()
        {
            pendingExtraLife = false;
            Respawn(deathFootPosition, Quaternion.identity, true);
            GetBody()?.AddTimedBuff(RoR2Content.Buffs.Immune, 3f);
        }

        public void OnBodyDeath(CharacterBody body) => On.RoR2.CharacterMaster.Invoke_OnBodyDeath((self, b) => self.OnBodyDeathPlain(b), this, body);
        private void OnBodyDeathPlain(CharacterBody body)
        {
            if (!NetworkServer.active)
                return;
            lostBodyToDeath = true;
            deathFootPosition = body ? body.footPosition : deathFootPosition;
            var inv = inventory;
            if (inv && inv.GetItemCount(RoR2Content.Items.ExtraLife) > 0)
            {
                inv.RemoveItem(RoR2Content.Items.ExtraLife);
                inv.GiveItem(RoR2Content.Items.ExtraLifeConsumed);
                pendingExtraLife = true;
                extraLifeTimer = extraLifeRespawnDelay;
            }
            else if (destroyOnBodyDeath)
            {
                Object.Destroy(gameObject, 1f);
            }
            onBodyDeath.Invoke();
        }

        public bool IsDeadAndOutOfLivesServer()
        {
            var body = GetBody();
            return (!body || !body.healthComponent.alive) && !pendingExtraLife;
        }

        public void TrueKill()
        {
            var inv = inventory;
            if (inv)
                inv.RemoveItem(RoR2Content.Items.ExtraLife, inv.GetItemCount(RoR2Content.Items.ExtraLife));
            pendingExtraLife = false;
            GetBody()?.healthComponent.Suicide(null, null, DamageType.Generic);
        }
    }

    /// <summary>
    /// Holds only the owner. The game's MinionOwnership also groups minions under their owner and
    /// syncs the owner over the network.
    /// </summary>
    public class MinionOwnership : NetworkBehaviour
    {
        public CharacterMaster ownerMaster { get; private set; }
        public void SetOwner(CharacterMaster newOwnerMaster) => ownerMaster = newOwnerMaster;
    }
}
