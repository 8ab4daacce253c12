// Stand-in for the On.* hook classes of the game's world-side types (see CONVENTIONS "Hooks"): each event keeps
// the hooks added to one game method; the stand-in's method runs the chain through Invoke_<Method>.
using R = global::RoR2;
using U = global::UnityEngine;

namespace On.RoR2
{
    /// <summary>
    /// Adding to one of these events only stores the hook. It runs only when code calls the
    /// matching Invoke_ method. In MonoMod's generated On.* classes, adding to the event installs a
    /// detour on the game method, so the hook applies to every call of that method.
    /// </summary>
    public static class Run
    {
        public delegate void orig_OnDisable(R.Run self);
        public delegate void hook_OnDisable(orig_OnDisable orig, R.Run self);
        /// <summary>
        /// The public Endpoint fields and the Invoke_ methods in these classes have no counterpart
        /// in MonoMod's generated classes, which expose only the orig_ and hook_ delegate types and
        /// the events.
        /// </summary>
        public static readonly HookStandIn.HookEndpoint<hook_OnDisable, orig_OnDisable> OnDisable_Endpoint = new();
        public static event hook_OnDisable OnDisable { add => OnDisable_Endpoint.Add(value); remove => OnDisable_Endpoint.Remove(value); }
        public static void Invoke_OnDisable(orig_OnDisable orig, R.Run self)
            => OnDisable_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_BuildDropTable(R.Run self);
        public delegate void hook_BuildDropTable(orig_BuildDropTable orig, R.Run self);
        public static readonly HookStandIn.HookEndpoint<hook_BuildDropTable, orig_BuildDropTable> BuildDropTable_Endpoint = new();
        public static event hook_BuildDropTable BuildDropTable { add => BuildDropTable_Endpoint.Add(value); remove => BuildDropTable_Endpoint.Remove(value); }
        public static void Invoke_BuildDropTable(orig_BuildDropTable orig, R.Run self)
            => BuildDropTable_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_RecalculateDifficultyCoefficentInternal(R.Run self);
        public delegate void hook_RecalculateDifficultyCoefficentInternal(orig_RecalculateDifficultyCoefficentInternal orig, R.Run self);
        public static readonly HookStandIn.HookEndpoint<hook_RecalculateDifficultyCoefficentInternal, orig_RecalculateDifficultyCoefficentInternal> RecalculateDifficultyCoefficentInternal_Endpoint = new();
        public static event hook_RecalculateDifficultyCoefficentInternal RecalculateDifficultyCoefficentInternal { add => RecalculateDifficultyCoefficentInternal_Endpoint.Add(value); remove => RecalculateDifficultyCoefficentInternal_Endpoint.Remove(value); }
        public static void Invoke_RecalculateDifficultyCoefficentInternal(orig_RecalculateDifficultyCoefficentInternal orig, R.Run self)
            => RecalculateDifficultyCoefficentInternal_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_PickNextStageScene(R.Run self, R.WeightedSelection<R.SceneDef> choices);
        public delegate void hook_PickNextStageScene(orig_PickNextStageScene orig, R.Run self, R.WeightedSelection<R.SceneDef> choices);
        public static readonly HookStandIn.HookEndpoint<hook_PickNextStageScene, orig_PickNextStageScene> PickNextStageScene_Endpoint = new();
        public static event hook_PickNextStageScene PickNextStageScene { add => PickNextStageScene_Endpoint.Add(value); remove => PickNextStageScene_Endpoint.Remove(value); }
        public static void Invoke_PickNextStageScene(orig_PickNextStageScene orig, R.Run self, R.WeightedSelection<R.SceneDef> choices)
            => PickNextStageScene_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, choices);
    }
}

namespace On.RoR2
{
    public static class Stage
    {
        public delegate System.Collections.IEnumerator orig_Start(R.Stage self);
        public delegate System.Collections.IEnumerator hook_Start(orig_Start orig, R.Stage self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static System.Collections.IEnumerator Invoke_Start(orig_Start orig, R.Stage self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_RespawnLocalPlayers(R.Stage self);
        public delegate void hook_RespawnLocalPlayers(orig_RespawnLocalPlayers orig, R.Stage self);
        public static readonly HookStandIn.HookEndpoint<hook_RespawnLocalPlayers, orig_RespawnLocalPlayers> RespawnLocalPlayers_Endpoint = new();
        public static event hook_RespawnLocalPlayers RespawnLocalPlayers { add => RespawnLocalPlayers_Endpoint.Add(value); remove => RespawnLocalPlayers_Endpoint.Remove(value); }
        public static void Invoke_RespawnLocalPlayers(orig_RespawnLocalPlayers orig, R.Stage self)
            => RespawnLocalPlayers_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_RespawnCharacter(R.Stage self, R.CharacterMaster characterMaster);
        public delegate void hook_RespawnCharacter(orig_RespawnCharacter orig, R.Stage self, R.CharacterMaster characterMaster);
        public static readonly HookStandIn.HookEndpoint<hook_RespawnCharacter, orig_RespawnCharacter> RespawnCharacter_Endpoint = new();
        public static event hook_RespawnCharacter RespawnCharacter { add => RespawnCharacter_Endpoint.Add(value); remove => RespawnCharacter_Endpoint.Remove(value); }
        public static void Invoke_RespawnCharacter(orig_RespawnCharacter orig, R.Stage self, R.CharacterMaster characterMaster)
            => RespawnCharacter_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, characterMaster);
    }
}

namespace On.RoR2
{
    public static class SceneDirector
    {
        public delegate void orig_PopulateScene(R.SceneDirector self);
        public delegate void hook_PopulateScene(orig_PopulateScene orig, R.SceneDirector self);
        public static readonly HookStandIn.HookEndpoint<hook_PopulateScene, orig_PopulateScene> PopulateScene_Endpoint = new();
        public static event hook_PopulateScene PopulateScene { add => PopulateScene_Endpoint.Add(value); remove => PopulateScene_Endpoint.Remove(value); }
        public static void Invoke_PopulateScene(orig_PopulateScene orig, R.SceneDirector self)
            => PopulateScene_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class CombatDirector
    {
        public delegate bool orig_AttemptSpawnOnTarget(R.CombatDirector self, U.Transform spawnTarget, R.DirectorPlacementRule.PlacementMode placementMode);
        public delegate bool hook_AttemptSpawnOnTarget(orig_AttemptSpawnOnTarget orig, R.CombatDirector self, U.Transform spawnTarget, R.DirectorPlacementRule.PlacementMode placementMode);
        public static readonly HookStandIn.HookEndpoint<hook_AttemptSpawnOnTarget, orig_AttemptSpawnOnTarget> AttemptSpawnOnTarget_Endpoint = new();
        public static event hook_AttemptSpawnOnTarget AttemptSpawnOnTarget { add => AttemptSpawnOnTarget_Endpoint.Add(value); remove => AttemptSpawnOnTarget_Endpoint.Remove(value); }
        public static bool Invoke_AttemptSpawnOnTarget(orig_AttemptSpawnOnTarget orig, R.CombatDirector self, U.Transform spawnTarget, R.DirectorPlacementRule.PlacementMode placementMode)
            => AttemptSpawnOnTarget_Endpoint.Chain(orig, (h, next) => (p0, p1, p2) => h(next, p0, p1, p2))(self, spawnTarget, placementMode);
    }
}

namespace On.RoR2
{
    public static class MasterSummon
    {
        public delegate R.CharacterMaster orig_Perform(R.MasterSummon self);
        public delegate R.CharacterMaster hook_Perform(orig_Perform orig, R.MasterSummon self);
        public static readonly HookStandIn.HookEndpoint<hook_Perform, orig_Perform> Perform_Endpoint = new();
        public static event hook_Perform Perform { add => Perform_Endpoint.Add(value); remove => Perform_Endpoint.Remove(value); }
        public static R.CharacterMaster Invoke_Perform(orig_Perform orig, R.MasterSummon self)
            => Perform_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class PlayerCharacterMasterController
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        public static readonly HookStandIn.HookEndpoint<hook_Init, orig_Init> Init_Endpoint = new();
        public static event hook_Init Init { add => Init_Endpoint.Add(value); remove => Init_Endpoint.Remove(value); }
        public static void Invoke_Init(orig_Init orig)
            => Init_Endpoint.Chain(orig, (h, next) => () => h(next))();

        public delegate void orig_Update(R.PlayerCharacterMasterController self);
        public delegate void hook_Update(orig_Update orig, R.PlayerCharacterMasterController self);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, R.PlayerCharacterMasterController self)
            => Update_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_FixedUpdate(R.PlayerCharacterMasterController self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, R.PlayerCharacterMasterController self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, R.PlayerCharacterMasterController self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class BlastAttack
    {
        public delegate void orig_HandleHits(R.BlastAttack self, R.BlastAttack.HitPoint[] hitPoints);
        public delegate void hook_HandleHits(orig_HandleHits orig, R.BlastAttack self, R.BlastAttack.HitPoint[] hitPoints);
        public static readonly HookStandIn.HookEndpoint<hook_HandleHits, orig_HandleHits> HandleHits_Endpoint = new();
        public static event hook_HandleHits HandleHits { add => HandleHits_Endpoint.Add(value); remove => HandleHits_Endpoint.Remove(value); }
        public static void Invoke_HandleHits(orig_HandleHits orig, R.BlastAttack self, R.BlastAttack.HitPoint[] hitPoints)
            => HandleHits_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, hitPoints);
    }
}

namespace On.RoR2
{
    public static class BuffWard
    {
        public delegate void orig_Start(R.BuffWard self);
        public delegate void hook_Start(orig_Start orig, R.BuffWard self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, R.BuffWard self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class BullseyeSearch
    {
        public delegate void orig_RefreshCandidates(R.BullseyeSearch self);
        public delegate void hook_RefreshCandidates(orig_RefreshCandidates orig, R.BullseyeSearch self);
        public static readonly HookStandIn.HookEndpoint<hook_RefreshCandidates, orig_RefreshCandidates> RefreshCandidates_Endpoint = new();
        public static event hook_RefreshCandidates RefreshCandidates { add => RefreshCandidates_Endpoint.Add(value); remove => RefreshCandidates_Endpoint.Remove(value); }
        public static void Invoke_RefreshCandidates(orig_RefreshCandidates orig, R.BullseyeSearch self)
            => RefreshCandidates_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class CaptainSupplyDropController
    {
        public delegate void orig_FixedUpdate(R.CaptainSupplyDropController self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, R.CaptainSupplyDropController self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, R.CaptainSupplyDropController self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class DeployableMinionSpawner
    {
        public delegate void orig_FixedUpdate(R.DeployableMinionSpawner self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, R.DeployableMinionSpawner self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, R.DeployableMinionSpawner self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class HuntressTracker
    {
        public delegate void orig_SearchForTarget(R.HuntressTracker self, U.Ray aimRay);
        public delegate void hook_SearchForTarget(orig_SearchForTarget orig, R.HuntressTracker self, U.Ray aimRay);
        public static readonly HookStandIn.HookEndpoint<hook_SearchForTarget, orig_SearchForTarget> SearchForTarget_Endpoint = new();
        public static event hook_SearchForTarget SearchForTarget { add => SearchForTarget_Endpoint.Add(value); remove => SearchForTarget_Endpoint.Remove(value); }
        public static void Invoke_SearchForTarget(orig_SearchForTarget orig, R.HuntressTracker self, U.Ray aimRay)
            => SearchForTarget_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, aimRay);
    }
}

namespace On.RoR2
{
    public static class LocalNavigator
    {
        public delegate void orig_Update(R.LocalNavigator self, float deltaTime);
        public delegate void hook_Update(orig_Update orig, R.LocalNavigator self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, R.LocalNavigator self, float deltaTime)
            => Update_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);
    }
}

namespace On.RoR2
{
    public static class MapZone
    {
        public delegate void orig_TryZoneStart(R.MapZone self, U.Collider other);
        public delegate void hook_TryZoneStart(orig_TryZoneStart orig, R.MapZone self, U.Collider other);
        public static readonly HookStandIn.HookEndpoint<hook_TryZoneStart, orig_TryZoneStart> TryZoneStart_Endpoint = new();
        public static event hook_TryZoneStart TryZoneStart { add => TryZoneStart_Endpoint.Add(value); remove => TryZoneStart_Endpoint.Remove(value); }
        public static void Invoke_TryZoneStart(orig_TryZoneStart orig, R.MapZone self, U.Collider other)
            => TryZoneStart_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, other);
    }
}

namespace On.RoR2
{
    public static class RadialForce
    {
        public delegate void orig_SearchForTargets(R.RadialForce self, System.Collections.Generic.List<R.HurtBox> dest);
        public delegate void hook_SearchForTargets(orig_SearchForTargets orig, R.RadialForce self, System.Collections.Generic.List<R.HurtBox> dest);
        public static readonly HookStandIn.HookEndpoint<hook_SearchForTargets, orig_SearchForTargets> SearchForTargets_Endpoint = new();
        public static event hook_SearchForTargets SearchForTargets { add => SearchForTargets_Endpoint.Add(value); remove => SearchForTargets_Endpoint.Remove(value); }
        public static void Invoke_SearchForTargets(orig_SearchForTargets orig, R.RadialForce self, System.Collections.Generic.List<R.HurtBox> dest)
            => SearchForTargets_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, dest);
    }
}

namespace On.RoR2
{
    public static class SeekerController
    {
        public delegate void orig_UnlockGateEffects(R.SeekerController self, byte chakraGate);
        public delegate void hook_UnlockGateEffects(orig_UnlockGateEffects orig, R.SeekerController self, byte chakraGate);
        public static readonly HookStandIn.HookEndpoint<hook_UnlockGateEffects, orig_UnlockGateEffects> UnlockGateEffects_Endpoint = new();
        public static event hook_UnlockGateEffects UnlockGateEffects { add => UnlockGateEffects_Endpoint.Add(value); remove => UnlockGateEffects_Endpoint.Remove(value); }
        public static void Invoke_UnlockGateEffects(orig_UnlockGateEffects orig, R.SeekerController self, byte chakraGate)
            => UnlockGateEffects_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, chakraGate);
    }
}

namespace On.RoR2
{
    public static class SojournVehicle
    {
        public delegate void orig_Start(R.SojournVehicle self);
        public delegate void hook_Start(orig_Start orig, R.SojournVehicle self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, R.SojournVehicle self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class VoidSurvivorController
    {
        public delegate void orig_AddCorruption(R.VoidSurvivorController self, float amount);
        public delegate void hook_AddCorruption(orig_AddCorruption orig, R.VoidSurvivorController self, float amount);
        public static readonly HookStandIn.HookEndpoint<hook_AddCorruption, orig_AddCorruption> AddCorruption_Endpoint = new();
        public static event hook_AddCorruption AddCorruption { add => AddCorruption_Endpoint.Add(value); remove => AddCorruption_Endpoint.Remove(value); }
        public static void Invoke_AddCorruption(orig_AddCorruption orig, R.VoidSurvivorController self, float amount)
            => AddCorruption_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, amount);
    }
}

namespace On.RoR2
{
    public static class CharacterDirection
    {
        public delegate void orig_Simulate(R.CharacterDirection self, float deltaTime);
        public delegate void hook_Simulate(orig_Simulate orig, R.CharacterDirection self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_Simulate, orig_Simulate> Simulate_Endpoint = new();
        public static event hook_Simulate Simulate { add => Simulate_Endpoint.Add(value); remove => Simulate_Endpoint.Remove(value); }
        public static void Invoke_Simulate(orig_Simulate orig, R.CharacterDirection self, float deltaTime)
            => Simulate_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);
    }
}

namespace On.RoR2.Items
{
    public static class MushroomBodyBehavior
    {
        public delegate void orig_FixedUpdate(R.Items.MushroomBodyBehavior self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, R.Items.MushroomBodyBehavior self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, R.Items.MushroomBodyBehavior self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Navigation
{
    public static class NodeGraph
    {
        public delegate void orig_Awake(R.Navigation.NodeGraph self);
        public delegate void hook_Awake(orig_Awake orig, R.Navigation.NodeGraph self);
        public static readonly HookStandIn.HookEndpoint<hook_Awake, orig_Awake> Awake_Endpoint = new();
        public static event hook_Awake Awake { add => Awake_Endpoint.Add(value); remove => Awake_Endpoint.Remove(value); }
        public static void Invoke_Awake(orig_Awake orig, R.Navigation.NodeGraph self)
            => Awake_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Orbs
{
    public static class DevilOrb
    {
        public delegate void orig_Begin(R.Orbs.DevilOrb self);
        public delegate void hook_Begin(orig_Begin orig, R.Orbs.DevilOrb self);
        public static readonly HookStandIn.HookEndpoint<hook_Begin, orig_Begin> Begin_Endpoint = new();
        public static event hook_Begin Begin { add => Begin_Endpoint.Add(value); remove => Begin_Endpoint.Remove(value); }
        public static void Invoke_Begin(orig_Begin orig, R.Orbs.DevilOrb self)
            => Begin_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Orbs
{
    public static class LightningOrb
    {
        public delegate void orig_Begin(R.Orbs.LightningOrb self);
        public delegate void hook_Begin(orig_Begin orig, R.Orbs.LightningOrb self);
        public static readonly HookStandIn.HookEndpoint<hook_Begin, orig_Begin> Begin_Endpoint = new();
        public static event hook_Begin Begin { add => Begin_Endpoint.Add(value); remove => Begin_Endpoint.Remove(value); }
        public static void Invoke_Begin(orig_Begin orig, R.Orbs.LightningOrb self)
            => Begin_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Projectile
{
    public static class ProjectileController
    {
        public delegate void orig_Start(R.Projectile.ProjectileController self);
        public delegate void hook_Start(orig_Start orig, R.Projectile.ProjectileController self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, R.Projectile.ProjectileController self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Stats
{
    public static class StatManager
    {
        public delegate void orig_OnGoldCollected(R.CharacterMaster characterMaster, ulong amount);
        public delegate void hook_OnGoldCollected(orig_OnGoldCollected orig, R.CharacterMaster characterMaster, ulong amount);
        public static readonly HookStandIn.HookEndpoint<hook_OnGoldCollected, orig_OnGoldCollected> OnGoldCollected_Endpoint = new();
        public static event hook_OnGoldCollected OnGoldCollected { add => OnGoldCollected_Endpoint.Add(value); remove => OnGoldCollected_Endpoint.Remove(value); }
        public static void Invoke_OnGoldCollected(orig_OnGoldCollected orig, R.CharacterMaster characterMaster, ulong amount)
            => OnGoldCollected_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(characterMaster, amount);

        public delegate void orig_ProcessGoldEvents();
        public delegate void hook_ProcessGoldEvents(orig_ProcessGoldEvents orig);
        public static readonly HookStandIn.HookEndpoint<hook_ProcessGoldEvents, orig_ProcessGoldEvents> ProcessGoldEvents_Endpoint = new();
        public static event hook_ProcessGoldEvents ProcessGoldEvents { add => ProcessGoldEvents_Endpoint.Add(value); remove => ProcessGoldEvents_Endpoint.Remove(value); }
        public static void Invoke_ProcessGoldEvents(orig_ProcessGoldEvents orig)
            => ProcessGoldEvents_Endpoint.Chain(orig, (h, next) => () => h(next))();
    }
}

namespace On.RoR2.CharacterAI
{
    public static class BaseAI
    {
        public delegate void orig_FixedUpdate(R.CharacterAI.BaseAI self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, R.CharacterAI.BaseAI self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, R.CharacterAI.BaseAI self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_ManagedFixedUpdate(R.CharacterAI.BaseAI self, float deltaTime);
        public delegate void hook_ManagedFixedUpdate(orig_ManagedFixedUpdate orig, R.CharacterAI.BaseAI self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_ManagedFixedUpdate, orig_ManagedFixedUpdate> ManagedFixedUpdate_Endpoint = new();
        public static event hook_ManagedFixedUpdate ManagedFixedUpdate { add => ManagedFixedUpdate_Endpoint.Add(value); remove => ManagedFixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_ManagedFixedUpdate(orig_ManagedFixedUpdate orig, R.CharacterAI.BaseAI self, float deltaTime)
            => ManagedFixedUpdate_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);

        public delegate R.HurtBox orig_FindEnemyHurtBox(R.CharacterAI.BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS);
        public delegate R.HurtBox hook_FindEnemyHurtBox(orig_FindEnemyHurtBox orig, R.CharacterAI.BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS);
        public static readonly HookStandIn.HookEndpoint<hook_FindEnemyHurtBox, orig_FindEnemyHurtBox> FindEnemyHurtBox_Endpoint = new();
        public static event hook_FindEnemyHurtBox FindEnemyHurtBox { add => FindEnemyHurtBox_Endpoint.Add(value); remove => FindEnemyHurtBox_Endpoint.Remove(value); }
        public static R.HurtBox Invoke_FindEnemyHurtBox(orig_FindEnemyHurtBox orig, R.CharacterAI.BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS)
            => FindEnemyHurtBox_Endpoint.Chain(orig, (h, next) => (p0, p1, p2, p3) => h(next, p0, p1, p2, p3))(self, maxDistance, full360Vision, filterByLoS);

        public delegate void orig_UpdateBodyAim(R.CharacterAI.BaseAI self, float deltaTime);
        public delegate void hook_UpdateBodyAim(orig_UpdateBodyAim orig, R.CharacterAI.BaseAI self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_UpdateBodyAim, orig_UpdateBodyAim> UpdateBodyAim_Endpoint = new();
        public static event hook_UpdateBodyAim UpdateBodyAim { add => UpdateBodyAim_Endpoint.Add(value); remove => UpdateBodyAim_Endpoint.Remove(value); }
        public static void Invoke_UpdateBodyAim(orig_UpdateBodyAim orig, R.CharacterAI.BaseAI self, float deltaTime)
            => UpdateBodyAim_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);

        public delegate void orig_UpdateBodyInputs(R.CharacterAI.BaseAI self);
        public delegate void hook_UpdateBodyInputs(orig_UpdateBodyInputs orig, R.CharacterAI.BaseAI self);
        public static readonly HookStandIn.HookEndpoint<hook_UpdateBodyInputs, orig_UpdateBodyInputs> UpdateBodyInputs_Endpoint = new();
        public static event hook_UpdateBodyInputs UpdateBodyInputs { add => UpdateBodyInputs_Endpoint.Add(value); remove => UpdateBodyInputs_Endpoint.Remove(value); }
        public static void Invoke_UpdateBodyInputs(orig_UpdateBodyInputs orig, R.CharacterAI.BaseAI self)
            => UpdateBodyInputs_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate R.CharacterAI.BaseAI.SkillDriverEvaluation? orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext(R.CharacterAI.BaseAI self, R.CharacterAI.AISkillDriver aiSkillDriver, R.CharacterAI.BaseAI.SkillDriverEvaluationContext evaluationContext);
        public delegate R.CharacterAI.BaseAI.SkillDriverEvaluation? hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext(orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext orig, R.CharacterAI.BaseAI self, R.CharacterAI.AISkillDriver aiSkillDriver, R.CharacterAI.BaseAI.SkillDriverEvaluationContext evaluationContext);
        public static readonly HookStandIn.HookEndpoint<hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext, orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext> EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint = new();
        public static event hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext { add => EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint.Add(value); remove => EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint.Remove(value); }
        public static R.CharacterAI.BaseAI.SkillDriverEvaluation? Invoke_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext(orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext orig, R.CharacterAI.BaseAI self, R.CharacterAI.AISkillDriver aiSkillDriver, R.CharacterAI.BaseAI.SkillDriverEvaluationContext evaluationContext)
            => EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint.Chain(orig, (h, next) => (p0, p1, p2) => h(next, p0, p1, p2))(self, aiSkillDriver, evaluationContext);

        public delegate bool orig_GameObjectPassesSkillDriverFilters(R.CharacterAI.BaseAI self, R.CharacterAI.BaseAI.Target target, R.CharacterAI.AISkillDriver skillDriver, out float separationSqrMagnitude);
        public delegate bool hook_GameObjectPassesSkillDriverFilters(orig_GameObjectPassesSkillDriverFilters orig, R.CharacterAI.BaseAI self, R.CharacterAI.BaseAI.Target target, R.CharacterAI.AISkillDriver skillDriver, out float separationSqrMagnitude);
        public static readonly HookStandIn.HookEndpoint<hook_GameObjectPassesSkillDriverFilters, orig_GameObjectPassesSkillDriverFilters> GameObjectPassesSkillDriverFilters_Endpoint = new();
        public static event hook_GameObjectPassesSkillDriverFilters GameObjectPassesSkillDriverFilters { add => GameObjectPassesSkillDriverFilters_Endpoint.Add(value); remove => GameObjectPassesSkillDriverFilters_Endpoint.Remove(value); }
        public static bool Invoke_GameObjectPassesSkillDriverFilters(orig_GameObjectPassesSkillDriverFilters orig, R.CharacterAI.BaseAI self, R.CharacterAI.BaseAI.Target target, R.CharacterAI.AISkillDriver skillDriver, out float separationSqrMagnitude)
            => GameObjectPassesSkillDriverFilters_Endpoint.Chain(orig, (h, next) => (R.CharacterAI.BaseAI p0, R.CharacterAI.BaseAI.Target p1, R.CharacterAI.AISkillDriver p2, out float p3) => h(next, p0, p1, p2, out p3))(self, target, skillDriver, out separationSqrMagnitude);

        public delegate void orig_BeginSkillDriver(R.CharacterAI.BaseAI self, R.CharacterAI.BaseAI.SkillDriverEvaluation newSkillDriverEvaluation);
        public delegate void hook_BeginSkillDriver(orig_BeginSkillDriver orig, R.CharacterAI.BaseAI self, R.CharacterAI.BaseAI.SkillDriverEvaluation newSkillDriverEvaluation);
        public static readonly HookStandIn.HookEndpoint<hook_BeginSkillDriver, orig_BeginSkillDriver> BeginSkillDriver_Endpoint = new();
        public static event hook_BeginSkillDriver BeginSkillDriver { add => BeginSkillDriver_Endpoint.Add(value); remove => BeginSkillDriver_Endpoint.Remove(value); }
        public static void Invoke_BeginSkillDriver(orig_BeginSkillDriver orig, R.CharacterAI.BaseAI self, R.CharacterAI.BaseAI.SkillDriverEvaluation newSkillDriverEvaluation)
            => BeginSkillDriver_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, newSkillDriverEvaluation);
    }
}
