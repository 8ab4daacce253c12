// Stand-in for the On.* hook classes (MonoMod HookGen shape) of the entity states the mod hooks.
namespace On.EntityStates.AI
{
    public static class BaseAIState
    {
        public delegate void orig_AimAt(global::EntityStates.AI.BaseAIState self, ref global::RoR2.CharacterAI.BaseAI.BodyInputs dest, global::RoR2.CharacterAI.BaseAI.Target aimTarget);
        public delegate void hook_AimAt(orig_AimAt orig, global::EntityStates.AI.BaseAIState self, ref global::RoR2.CharacterAI.BaseAI.BodyInputs dest, global::RoR2.CharacterAI.BaseAI.Target aimTarget);
        /// <summary>
        /// The public endpoint field and Invoke method have no counterpart in HookGen's On classes,
        /// which expose only the orig_ and hook_ delegates and the event.
        /// </summary>
        public static readonly HookStandIn.HookEndpoint<hook_AimAt, orig_AimAt> AimAt_Endpoint = new HookStandIn.HookEndpoint<hook_AimAt, orig_AimAt>();
        public static event hook_AimAt AimAt { add => AimAt_Endpoint.Add(value); remove => AimAt_Endpoint.Remove(value); }
        public static void Invoke_AimAt(orig_AimAt orig, global::EntityStates.AI.BaseAIState self, ref global::RoR2.CharacterAI.BaseAI.BodyInputs dest, global::RoR2.CharacterAI.BaseAI.Target aimTarget)
            => AimAt_Endpoint.Chain(orig, (h, next) => (global::EntityStates.AI.BaseAIState s, ref global::RoR2.CharacterAI.BaseAI.BodyInputs d, global::RoR2.CharacterAI.BaseAI.Target t) => h(next, s, ref d, t))(self, ref dest, aimTarget);
    }
}

namespace On.EntityStates.AI.Walker
{
    public static class Combat
    {
        public delegate void orig_UpdateAI(global::EntityStates.AI.Walker.Combat self, float deltaTime);
        public delegate void hook_UpdateAI(orig_UpdateAI orig, global::EntityStates.AI.Walker.Combat self, float deltaTime);
        public static readonly HookStandIn.HookEndpoint<hook_UpdateAI, orig_UpdateAI> UpdateAI_Endpoint = new HookStandIn.HookEndpoint<hook_UpdateAI, orig_UpdateAI>();
        public static event hook_UpdateAI UpdateAI { add => UpdateAI_Endpoint.Add(value); remove => UpdateAI_Endpoint.Remove(value); }
        public static void Invoke_UpdateAI(orig_UpdateAI orig, global::EntityStates.AI.Walker.Combat self, float deltaTime)
            => UpdateAI_Endpoint.Chain(orig, (h, next) => (s, dt) => h(next, s, dt))(self, deltaTime);
    }
}

namespace On.EntityStates.CaptainSupplyDrop
{
    public static class BaseCaptainSupplyDropState
    {
        public delegate void orig_OnEnter(global::EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
    public static class ShockZoneMainState
    {
        public delegate void orig_OnEnter(global::EntityStates.CaptainSupplyDrop.ShockZoneMainState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.CaptainSupplyDrop.ShockZoneMainState self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.CaptainSupplyDrop.ShockZoneMainState self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);

        public delegate void orig_OnExit(global::EntityStates.CaptainSupplyDrop.ShockZoneMainState self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.CaptainSupplyDrop.ShockZoneMainState self);
        public static readonly HookStandIn.HookEndpoint<hook_OnExit, orig_OnExit> OnExit_Endpoint = new HookStandIn.HookEndpoint<hook_OnExit, orig_OnExit>();
        public static event hook_OnExit OnExit { add => OnExit_Endpoint.Add(value); remove => OnExit_Endpoint.Remove(value); }
        public static void Invoke_OnExit(orig_OnExit orig, global::EntityStates.CaptainSupplyDrop.ShockZoneMainState self)
            => OnExit_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}

namespace On.EntityStates.Treebot.Weapon
{
    public static class AimFlower
    {
        public delegate void orig_OnProjectileFiredLocal(global::EntityStates.Treebot.Weapon.AimFlower self);
        public delegate void hook_OnProjectileFiredLocal(orig_OnProjectileFiredLocal orig, global::EntityStates.Treebot.Weapon.AimFlower self);
        public static readonly HookStandIn.HookEndpoint<hook_OnProjectileFiredLocal, orig_OnProjectileFiredLocal> OnProjectileFiredLocal_Endpoint = new HookStandIn.HookEndpoint<hook_OnProjectileFiredLocal, orig_OnProjectileFiredLocal>();
        public static event hook_OnProjectileFiredLocal OnProjectileFiredLocal { add => OnProjectileFiredLocal_Endpoint.Add(value); remove => OnProjectileFiredLocal_Endpoint.Remove(value); }
        public static void Invoke_OnProjectileFiredLocal(orig_OnProjectileFiredLocal orig, global::EntityStates.Treebot.Weapon.AimFlower self)
            => OnProjectileFiredLocal_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
    public static class AimMortar2
    {
        public delegate void orig_OnEnter(global::EntityStates.Treebot.Weapon.AimMortar2 self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Treebot.Weapon.AimMortar2 self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.Treebot.Weapon.AimMortar2 self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
    public static class FireMortar2
    {
        public delegate void orig_OnEnter(global::EntityStates.Treebot.Weapon.FireMortar2 self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Treebot.Weapon.FireMortar2 self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.Treebot.Weapon.FireMortar2 self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
    public static class FirePlantSonicBoom
    {
        public delegate void orig_OnEnter(global::EntityStates.Treebot.Weapon.FirePlantSonicBoom self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Treebot.Weapon.FirePlantSonicBoom self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.Treebot.Weapon.FirePlantSonicBoom self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}

namespace On.EntityStates.Loader
{
    public static class LoaderMeleeAttack
    {
        public delegate void orig_OnMeleeHitAuthority(global::EntityStates.Loader.LoaderMeleeAttack self);
        public delegate void hook_OnMeleeHitAuthority(orig_OnMeleeHitAuthority orig, global::EntityStates.Loader.LoaderMeleeAttack self);
        public static readonly HookStandIn.HookEndpoint<hook_OnMeleeHitAuthority, orig_OnMeleeHitAuthority> OnMeleeHitAuthority_Endpoint = new HookStandIn.HookEndpoint<hook_OnMeleeHitAuthority, orig_OnMeleeHitAuthority>();
        public static event hook_OnMeleeHitAuthority OnMeleeHitAuthority { add => OnMeleeHitAuthority_Endpoint.Add(value); remove => OnMeleeHitAuthority_Endpoint.Remove(value); }
        public static void Invoke_OnMeleeHitAuthority(orig_OnMeleeHitAuthority orig, global::EntityStates.Loader.LoaderMeleeAttack self)
            => OnMeleeHitAuthority_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}

namespace On.EntityStates.VagrantNovaItem
{
    public static class DetonateState
    {
        public delegate void orig_OnEnter(global::EntityStates.VagrantNovaItem.DetonateState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.VagrantNovaItem.DetonateState self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.VagrantNovaItem.DetonateState self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}

namespace On.EntityStates.Bandit2
{
    public static class StealthMode
    {
        public delegate void orig_FireSmokebomb(global::EntityStates.Bandit2.StealthMode self);
        public delegate void hook_FireSmokebomb(orig_FireSmokebomb orig, global::EntityStates.Bandit2.StealthMode self);
        public static readonly HookStandIn.HookEndpoint<hook_FireSmokebomb, orig_FireSmokebomb> FireSmokebomb_Endpoint = new HookStandIn.HookEndpoint<hook_FireSmokebomb, orig_FireSmokebomb>();
        public static event hook_FireSmokebomb FireSmokebomb { add => FireSmokebomb_Endpoint.Add(value); remove => FireSmokebomb_Endpoint.Remove(value); }
        public static void Invoke_FireSmokebomb(orig_FireSmokebomb orig, global::EntityStates.Bandit2.StealthMode self)
            => FireSmokebomb_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}

namespace On.EntityStates.VoidSurvivor.Weapon
{
    public static class CrushBase
    {
        public delegate void orig_OnEnter(global::EntityStates.VoidSurvivor.Weapon.CrushBase self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.VoidSurvivor.Weapon.CrushBase self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::EntityStates.VoidSurvivor.Weapon.CrushBase self)
            => OnEnter_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}
