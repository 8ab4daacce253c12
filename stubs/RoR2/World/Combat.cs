// Stand-in for the game's world-side combat pieces (RoR2.BullseyeSearch, BlastAttack, RadialForce, BuffWard,
// HealingWard, MapZone, RoR2.Orbs, RoR2.Projectile): target searches over the living bodies, area damage, wards
// and zones, orbs and projectiles. Hooked methods run through their On.* chains.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class BullseyeSearch
    {
        public enum SortMode
        {
            None,
            Distance,
            Angle,
            DistanceAndAngle
        }

        public CharacterBody viewer;
        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float minDistanceFilter;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float maxAngleFilter = 180f;
        public bool filterByLoS = true;
        public TeamMask teamMaskFilter = TeamMask.all;
        public SortMode sortMode = SortMode.Distance;
        private List<HurtBox> candidates = new List<HurtBox>();

        public void RefreshCandidates() => On.RoR2.BullseyeSearch.Invoke_RefreshCandidates(s => s.RefreshCandidatesPlain(), this);

        // Every living body's main hurt box on a team in the mask, inside the distance band and view cone.
        private void RefreshCandidatesPlain()
        {
            candidates = new List<HurtBox>();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (body == null || body.mainHurtBox == null || body.healthComponent == null || !body.healthComponent.alive)
                    continue;
                if (body.teamComponent == null || !teamMaskFilter.HasTeam(body.teamComponent.teamIndex))
                    continue;
                Vector3 offset = body.corePosition - searchOrigin;
                float distance = offset.magnitude;
                if (distance < minDistanceFilter || distance > maxDistanceFilter)
                    continue;
                if (maxAngleFilter < 180f && searchDirection != Vector3.zero && distance > 0f && Vector3.Angle(searchDirection, offset) > maxAngleFilter)
                    continue;
                // A body is added without any line-of-sight test, because filterByLoS is never
                // read. The game's search drops candidates it cannot see.
                candidates.Add(body.mainHurtBox);
            }
            if (sortMode == SortMode.Distance || sortMode == SortMode.DistanceAndAngle)
                candidates = candidates.OrderBy(h => (h.healthComponent.body.corePosition - searchOrigin).sqrMagnitude).ToList();
            else if (sortMode == SortMode.Angle)
                candidates = candidates.OrderBy(h => Vector3.Angle(searchDirection, h.healthComponent.body.corePosition - searchOrigin)).ToList();
        }

        public void FilterOutGameObject(GameObject gameObject)
        {
            candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);
        }

        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public class BlastAttack
    {
        public struct HitPoint
        {
            public HurtBox hurtBox;
            public Vector3 hitPosition;
            public Vector3 hitNormal;
            public float distanceSqr;
        }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float radius;
        public float baseDamage;
        public float baseForce;
        public float procCoefficient = 1f;
        public bool crit;

        // Hits every living body not on the attack's team within the radius (one hit per body).
        public void Fire()
        {
            List<HitPoint> hits = new List<HitPoint>();
            // Bodies are tested by their core position against the radius, and damage and force
            // have no falloff. The game overlaps the blast sphere with hurt box colliders and
            // scales each hit by its falloff model.
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (body == null || body.mainHurtBox == null || body.healthComponent == null || !body.healthComponent.alive)
                    continue;
                if (body.teamComponent != null && body.teamComponent.teamIndex == teamIndex)
                    continue;
                Vector3 offset = body.corePosition - position;
                if (offset.sqrMagnitude <= radius * radius)
                    hits.Add(new HitPoint { hurtBox = body.mainHurtBox, hitPosition = body.corePosition, hitNormal = offset.normalized, distanceSqr = offset.sqrMagnitude });
            }
            HandleHits(hits.ToArray());
        }

        private void HandleHits(HitPoint[] hitPoints) => On.RoR2.BlastAttack.Invoke_HandleHits((s, h) => s.HandleHitsPlain(h), this, hitPoints);

        private void HandleHitsPlain(HitPoint[] hitPoints)
        {
            foreach (HitPoint hit in hitPoints)
            {
                HealthComponent target = hit.hurtBox != null ? hit.hurtBox.healthComponent : null;
                if (target == null)
                    continue;
                target.TakeDamage(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    damage = baseDamage,
                    position = hit.hitPosition,
                    force = hit.hitNormal * baseForce,
                    procCoefficient = procCoefficient,
                    crit = crit
                });
            }
        }
    }

    public class RadialForce : MonoBehaviour
    {
        public float radius = 10f;
        public float forceMagnitude = -10f;
        public TeamIndex teamIndex;

        private void FixedUpdate()
        {
            if (!NetworkServer.active)
                return;
            List<HurtBox> targets = new List<HurtBox>();
            SearchForTargets(targets);
            foreach (HurtBox hurtBox in targets)
            {
                Transform body = hurtBox.healthComponent.body.transform;
                Vector3 away = (body.position - transform.position).normalized;
                // Moves the body's transform straight away from the centre each tick, or toward it
                // when forceMagnitude is negative. The game pushes bodies with a physics force
                // instead.
                body.position += away * forceMagnitude * Time.fixedDeltaTime;
            }
        }

        private void SearchForTargets(List<HurtBox> dest) => On.RoR2.RadialForce.Invoke_SearchForTargets((s, d) => s.SearchForTargetsPlain(d), this, dest);

        private void SearchForTargetsPlain(List<HurtBox> dest)
        {
            BullseyeSearch search = new BullseyeSearch
            {
                searchOrigin = transform.position,
                maxDistanceFilter = radius,
                teamMaskFilter = TeamMask.GetEnemyTeams(teamIndex),
                filterByLoS = false
            };
            search.RefreshCandidates();
            dest.AddRange(search.GetResults());
        }
    }

    public class BuffWard : MonoBehaviour
    {
        public float radius = 10f;
        public float interval = 1f;
        public float buffDuration = 1.5f;
        public BuffDef buffDef;
        public TeamIndex teamIndex;
        public bool invertTeamFilter;
        private float buffTimer;

        private void Start() => On.RoR2.BuffWard.Invoke_Start(s => s.StartPlain(), this);

        private void StartPlain()
        {
            buffTimer = 0f;
        }

        // Every interval, buffs the bodies of its team (or of every other team when inverted) in range.
        private void FixedUpdate()
        {
            if (!NetworkServer.active || buffDef == null)
                return;
            buffTimer -= Time.fixedDeltaTime;
            if (buffTimer > 0f)
                return;
            buffTimer = interval;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (body == null || body.teamComponent == null || (body.teamComponent.teamIndex == teamIndex) == invertTeamFilter)
                    continue;
                if ((body.transform.position - transform.position).sqrMagnitude <= radius * radius)
                    body.AddTimedBuff(buffDef, buffDuration);
            }
        }
    }

    public class HealingWard : MonoBehaviour
    {
        public float radius = 5f;
        public float interval = 0.25f;
        public float healFraction = 0.05f;
        public float healPoints;
        public TeamIndex teamIndex;
        private float healTimer;

        private void FixedUpdate()
        {
            if (!NetworkServer.active)
                return;
            healTimer -= Time.fixedDeltaTime;
            if (healTimer > 0f)
                return;
            healTimer = interval;
            HealOccupants();
        }

        private void HealOccupants()
        {
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (body == null || body.teamComponent == null || body.teamComponent.teamIndex != teamIndex || body.healthComponent == null)
                    continue;
                if ((body.transform.position - transform.position).sqrMagnitude <= radius * radius)
                    body.healthComponent.Heal(healPoints + healFraction * body.maxHealth, default(ProcChainMask), true);
            }
        }
    }

    public class MapZone : MonoBehaviour
    {
        public enum ZoneType
        {
            OutOfBounds,
            KickOutPlayers
        }

        public ZoneType zoneType;

        private void OnTriggerEnter(Collider other) => TryZoneStart(other);

        private void TryZoneStart(Collider other) => On.RoR2.MapZone.Invoke_TryZoneStart((s, o) => s.TryZoneStartPlain(o), this, other);

        // A body that falls out of bounds is put back at the stage's start, 3 units up.
        private void TryZoneStartPlain(Collider other)
        {
            if (!NetworkServer.active || zoneType != ZoneType.OutOfBounds || other == null)
                return;
            CharacterBody body = other.GetComponentInParent<CharacterBody>();
            // Puts the body 3 units above the stage object's own position. The game teleports it
            // to a ground node near where it fell. KickOutPlayers zones do nothing in this stub.
            if (body != null && Stage.instance != null)
                body.transform.position = Stage.instance.transform.position + Vector3.up * 3f;
        }
    }
}

namespace RoR2.Orbs
{
    public abstract class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        public float age;

        public virtual void Begin()
        {
        }

        public virtual void OnArrival()
        {
        }
    }

    public abstract class GenericDamageOrb : Orb
    {
        public float damageValue;
        public GameObject attacker;
        public TeamIndex teamIndex;
        public float procCoefficient = 1f;
        public bool isCrit;

        public override void OnArrival()
        {
            if (target == null || target.healthComponent == null)
                return;
            target.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = attacker,
                damage = damageValue,
                position = target.transform.position,
                procCoefficient = procCoefficient,
                crit = isCrit
            });
        }
    }

    public class LightningOrb : GenericDamageOrb
    {
        public enum LightningType
        {
            Ukulele,
            Tesla,
            BFG,
            HuntressGlaive,
            Loader,
            RazorWire,
            CrocoDisease,
            MageLightning,
            ClayGoo
        }

        public LightningType lightningType;
        public float speed = 100f;

        public override void Begin() => On.RoR2.Orbs.LightningOrb.Invoke_Begin(s => s.BeginPlain(), this);

        private void BeginPlain()
        {
            duration = target != null ? Vector3.Distance(origin, target.transform.position) / speed : 0f;
        }
    }

    public class DevilOrb : GenericDamageOrb
    {
        public enum EffectType
        {
            Skull,
            Wisp
        }

        public EffectType effectType;

        public override void Begin() => On.RoR2.Orbs.DevilOrb.Invoke_Begin(s => s.BeginPlain(), this);

        private void BeginPlain()
        {
            duration = target != null ? Vector3.Distance(origin, target.transform.position) / 30f : 0f;
        }
    }

    public class OrbManager : MonoBehaviour
    {
        private static OrbManager s_instance;
        private readonly List<Orb> orbs = new List<Orb>();

        public static OrbManager instance => s_instance != null ? s_instance : (s_instance = new GameObject("OrbManager").AddComponent<OrbManager>());

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orbs.Add(orb);
        }

        private void FixedUpdate()
        {
            foreach (Orb orb in orbs.ToArray())
            {
                orb.age += Time.fixedDeltaTime;
                if (orb.age < orb.duration)
                    continue;
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner;
        public float procCoefficient = 1f;
        public TeamIndex teamIndex;

        private void Start() => On.RoR2.Projectile.ProjectileController.Invoke_Start(s => s.StartPlain(), this);

        // The projectile takes its owner's team.
        private void StartPlain()
        {
            TeamComponent ownerTeam = owner != null ? owner.GetComponent<TeamComponent>() : null;
            if (ownerTeam != null)
                teamIndex = ownerTeam.teamIndex;
        }
    }

    public class ProjectileGrappleController : MonoBehaviour
    {
    }
}
