// Stand-in for the On.* hook classes of the game's world-side types (see CONVENTIONS "Hooks"): each event keeps
// the hooks added to one game method; the stand-in's method runs the chain through Invoke_<Method>.

namespace On.RoR2
{
    public static class Run
    {
        public delegate void orig_OnDisable(global::RoR2.Run self);
        public delegate void hook_OnDisable(orig_OnDisable orig, global::RoR2.Run self);
        public static readonly HookStandIn.HookEndpoint<hook_OnDisable, orig_OnDisable> OnDisable_Endpoint = new HookStandIn.HookEndpoint<hook_OnDisable, orig_OnDisable>();
        public static event hook_OnDisable OnDisable { add => OnDisable_Endpoint.Add(value); remove => OnDisable_Endpoint.Remove(value); }
        public static void Invoke_OnDisable(orig_OnDisable orig, global::RoR2.Run self)
            => OnDisable_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_BuildDropTable(global::RoR2.Run self);
        public delegate void hook_BuildDropTable(orig_BuildDropTable orig, global::RoR2.Run self);
        public static readonly HookStandIn.HookEndpoint<hook_BuildDropTable, orig_BuildDropTable> BuildDropTable_Endpoint = new HookStandIn.HookEndpoint<hook_BuildDropTable, orig_BuildDropTable>();
        public static event hook_BuildDropTable BuildDropTable { add => BuildDropTable_Endpoint.Add(value); remove => BuildDropTable_Endpoint.Remove(value); }
        public static void Invoke_BuildDropTable(orig_BuildDropTable orig, global::RoR2.Run self)
            => BuildDropTable_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_RecalculateDifficultyCoefficentInternal(global::RoR2.Run self);
        public delegate void hook_RecalculateDifficultyCoefficentInternal(orig_RecalculateDifficultyCoefficentInternal orig, global::RoR2.Run self);
        public static readonly HookStandIn.HookEndpoint<hook_RecalculateDifficultyCoefficentInternal, orig_RecalculateDifficultyCoefficentInternal> RecalculateDifficultyCoefficentInternal_Endpoint = new HookStandIn.HookEndpoint<hook_RecalculateDifficultyCoefficentInternal, orig_RecalculateDifficultyCoefficentInternal>();
        public static event hook_RecalculateDifficultyCoefficentInternal RecalculateDifficultyCoefficentInternal { add => RecalculateDifficultyCoefficentInternal_Endpoint.Add(value); remove => RecalculateDifficultyCoefficentInternal_Endpoint.Remove(value); }
        public static void Invoke_RecalculateDifficultyCoefficentInternal(orig_RecalculateDifficultyCoefficentInternal orig, global::RoR2.Run self)
            => RecalculateDifficultyCoefficentInternal_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_PickNextStageScene(global::RoR2.Run self, global::RoR2.WeightedSelection<global::RoR2.SceneDef> choices);
        public delegate void hook_PickNextStageScene(orig_PickNextStageScene orig, global::RoR2.Run self, global::RoR2.WeightedSelection<global::RoR2.SceneDef> choices);
        public static readonly HookStandIn.HookEndpoint<hook_PickNextStageScene, orig_PickNextStageScene> PickNextStageScene_Endpoint = new HookStandIn.HookEndpoint<hook_PickNextStageScene, orig_PickNextStageScene>();
        public static event hook_PickNextStageScene PickNextStageScene { add => PickNextStageScene_Endpoint.Add(value); remove => PickNextStageScene_Endpoint.Remove(value); }
        public static void Invoke_PickNextStageScene(orig_PickNextStageScene orig, global::RoR2.Run self, global::RoR2.WeightedSelection<global::RoR2.SceneDef> choices)
            => PickNextStageScene_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, choices);
    }
}

namespace On.RoR2
{
    public static class Stage
    {
        public delegate global::System.Collections.IEnumerator orig_Start(global::RoR2.Stage self);
        public delegate global::System.Collections.IEnumerator hook_Start(orig_Start orig, global::RoR2.Stage self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new HookStandIn.HookEndpoint<hook_Start, orig_Start>();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static global::System.Collections.IEnumerator Invoke_Start(orig_Start orig, global::RoR2.Stage self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_RespawnLocalPlayers(global::RoR2.Stage self);
        public delegate void hook_RespawnLocalPlayers(orig_RespawnLocalPlayers orig, global::RoR2.Stage self);
        public static readonly HookStandIn.HookEndpoint<hook_RespawnLocalPlayers, orig_RespawnLocalPlayers> RespawnLocalPlayers_Endpoint = new HookStandIn.HookEndpoint<hook_RespawnLocalPlayers, orig_RespawnLocalPlayers>();
        public static event hook_RespawnLocalPlayers RespawnLocalPlayers { add => RespawnLocalPlayers_Endpoint.Add(value); remove => RespawnLocalPlayers_Endpoint.Remove(value); }
        public static void Invoke_RespawnLocalPlayers(orig_RespawnLocalPlayers orig, global::RoR2.Stage self)
            => RespawnLocalPlayers_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_RespawnCharacter(global::RoR2.Stage self, global::RoR2.CharacterMaster characterMaster);
        public delegate void hook_RespawnCharacter(orig_RespawnCharacter orig, global::RoR2.Stage self, global::RoR2.CharacterMaster characterMaster);
        public static readonly HookStandIn.HookEndpoint<hook_RespawnCharacter, orig_RespawnCharacter> RespawnCharacter_Endpoint = new HookStandIn.HookEndpoint<hook_RespawnCharacter, orig_RespawnCharacter>();
        public static event hook_RespawnCharacter RespawnCharacter { add => RespawnCharacter_Endpoint.Add(value); remove => RespawnCharacter_Endpoint.Remove(value); }
        public static void Invoke_RespawnCharacter(orig_RespawnCharacter orig, global::RoR2.Stage self, global::RoR2.CharacterMaster characterMaster)
            => RespawnCharacter_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, characterMaster);
    }
}

namespace On.RoR2
{
    public static class SceneDirector
    {
        public delegate void orig_PopulateScene(global::RoR2.SceneDirector self);
        public delegate void hook_PopulateScene(orig_PopulateScene orig, global::RoR2.SceneDirector self);
        public static readonly HookStandIn.HookEndpoint<hook_PopulateScene, orig_PopulateScene> PopulateScene_Endpoint = new HookStandIn.HookEndpoint<hook_PopulateScene, orig_PopulateScene>();
        public static event hook_PopulateScene PopulateScene { add => PopulateScene_Endpoint.Add(value); remove => PopulateScene_Endpoint.Remove(value); }
        public static void Invoke_PopulateScene(orig_PopulateScene orig, global::RoR2.SceneDirector self)
            => PopulateScene_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class CombatDirector
    {
        public delegate bool orig_AttemptSpawnOnTarget(global::RoR2.CombatDirector self, global::UnityEngine.Transform spawnTarget, global::RoR2.DirectorPlacementRule.PlacementMode placementMode);
        public delegate bool hook_AttemptSpawnOnTarget(orig_AttemptSpawnOnTarget orig, global::RoR2.CombatDirector self, global::UnityEngine.Transform spawnTarget, global::RoR2.DirectorPlacementRule.PlacementMode placementMode);
        public static readonly HookStandIn.HookEndpoint<hook_AttemptSpawnOnTarget, orig_AttemptSpawnOnTarget> AttemptSpawnOnTarget_Endpoint = new HookStandIn.HookEndpoint<hook_AttemptSpawnOnTarget, orig_AttemptSpawnOnTarget>();
        public static event hook_AttemptSpawnOnTarget AttemptSpawnOnTarget { add => AttemptSpawnOnTarget_Endpoint.Add(value); remove => AttemptSpawnOnTarget_Endpoint.Remove(value); }
        public static bool Invoke_AttemptSpawnOnTarget(orig_AttemptSpawnOnTarget orig, global::RoR2.CombatDirector self, global::UnityEngine.Transform spawnTarget, global::RoR2.DirectorPlacementRule.PlacementMode placementMode)
            => AttemptSpawnOnTarget_Endpoint.Chain(orig, (h, next) => (p0, p1, p2) => h(next, p0, p1, p2))(self, spawnTarget, placementMode);
    }
}

namespace On.RoR2
{
    public static class MasterSummon
    {
        public delegate global::RoR2.CharacterMaster orig_Perform(global::RoR2.MasterSummon self);
        public delegate global::RoR2.CharacterMaster hook_Perform(orig_Perform orig, global::RoR2.MasterSummon self);
        public static readonly HookStandIn.HookEndpoint<hook_Perform, orig_Perform> Perform_Endpoint = new HookStandIn.HookEndpoint<hook_Perform, orig_Perform>();
        public static event hook_Perform Perform { add => Perform_Endpoint.Add(value); remove => Perform_Endpoint.Remove(value); }
        public static global::RoR2.CharacterMaster Invoke_Perform(orig_Perform orig, global::RoR2.MasterSummon self)
            => Perform_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class PlayerCharacterMasterController
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        public static readonly HookStandIn.HookEndpoint<hook_Init, orig_Init> Init_Endpoint = new HookStandIn.HookEndpoint<hook_Init, orig_Init>();
        public static event hook_Init Init { add => Init_Endpoint.Add(value); remove => Init_Endpoint.Remove(value); }
        public static void Invoke_Init(orig_Init orig)
            => Init_Endpoint.Chain(orig, (h, next) => () => h(next))();

        public delegate void orig_Update(global::RoR2.PlayerCharacterMasterController self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.PlayerCharacterMasterController self);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new HookStandIn.HookEndpoint<hook_Update, orig_Update>();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, global::RoR2.PlayerCharacterMasterController self)
            => Update_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_FixedUpdate(global::RoR2.PlayerCharacterMasterController self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.PlayerCharacterMasterController self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate>();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, global::RoR2.PlayerCharacterMasterController self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class BlastAttack
    {
        public delegate void orig_HandleHits(global::RoR2.BlastAttack self, global::RoR2.BlastAttack.HitPoint[] hitPoints);
        public delegate void hook_HandleHits(orig_HandleHits orig, global::RoR2.BlastAttack self, global::RoR2.BlastAttack.HitPoint[] hitPoints);
        public static readonly HookStandIn.HookEndpoint<hook_HandleHits, orig_HandleHits> HandleHits_Endpoint = new HookStandIn.HookEndpoint<hook_HandleHits, orig_HandleHits>();
        public static event hook_HandleHits HandleHits { add => HandleHits_Endpoint.Add(value); remove => HandleHits_Endpoint.Remove(value); }
        public static void Invoke_HandleHits(orig_HandleHits orig, global::RoR2.BlastAttack self, global::RoR2.BlastAttack.HitPoint[] hitPoints)
            => HandleHits_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, hitPoints);
    }
}

namespace On.RoR2
{
    public static class BuffWard
    {
        public delegate void orig_Start(global::RoR2.BuffWard self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.BuffWard self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new HookStandIn.HookEndpoint<hook_Start, orig_Start>();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, global::RoR2.BuffWard self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class BullseyeSearch
    {
        public delegate void orig_RefreshCandidates(global::RoR2.BullseyeSearch self);
        public delegate void hook_RefreshCandidates(orig_RefreshCandidates orig, global::RoR2.BullseyeSearch self);
        public static readonly HookStandIn.HookEndpoint<hook_RefreshCandidates, orig_RefreshCandidates> RefreshCandidates_Endpoint = new HookStandIn.HookEndpoint<hook_RefreshCandidates, orig_RefreshCandidates>();
        public static event hook_RefreshCandidates RefreshCandidates { add => RefreshCandidates_Endpoint.Add(value); remove => RefreshCandidates_Endpoint.Remove(value); }
        public static void Invoke_RefreshCandidates(orig_RefreshCandidates orig, global::RoR2.BullseyeSearch self)
            => RefreshCandidates_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class CaptainSupplyDropController
    {
        public delegate void orig_FixedUpdate(global::RoR2.CaptainSupplyDropController self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.CaptainSupplyDropController self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate>();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, global::RoR2.CaptainSupplyDropController self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class DeployableMinionSpawner
    {
        public delegate void orig_FixedUpdate(global::RoR2.DeployableMinionSpawner self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.DeployableMinionSpawner self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate>();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, global::RoR2.DeployableMinionSpawner self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class HuntressTracker
    {
        public delegate void orig_SearchForTarget(global::RoR2.HuntressTracker self, global::UnityEngine.Ray aimRay);
        public delegate void hook_SearchForTarget(orig_SearchForTarget orig, global::RoR2.HuntressTracker self, global::UnityEngine.Ray aimRay);
        public static readonly HookStandIn.HookEndpoint<hook_SearchForTarget, orig_SearchForTarget> SearchForTarget_Endpoint = new HookStandIn.HookEndpoint<hook_SearchForTarget, orig_SearchForTarget>();
        public static event hook_SearchForTarget SearchForTarget { add => SearchForTarget_Endpoint.Add(value); remove => SearchForTarget_Endpoint.Remove(value); }
        public static void Invoke_SearchForTarget(orig_SearchForTarget orig, global::RoR2.HuntressTracker self, global::UnityEngine.Ray aimRay)
            => SearchForTarget_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, aimRay);
    }
}

namespace On.RoR2
{
    public static class LocalNavigator
    {
        public delegate void orig_Update(global::RoR2.LocalNavigator self, float deltaTime);
        public delegate void hook_Update(orig_Update orig, global::RoR2.LocalNavigator self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new HookStandIn.HookEndpoint<hook_Update, orig_Update>();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, global::RoR2.LocalNavigator self, float deltaTime)
            => Update_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);
    }
}

namespace On.RoR2
{
    public static class MapZone
    {
        public delegate void orig_TryZoneStart(global::RoR2.MapZone self, global::UnityEngine.Collider other);
        public delegate void hook_TryZoneStart(orig_TryZoneStart orig, global::RoR2.MapZone self, global::UnityEngine.Collider other);
        public static readonly HookStandIn.HookEndpoint<hook_TryZoneStart, orig_TryZoneStart> TryZoneStart_Endpoint = new HookStandIn.HookEndpoint<hook_TryZoneStart, orig_TryZoneStart>();
        public static event hook_TryZoneStart TryZoneStart { add => TryZoneStart_Endpoint.Add(value); remove => TryZoneStart_Endpoint.Remove(value); }
        public static void Invoke_TryZoneStart(orig_TryZoneStart orig, global::RoR2.MapZone self, global::UnityEngine.Collider other)
            => TryZoneStart_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, other);
    }
}

namespace On.RoR2
{
    public static class RadialForce
    {
        public delegate void orig_SearchForTargets(global::RoR2.RadialForce self, global::System.Collections.Generic.List<global::RoR2.HurtBox> dest);
        public delegate void hook_SearchForTargets(orig_SearchForTargets orig, global::RoR2.RadialForce self, global::System.Collections.Generic.List<global::RoR2.HurtBox> dest);
        public static readonly HookStandIn.HookEndpoint<hook_SearchForTargets, orig_SearchForTargets> SearchForTargets_Endpoint = new HookStandIn.HookEndpoint<hook_SearchForTargets, orig_SearchForTargets>();
        public static event hook_SearchForTargets SearchForTargets { add => SearchForTargets_Endpoint.Add(value); remove => SearchForTargets_Endpoint.Remove(value); }
        public static void Invoke_SearchForTargets(orig_SearchForTargets orig, global::RoR2.RadialForce self, global::System.Collections.Generic.List<global::RoR2.HurtBox> dest)
            => SearchForTargets_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, dest);
    }
}

namespace On.RoR2
{
    public static class SeekerController
    {
        public delegate void orig_UnlockGateEffects(global::RoR2.SeekerController self, byte chakraGate);
        public delegate void hook_UnlockGateEffects(orig_UnlockGateEffects orig, global::RoR2.SeekerController self, byte chakraGate);
        public static readonly HookStandIn.HookEndpoint<hook_UnlockGateEffects, orig_UnlockGateEffects> UnlockGateEffects_Endpoint = new HookStandIn.HookEndpoint<hook_UnlockGateEffects, orig_UnlockGateEffects>();
        public static event hook_UnlockGateEffects UnlockGateEffects { add => UnlockGateEffects_Endpoint.Add(value); remove => UnlockGateEffects_Endpoint.Remove(value); }
        public static void Invoke_UnlockGateEffects(orig_UnlockGateEffects orig, global::RoR2.SeekerController self, byte chakraGate)
            => UnlockGateEffects_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, chakraGate);
    }
}

namespace On.RoR2
{
    public static class SojournVehicle
    {
        public delegate void orig_Start(global::RoR2.SojournVehicle self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.SojournVehicle self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new HookStandIn.HookEndpoint<hook_Start, orig_Start>();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, global::RoR2.SojournVehicle self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2
{
    public static class VoidSurvivorController
    {
        public delegate void orig_AddCorruption(global::RoR2.VoidSurvivorController self, float amount);
        public delegate void hook_AddCorruption(orig_AddCorruption orig, global::RoR2.VoidSurvivorController self, float amount);
        public static readonly HookStandIn.HookEndpoint<hook_AddCorruption, orig_AddCorruption> AddCorruption_Endpoint = new HookStandIn.HookEndpoint<hook_AddCorruption, orig_AddCorruption>();
        public static event hook_AddCorruption AddCorruption { add => AddCorruption_Endpoint.Add(value); remove => AddCorruption_Endpoint.Remove(value); }
        public static void Invoke_AddCorruption(orig_AddCorruption orig, global::RoR2.VoidSurvivorController self, float amount)
            => AddCorruption_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, amount);
    }
}

namespace On.RoR2
{
    public static class CharacterDirection
    {
        public delegate void orig_Simulate(global::RoR2.CharacterDirection self, float deltaTime);
        public delegate void hook_Simulate(orig_Simulate orig, global::RoR2.CharacterDirection self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_Simulate, orig_Simulate> Simulate_Endpoint = new HookStandIn.HookEndpoint<hook_Simulate, orig_Simulate>();
        public static event hook_Simulate Simulate { add => Simulate_Endpoint.Add(value); remove => Simulate_Endpoint.Remove(value); }
        public static void Invoke_Simulate(orig_Simulate orig, global::RoR2.CharacterDirection self, float deltaTime)
            => Simulate_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);
    }
}

namespace On.RoR2.Items
{
    public static class MushroomBodyBehavior
    {
        public delegate void orig_FixedUpdate(global::RoR2.Items.MushroomBodyBehavior self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.Items.MushroomBodyBehavior self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate>();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, global::RoR2.Items.MushroomBodyBehavior self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Navigation
{
    public static class NodeGraph
    {
        public delegate void orig_Awake(global::RoR2.Navigation.NodeGraph self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.Navigation.NodeGraph self);
        public static readonly HookStandIn.HookEndpoint<hook_Awake, orig_Awake> Awake_Endpoint = new HookStandIn.HookEndpoint<hook_Awake, orig_Awake>();
        public static event hook_Awake Awake { add => Awake_Endpoint.Add(value); remove => Awake_Endpoint.Remove(value); }
        public static void Invoke_Awake(orig_Awake orig, global::RoR2.Navigation.NodeGraph self)
            => Awake_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Orbs
{
    public static class DevilOrb
    {
        public delegate void orig_Begin(global::RoR2.Orbs.DevilOrb self);
        public delegate void hook_Begin(orig_Begin orig, global::RoR2.Orbs.DevilOrb self);
        public static readonly HookStandIn.HookEndpoint<hook_Begin, orig_Begin> Begin_Endpoint = new HookStandIn.HookEndpoint<hook_Begin, orig_Begin>();
        public static event hook_Begin Begin { add => Begin_Endpoint.Add(value); remove => Begin_Endpoint.Remove(value); }
        public static void Invoke_Begin(orig_Begin orig, global::RoR2.Orbs.DevilOrb self)
            => Begin_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Orbs
{
    public static class LightningOrb
    {
        public delegate void orig_Begin(global::RoR2.Orbs.LightningOrb self);
        public delegate void hook_Begin(orig_Begin orig, global::RoR2.Orbs.LightningOrb self);
        public static readonly HookStandIn.HookEndpoint<hook_Begin, orig_Begin> Begin_Endpoint = new HookStandIn.HookEndpoint<hook_Begin, orig_Begin>();
        public static event hook_Begin Begin { add => Begin_Endpoint.Add(value); remove => Begin_Endpoint.Remove(value); }
        public static void Invoke_Begin(orig_Begin orig, global::RoR2.Orbs.LightningOrb self)
            => Begin_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Projectile
{
    public static class ProjectileController
    {
        public delegate void orig_Start(global::RoR2.Projectile.ProjectileController self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.Projectile.ProjectileController self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new HookStandIn.HookEndpoint<hook_Start, orig_Start>();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, global::RoR2.Projectile.ProjectileController self)
            => Start_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);
    }
}

namespace On.RoR2.Stats
{
    public static class StatManager
    {
        public delegate void orig_OnGoldCollected(global::RoR2.CharacterMaster characterMaster, ulong amount);
        public delegate void hook_OnGoldCollected(orig_OnGoldCollected orig, global::RoR2.CharacterMaster characterMaster, ulong amount);
        public static readonly HookStandIn.HookEndpoint<hook_OnGoldCollected, orig_OnGoldCollected> OnGoldCollected_Endpoint = new HookStandIn.HookEndpoint<hook_OnGoldCollected, orig_OnGoldCollected>();
        public static event hook_OnGoldCollected OnGoldCollected { add => OnGoldCollected_Endpoint.Add(value); remove => OnGoldCollected_Endpoint.Remove(value); }
        public static void Invoke_OnGoldCollected(orig_OnGoldCollected orig, global::RoR2.CharacterMaster characterMaster, ulong amount)
            => OnGoldCollected_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(characterMaster, amount);

        public delegate void orig_ProcessGoldEvents();
        public delegate void hook_ProcessGoldEvents(orig_ProcessGoldEvents orig);
        public static readonly HookStandIn.HookEndpoint<hook_ProcessGoldEvents, orig_ProcessGoldEvents> ProcessGoldEvents_Endpoint = new HookStandIn.HookEndpoint<hook_ProcessGoldEvents, orig_ProcessGoldEvents>();
        public static event hook_ProcessGoldEvents ProcessGoldEvents { add => ProcessGoldEvents_Endpoint.Add(value); remove => ProcessGoldEvents_Endpoint.Remove(value); }
        public static void Invoke_ProcessGoldEvents(orig_ProcessGoldEvents orig)
            => ProcessGoldEvents_Endpoint.Chain(orig, (h, next) => () => h(next))();
    }
}

namespace On.RoR2.CharacterAI
{
    public static class BaseAI
    {
        public delegate void orig_FixedUpdate(global::RoR2.CharacterAI.BaseAI self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.CharacterAI.BaseAI self);
        public static readonly HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate> FixedUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_FixedUpdate, orig_FixedUpdate>();
        public static event hook_FixedUpdate FixedUpdate { add => FixedUpdate_Endpoint.Add(value); remove => FixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_FixedUpdate(orig_FixedUpdate orig, global::RoR2.CharacterAI.BaseAI self)
            => FixedUpdate_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate void orig_ManagedFixedUpdate(global::RoR2.CharacterAI.BaseAI self, float deltaTime);
        public delegate void hook_ManagedFixedUpdate(orig_ManagedFixedUpdate orig, global::RoR2.CharacterAI.BaseAI self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_ManagedFixedUpdate, orig_ManagedFixedUpdate> ManagedFixedUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_ManagedFixedUpdate, orig_ManagedFixedUpdate>();
        public static event hook_ManagedFixedUpdate ManagedFixedUpdate { add => ManagedFixedUpdate_Endpoint.Add(value); remove => ManagedFixedUpdate_Endpoint.Remove(value); }
        public static void Invoke_ManagedFixedUpdate(orig_ManagedFixedUpdate orig, global::RoR2.CharacterAI.BaseAI self, float deltaTime)
            => ManagedFixedUpdate_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);

        public delegate global::RoR2.HurtBox orig_FindEnemyHurtBox(global::RoR2.CharacterAI.BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS);
        public delegate global::RoR2.HurtBox hook_FindEnemyHurtBox(orig_FindEnemyHurtBox orig, global::RoR2.CharacterAI.BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS);
        public static readonly HookStandIn.HookEndpoint<hook_FindEnemyHurtBox, orig_FindEnemyHurtBox> FindEnemyHurtBox_Endpoint = new HookStandIn.HookEndpoint<hook_FindEnemyHurtBox, orig_FindEnemyHurtBox>();
        public static event hook_FindEnemyHurtBox FindEnemyHurtBox { add => FindEnemyHurtBox_Endpoint.Add(value); remove => FindEnemyHurtBox_Endpoint.Remove(value); }
        public static global::RoR2.HurtBox Invoke_FindEnemyHurtBox(orig_FindEnemyHurtBox orig, global::RoR2.CharacterAI.BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS)
            => FindEnemyHurtBox_Endpoint.Chain(orig, (h, next) => (p0, p1, p2, p3) => h(next, p0, p1, p2, p3))(self, maxDistance, full360Vision, filterByLoS);

        public delegate void orig_UpdateBodyAim(global::RoR2.CharacterAI.BaseAI self, float deltaTime);
        public delegate void hook_UpdateBodyAim(orig_UpdateBodyAim orig, global::RoR2.CharacterAI.BaseAI self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_UpdateBodyAim, orig_UpdateBodyAim> UpdateBodyAim_Endpoint = new HookStandIn.HookEndpoint<hook_UpdateBodyAim, orig_UpdateBodyAim>();
        public static event hook_UpdateBodyAim UpdateBodyAim { add => UpdateBodyAim_Endpoint.Add(value); remove => UpdateBodyAim_Endpoint.Remove(value); }
        public static void Invoke_UpdateBodyAim(orig_UpdateBodyAim orig, global::RoR2.CharacterAI.BaseAI self, float deltaTime)
            => UpdateBodyAim_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, deltaTime);

        public delegate void orig_UpdateBodyInputs(global::RoR2.CharacterAI.BaseAI self);
        public delegate void hook_UpdateBodyInputs(orig_UpdateBodyInputs orig, global::RoR2.CharacterAI.BaseAI self);
        public static readonly HookStandIn.HookEndpoint<hook_UpdateBodyInputs, orig_UpdateBodyInputs> UpdateBodyInputs_Endpoint = new HookStandIn.HookEndpoint<hook_UpdateBodyInputs, orig_UpdateBodyInputs>();
        public static event hook_UpdateBodyInputs UpdateBodyInputs { add => UpdateBodyInputs_Endpoint.Add(value); remove => UpdateBodyInputs_Endpoint.Remove(value); }
        public static void Invoke_UpdateBodyInputs(orig_UpdateBodyInputs orig, global::RoR2.CharacterAI.BaseAI self)
            => UpdateBodyInputs_Endpoint.Chain(orig, (h, next) => (p0) => h(next, p0))(self);

        public delegate global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluation? orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext(global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.AISkillDriver aiSkillDriver, global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluationContext evaluationContext);
        public delegate global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluation? hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext(orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext orig, global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.AISkillDriver aiSkillDriver, global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluationContext evaluationContext);
        public static readonly HookStandIn.HookEndpoint<hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext, orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext> EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint = new HookStandIn.HookEndpoint<hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext, orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext>();
        public static event hook_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext { add => EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint.Add(value); remove => EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint.Remove(value); }
        public static global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluation? Invoke_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext(orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext orig, global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.AISkillDriver aiSkillDriver, global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluationContext evaluationContext)
            => EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext_Endpoint.Chain(orig, (h, next) => (p0, p1, p2) => h(next, p0, p1, p2))(self, aiSkillDriver, evaluationContext);

        public delegate bool orig_GameObjectPassesSkillDriverFilters(global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.BaseAI.Target target, global::RoR2.CharacterAI.AISkillDriver skillDriver, out float separationSqrMagnitude);
        public delegate bool hook_GameObjectPassesSkillDriverFilters(orig_GameObjectPassesSkillDriverFilters orig, global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.BaseAI.Target target, global::RoR2.CharacterAI.AISkillDriver skillDriver, out float separationSqrMagnitude);
        public static readonly HookStandIn.HookEndpoint<hook_GameObjectPassesSkillDriverFilters, orig_GameObjectPassesSkillDriverFilters> GameObjectPassesSkillDriverFilters_Endpoint = new HookStandIn.HookEndpoint<hook_GameObjectPassesSkillDriverFilters, orig_GameObjectPassesSkillDriverFilters>();
        public static event hook_GameObjectPassesSkillDriverFilters GameObjectPassesSkillDriverFilters { add => GameObjectPassesSkillDriverFilters_Endpoint.Add(value); remove => GameObjectPassesSkillDriverFilters_Endpoint.Remove(value); }
        public static bool Invoke_GameObjectPassesSkillDriverFilters(orig_GameObjectPassesSkillDriverFilters orig, global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.BaseAI.Target target, global::RoR2.CharacterAI.AISkillDriver skillDriver, out float separationSqrMagnitude)
            => GameObjectPassesSkillDriverFilters_Endpoint.Chain(orig, (h, next) => (global::RoR2.CharacterAI.BaseAI p0, global::RoR2.CharacterAI.BaseAI.Target p1, global::RoR2.CharacterAI.AISkillDriver p2, out float p3) => h(next, p0, p1, p2, out p3))(self, target, skillDriver, out separationSqrMagnitude);

        public delegate void orig_BeginSkillDriver(global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluation newSkillDriverEvaluation);
        public delegate void hook_BeginSkillDriver(orig_BeginSkillDriver orig, global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluation newSkillDriverEvaluation);
        public static readonly HookStandIn.HookEndpoint<hook_BeginSkillDriver, orig_BeginSkillDriver> BeginSkillDriver_Endpoint = new HookStandIn.HookEndpoint<hook_BeginSkillDriver, orig_BeginSkillDriver>();
        public static event hook_BeginSkillDriver BeginSkillDriver { add => BeginSkillDriver_Endpoint.Add(value); remove => BeginSkillDriver_Endpoint.Remove(value); }
        public static void Invoke_BeginSkillDriver(orig_BeginSkillDriver orig, global::RoR2.CharacterAI.BaseAI self, global::RoR2.CharacterAI.BaseAI.SkillDriverEvaluation newSkillDriverEvaluation)
            => BeginSkillDriver_Endpoint.Chain(orig, (h, next) => (p0, p1) => h(next, p0, p1))(self, newSkillDriverEvaluation);
    }
}
