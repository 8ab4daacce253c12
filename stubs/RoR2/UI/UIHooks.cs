// Stand-in for the On.* hook classes (MonoMod HookGen shape) of the game's interface types.
namespace On.RoR2.UI
{
    /// <summary>
    /// Unlike HookGen output, the events in these classes never detour a game method through
    /// HookEndpointManager. Adding a hook only stores it in the matching _Endpoint field. It runs
    /// only when a method in this stub passes itself to the matching Invoke_ method, and HookGen
    /// classes have no such method.
    /// </summary>
    public static class AllyCardManager
    {
        public delegate void orig_Update(global::RoR2.UI.AllyCardManager self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.UI.AllyCardManager self);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new HookStandIn.HookEndpoint<hook_Update, orig_Update>();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, global::RoR2.UI.AllyCardManager self)
            => Update_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }

    public static class BuffIcon
    {
        public delegate void orig_UpdateIcon(global::RoR2.UI.BuffIcon self);
        public delegate void hook_UpdateIcon(orig_UpdateIcon orig, global::RoR2.UI.BuffIcon self);
        public static readonly HookStandIn.HookEndpoint<hook_UpdateIcon, orig_UpdateIcon> UpdateIcon_Endpoint = new HookStandIn.HookEndpoint<hook_UpdateIcon, orig_UpdateIcon>();
        public static event hook_UpdateIcon UpdateIcon { add => UpdateIcon_Endpoint.Add(value); remove => UpdateIcon_Endpoint.Remove(value); }
        public static void Invoke_UpdateIcon(orig_UpdateIcon orig, global::RoR2.UI.BuffIcon self)
            => UpdateIcon_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }

    public static class CharacterSelectController
    {
        public delegate void orig_OnEnable(global::RoR2.UI.CharacterSelectController self);
        public delegate void hook_OnEnable(orig_OnEnable orig, global::RoR2.UI.CharacterSelectController self);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnable, orig_OnEnable> OnEnable_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnable, orig_OnEnable>();
        public static event hook_OnEnable OnEnable { add => OnEnable_Endpoint.Add(value); remove => OnEnable_Endpoint.Remove(value); }
        public static void Invoke_OnEnable(orig_OnEnable orig, global::RoR2.UI.CharacterSelectController self)
            => OnEnable_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);

        public delegate void orig_OnDisable(global::RoR2.UI.CharacterSelectController self);
        public delegate void hook_OnDisable(orig_OnDisable orig, global::RoR2.UI.CharacterSelectController self);
        public static readonly HookStandIn.HookEndpoint<hook_OnDisable, orig_OnDisable> OnDisable_Endpoint = new HookStandIn.HookEndpoint<hook_OnDisable, orig_OnDisable>();
        public static event hook_OnDisable OnDisable { add => OnDisable_Endpoint.Add(value); remove => OnDisable_Endpoint.Remove(value); }
        public static void Invoke_OnDisable(orig_OnDisable orig, global::RoR2.UI.CharacterSelectController self)
            => OnDisable_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }

    public static class HUDBossHealthBarController
    {
        public delegate void orig_Update(global::RoR2.UI.HUDBossHealthBarController self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.UI.HUDBossHealthBarController self);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new HookStandIn.HookEndpoint<hook_Update, orig_Update>();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, global::RoR2.UI.HUDBossHealthBarController self)
            => Update_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);

        public delegate void orig_LateUpdate(global::RoR2.UI.HUDBossHealthBarController self);
        public delegate void hook_LateUpdate(orig_LateUpdate orig, global::RoR2.UI.HUDBossHealthBarController self);
        public static readonly HookStandIn.HookEndpoint<hook_LateUpdate, orig_LateUpdate> LateUpdate_Endpoint = new HookStandIn.HookEndpoint<hook_LateUpdate, orig_LateUpdate>();
        public static event hook_LateUpdate LateUpdate { add => LateUpdate_Endpoint.Add(value); remove => LateUpdate_Endpoint.Remove(value); }
        public static void Invoke_LateUpdate(orig_LateUpdate orig, global::RoR2.UI.HUDBossHealthBarController self)
            => LateUpdate_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }

    public static class ScoreboardController
    {
        public delegate void orig_Rebuild(global::RoR2.UI.ScoreboardController self);
        public delegate void hook_Rebuild(orig_Rebuild orig, global::RoR2.UI.ScoreboardController self);
        public static readonly HookStandIn.HookEndpoint<hook_Rebuild, orig_Rebuild> Rebuild_Endpoint = new HookStandIn.HookEndpoint<hook_Rebuild, orig_Rebuild>();
        public static event hook_Rebuild Rebuild { add => Rebuild_Endpoint.Add(value); remove => Rebuild_Endpoint.Remove(value); }
        public static void Invoke_Rebuild(orig_Rebuild orig, global::RoR2.UI.ScoreboardController self)
            => Rebuild_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }

    public static class CombatHealthBarViewer
    {
        public delegate void orig_Update(global::RoR2.UI.CombatHealthBarViewer self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.UI.CombatHealthBarViewer self);
        public static readonly HookStandIn.HookEndpoint<hook_Update, orig_Update> Update_Endpoint = new HookStandIn.HookEndpoint<hook_Update, orig_Update>();
        public static event hook_Update Update { add => Update_Endpoint.Add(value); remove => Update_Endpoint.Remove(value); }
        public static void Invoke_Update(orig_Update orig, global::RoR2.UI.CombatHealthBarViewer self)
            => Update_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);

        public delegate void orig_HandleDamage(global::RoR2.UI.CombatHealthBarViewer self, global::RoR2.HealthComponent victimHealthComponent, global::RoR2.TeamIndex victimTeam);
        public delegate void hook_HandleDamage(orig_HandleDamage orig, global::RoR2.UI.CombatHealthBarViewer self, global::RoR2.HealthComponent victimHealthComponent, global::RoR2.TeamIndex victimTeam);
        public static readonly HookStandIn.HookEndpoint<hook_HandleDamage, orig_HandleDamage> HandleDamage_Endpoint = new HookStandIn.HookEndpoint<hook_HandleDamage, orig_HandleDamage>();
        public static event hook_HandleDamage HandleDamage { add => HandleDamage_Endpoint.Add(value); remove => HandleDamage_Endpoint.Remove(value); }
        public static void Invoke_HandleDamage(orig_HandleDamage orig, global::RoR2.UI.CombatHealthBarViewer self, global::RoR2.HealthComponent victimHealthComponent, global::RoR2.TeamIndex victimTeam)
            => HandleDamage_Endpoint.Chain(orig, (h, next) => (s, v, t) => h(next, s, v, t))(self, victimHealthComponent, victimTeam);
    }

    public static class ObjectivePanelController
    {
        public delegate void orig_AddObjectiveTracker(global::RoR2.UI.ObjectivePanelController self, global::RoR2.UI.ObjectivePanelController.ObjectiveTracker objectiveTracker);
        public delegate void hook_AddObjectiveTracker(orig_AddObjectiveTracker orig, global::RoR2.UI.ObjectivePanelController self, global::RoR2.UI.ObjectivePanelController.ObjectiveTracker objectiveTracker);
        public static readonly HookStandIn.HookEndpoint<hook_AddObjectiveTracker, orig_AddObjectiveTracker> AddObjectiveTracker_Endpoint = new HookStandIn.HookEndpoint<hook_AddObjectiveTracker, orig_AddObjectiveTracker>();
        public static event hook_AddObjectiveTracker AddObjectiveTracker { add => AddObjectiveTracker_Endpoint.Add(value); remove => AddObjectiveTracker_Endpoint.Remove(value); }
        public static void Invoke_AddObjectiveTracker(orig_AddObjectiveTracker orig, global::RoR2.UI.ObjectivePanelController self, global::RoR2.UI.ObjectivePanelController.ObjectiveTracker objectiveTracker)
            => AddObjectiveTracker_Endpoint.Chain(orig, (h, next) => (s, t) => h(next, s, t))(self, objectiveTracker);
    }
}

namespace On.RoR2.UI.MainMenu
{
    public static class BaseMainMenuScreen
    {
        public delegate void orig_OnEnter(global::RoR2.UI.MainMenu.BaseMainMenuScreen self, global::RoR2.UI.MainMenu.MainMenuController mainMenuController);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::RoR2.UI.MainMenu.BaseMainMenuScreen self, global::RoR2.UI.MainMenu.MainMenuController mainMenuController);
        public static readonly HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter> OnEnter_Endpoint = new HookStandIn.HookEndpoint<hook_OnEnter, orig_OnEnter>();
        public static event hook_OnEnter OnEnter { add => OnEnter_Endpoint.Add(value); remove => OnEnter_Endpoint.Remove(value); }
        public static void Invoke_OnEnter(orig_OnEnter orig, global::RoR2.UI.MainMenu.BaseMainMenuScreen self, global::RoR2.UI.MainMenu.MainMenuController mainMenuController)
            => OnEnter_Endpoint.Chain(orig, (h, next) => (s, m) => h(next, s, m))(self, mainMenuController);
    }
}
