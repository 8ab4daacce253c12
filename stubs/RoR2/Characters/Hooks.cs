// Stand-in for the On.* hook classes of the character-side game types: each hooked method's orig/hook delegates,
// its event, and the Invoke_ helper through which the stand-in method runs its hook chain.

namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_Awake(global::RoR2.CharacterBody self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.CharacterBody self);
        public static readonly HookStandIn.HookEndpoint<hook_Awake, orig_Awake> Awake_Endpoint = new HookStandIn.HookEndpoint<hook_Awake, orig_Awake>();
        /// <summary>
        /// In MonoMod's generated On classes, subscribing to this event detours CharacterBody.Awake
        /// itself, so every call in the game runs the hook. Here the accessor only hands the hook
        /// to Awake_Endpoint, and the game method does nothing different on its own. The same holds
        /// for every event in this file.
        /// </summary>
        public static event hook_Awake Awake { add => Awake_Endpoint.Add(value); remove => Awake_Endpoint.Remove(value); }
        public static void Invoke_Awake(orig_Awake orig, global::RoR2.CharacterBody self)
            => Awake_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate void orig_Start(global::RoR2.CharacterBody self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.CharacterBody self);
        public static readonly HookStandIn.HookEndpoint<hook_Start, orig_Start> Start_Endpoint = new HookStandIn.HookEndpoint<hook_Start, orig_Start>();
        public static event hook_Start Start { add => Start_Endpoint.Add(value); remove => Start_Endpoint.Remove(value); }
        public static void Invoke_Start(orig_Start orig, global::RoR2.CharacterBody self)
            => Start_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate void orig_RecalculateStats(global::RoR2.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self);
        public static readonly HookStandIn.HookEndpoint<hook_RecalculateStats, orig_RecalculateStats> RecalculateStats_Endpoint = new HookStandIn.HookEndpoint<hook_RecalculateStats, orig_RecalculateStats>();
        public static event hook_RecalculateStats RecalculateStats { add => RecalculateStats_Endpoint.Add(value); remove => RecalculateStats_Endpoint.Remove(value); }
        public static void Invoke_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self)
            => RecalculateStats_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate void orig_AddTimedBuff_BuffDef_float(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration);
        public delegate void hook_AddTimedBuff_BuffDef_float(orig_AddTimedBuff_BuffDef_float orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration);
        public static readonly HookStandIn.HookEndpoint<hook_AddTimedBuff_BuffDef_float, orig_AddTimedBuff_BuffDef_float> AddTimedBuff_BuffDef_float_Endpoint = new HookStandIn.HookEndpoint<hook_AddTimedBuff_BuffDef_float, orig_AddTimedBuff_BuffDef_float>();
        public static event hook_AddTimedBuff_BuffDef_float AddTimedBuff_BuffDef_float { add => AddTimedBuff_BuffDef_float_Endpoint.Add(value); remove => AddTimedBuff_BuffDef_float_Endpoint.Remove(value); }
        public static void Invoke_AddTimedBuff_BuffDef_float(orig_AddTimedBuff_BuffDef_float orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration)
            => AddTimedBuff_BuffDef_float_Endpoint.Chain(orig, (h, next) => (s, a0, a1) => h(next, s, a0, a1))(self, buffDef, duration);

        public delegate global::RoR2.VisibilityLevel orig_GetVisibilityLevel_TeamIndex(global::RoR2.CharacterBody self, global::RoR2.TeamIndex observerTeam);
        public delegate global::RoR2.VisibilityLevel hook_GetVisibilityLevel_TeamIndex(orig_GetVisibilityLevel_TeamIndex orig, global::RoR2.CharacterBody self, global::RoR2.TeamIndex observerTeam);
        public static readonly HookStandIn.HookEndpoint<hook_GetVisibilityLevel_TeamIndex, orig_GetVisibilityLevel_TeamIndex> GetVisibilityLevel_TeamIndex_Endpoint = new HookStandIn.HookEndpoint<hook_GetVisibilityLevel_TeamIndex, orig_GetVisibilityLevel_TeamIndex>();
        public static event hook_GetVisibilityLevel_TeamIndex GetVisibilityLevel_TeamIndex { add => GetVisibilityLevel_TeamIndex_Endpoint.Add(value); remove => GetVisibilityLevel_TeamIndex_Endpoint.Remove(value); }
        public static global::RoR2.VisibilityLevel Invoke_GetVisibilityLevel_TeamIndex(orig_GetVisibilityLevel_TeamIndex orig, global::RoR2.CharacterBody self, global::RoR2.TeamIndex observerTeam)
            => GetVisibilityLevel_TeamIndex_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, observerTeam);
    }

    public static class CharacterMaster
    {
        public delegate void orig_OnBodyDeath(global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body);
        public delegate void hook_OnBodyDeath(orig_OnBodyDeath orig, global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body);
        public static readonly HookStandIn.HookEndpoint<hook_OnBodyDeath, orig_OnBodyDeath> OnBodyDeath_Endpoint = new HookStandIn.HookEndpoint<hook_OnBodyDeath, orig_OnBodyDeath>();
        public static event hook_OnBodyDeath OnBodyDeath { add => OnBodyDeath_Endpoint.Add(value); remove => OnBodyDeath_Endpoint.Remove(value); }
        public static void Invoke_OnBodyDeath(orig_OnBodyDeath orig, global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body)
            => OnBodyDeath_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, body);

        public delegate void orig_RespawnExtraLife(global::RoR2.CharacterMaster self);
        public delegate void hook_RespawnExtraLife(orig_RespawnExtraLife orig, global::RoR2.CharacterMaster self);
        public static readonly HookStandIn.HookEndpoint<hook_RespawnExtraLife, orig_RespawnExtraLife> RespawnExtraLife_Endpoint = new HookStandIn.HookEndpoint<hook_RespawnExtraLife, orig_RespawnExtraLife>();
        public static event hook_RespawnExtraLife RespawnExtraLife { add => RespawnExtraLife_Endpoint.Add(value); remove => RespawnExtraLife_Endpoint.Remove(value); }
        public static void Invoke_RespawnExtraLife(orig_RespawnExtraLife orig, global::RoR2.CharacterMaster self)
            => RespawnExtraLife_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate global::RoR2.CharacterBody orig_Respawn_Vector3_Quaternion_bool(global::RoR2.CharacterMaster self, global::UnityEngine.Vector3 footPosition, global::UnityEngine.Quaternion rotation, bool wasRevivedMidStage);
        public delegate global::RoR2.CharacterBody hook_Respawn_Vector3_Quaternion_bool(orig_Respawn_Vector3_Quaternion_bool orig, global::RoR2.CharacterMaster self, global::UnityEngine.Vector3 footPosition, global::UnityEngine.Quaternion rotation, bool wasRevivedMidStage);
        public static readonly HookStandIn.HookEndpoint<hook_Respawn_Vector3_Quaternion_bool, orig_Respawn_Vector3_Quaternion_bool> Respawn_Vector3_Quaternion_bool_Endpoint = new HookStandIn.HookEndpoint<hook_Respawn_Vector3_Quaternion_bool, orig_Respawn_Vector3_Quaternion_bool>();
        public static event hook_Respawn_Vector3_Quaternion_bool Respawn_Vector3_Quaternion_bool { add => Respawn_Vector3_Quaternion_bool_Endpoint.Add(value); remove => Respawn_Vector3_Quaternion_bool_Endpoint.Remove(value); }
        public static global::RoR2.CharacterBody Invoke_Respawn_Vector3_Quaternion_bool(orig_Respawn_Vector3_Quaternion_bool orig, global::RoR2.CharacterMaster self, global::UnityEngine.Vector3 footPosition, global::UnityEngine.Quaternion rotation, bool wasRevivedMidStage)
            => Respawn_Vector3_Quaternion_bool_Endpoint.Chain(orig, (h, next) => (s, a0, a1, a2) => h(next, s, a0, a1, a2))(self, footPosition, rotation, wasRevivedMidStage);
    }

    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public static readonly HookStandIn.HookEndpoint<hook_TakeDamage, orig_TakeDamage> TakeDamage_Endpoint = new HookStandIn.HookEndpoint<hook_TakeDamage, orig_TakeDamage>();
        public static event hook_TakeDamage TakeDamage { add => TakeDamage_Endpoint.Add(value); remove => TakeDamage_Endpoint.Remove(value); }
        public static void Invoke_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo)
            => TakeDamage_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, damageInfo);

        public delegate float orig_Heal(global::RoR2.HealthComponent self, float amount, global::RoR2.ProcChainMask procChainMask, bool nonRegen);
        public delegate float hook_Heal(orig_Heal orig, global::RoR2.HealthComponent self, float amount, global::RoR2.ProcChainMask procChainMask, bool nonRegen);
        public static readonly HookStandIn.HookEndpoint<hook_Heal, orig_Heal> Heal_Endpoint = new HookStandIn.HookEndpoint<hook_Heal, orig_Heal>();
        public static event hook_Heal Heal { add => Heal_Endpoint.Add(value); remove => Heal_Endpoint.Remove(value); }
        public static float Invoke_Heal(orig_Heal orig, global::RoR2.HealthComponent self, float amount, global::RoR2.ProcChainMask procChainMask, bool nonRegen)
            => Heal_Endpoint.Chain(orig, (h, next) => (s, a0, a1, a2) => h(next, s, a0, a1, a2))(self, amount, procChainMask, nonRegen);
    }

    public static class EquipmentSlot
    {
        public delegate void orig_Execute(global::RoR2.EquipmentSlot self);
        public delegate void hook_Execute(orig_Execute orig, global::RoR2.EquipmentSlot self);
        public static readonly HookStandIn.HookEndpoint<hook_Execute, orig_Execute> Execute_Endpoint = new HookStandIn.HookEndpoint<hook_Execute, orig_Execute>();
        public static event hook_Execute Execute { add => Execute_Endpoint.Add(value); remove => Execute_Endpoint.Remove(value); }
        public static void Invoke_Execute(orig_Execute orig, global::RoR2.EquipmentSlot self)
            => Execute_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate bool orig_ExecuteIfReady(global::RoR2.EquipmentSlot self);
        public delegate bool hook_ExecuteIfReady(orig_ExecuteIfReady orig, global::RoR2.EquipmentSlot self);
        public static readonly HookStandIn.HookEndpoint<hook_ExecuteIfReady, orig_ExecuteIfReady> ExecuteIfReady_Endpoint = new HookStandIn.HookEndpoint<hook_ExecuteIfReady, orig_ExecuteIfReady>();
        public static event hook_ExecuteIfReady ExecuteIfReady { add => ExecuteIfReady_Endpoint.Add(value); remove => ExecuteIfReady_Endpoint.Remove(value); }
        public static bool Invoke_ExecuteIfReady(orig_ExecuteIfReady orig, global::RoR2.EquipmentSlot self)
            => ExecuteIfReady_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);
    }

    public static class GenericSkill
    {
        public delegate bool orig_CanExecute(global::RoR2.GenericSkill self);
        public delegate bool hook_CanExecute(orig_CanExecute orig, global::RoR2.GenericSkill self);
        public static readonly HookStandIn.HookEndpoint<hook_CanExecute, orig_CanExecute> CanExecute_Endpoint = new HookStandIn.HookEndpoint<hook_CanExecute, orig_CanExecute>();
        public static event hook_CanExecute CanExecute { add => CanExecute_Endpoint.Add(value); remove => CanExecute_Endpoint.Remove(value); }
        public static bool Invoke_CanExecute(orig_CanExecute orig, global::RoR2.GenericSkill self)
            => CanExecute_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate bool orig_IsReady(global::RoR2.GenericSkill self);
        public delegate bool hook_IsReady(orig_IsReady orig, global::RoR2.GenericSkill self);
        public static readonly HookStandIn.HookEndpoint<hook_IsReady, orig_IsReady> IsReady_Endpoint = new HookStandIn.HookEndpoint<hook_IsReady, orig_IsReady>();
        public static event hook_IsReady IsReady { add => IsReady_Endpoint.Add(value); remove => IsReady_Endpoint.Remove(value); }
        public static bool Invoke_IsReady(orig_IsReady orig, global::RoR2.GenericSkill self)
            => IsReady_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);

        public delegate void orig_RunRecharge_float(global::RoR2.GenericSkill self, float dt);
        public delegate void hook_RunRecharge_float(orig_RunRecharge_float orig, global::RoR2.GenericSkill self, float dt);
        public static readonly HookStandIn.HookEndpoint<hook_RunRecharge_float, orig_RunRecharge_float> RunRecharge_float_Endpoint = new HookStandIn.HookEndpoint<hook_RunRecharge_float, orig_RunRecharge_float>();
        public static event hook_RunRecharge_float RunRecharge_float { add => RunRecharge_float_Endpoint.Add(value); remove => RunRecharge_float_Endpoint.Remove(value); }
        public static void Invoke_RunRecharge_float(orig_RunRecharge_float orig, global::RoR2.GenericSkill self, float dt)
            => RunRecharge_float_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, dt);
    }

    public static class SetStateOnHurt
    {
        public delegate void orig_OnTakeDamageServer(global::RoR2.SetStateOnHurt self, global::RoR2.DamageReport damageReport);
        public delegate void hook_OnTakeDamageServer(orig_OnTakeDamageServer orig, global::RoR2.SetStateOnHurt self, global::RoR2.DamageReport damageReport);
        public static readonly HookStandIn.HookEndpoint<hook_OnTakeDamageServer, orig_OnTakeDamageServer> OnTakeDamageServer_Endpoint = new HookStandIn.HookEndpoint<hook_OnTakeDamageServer, orig_OnTakeDamageServer>();
        public static event hook_OnTakeDamageServer OnTakeDamageServer { add => OnTakeDamageServer_Endpoint.Add(value); remove => OnTakeDamageServer_Endpoint.Remove(value); }
        public static void Invoke_OnTakeDamageServer(orig_OnTakeDamageServer orig, global::RoR2.SetStateOnHurt self, global::RoR2.DamageReport damageReport)
            => OnTakeDamageServer_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, damageReport);

        public delegate void orig_SetShockInternal(global::RoR2.SetStateOnHurt self, float duration);
        public delegate void hook_SetShockInternal(orig_SetShockInternal orig, global::RoR2.SetStateOnHurt self, float duration);
        public static readonly HookStandIn.HookEndpoint<hook_SetShockInternal, orig_SetShockInternal> SetShockInternal_Endpoint = new HookStandIn.HookEndpoint<hook_SetShockInternal, orig_SetShockInternal>();
        public static event hook_SetShockInternal SetShockInternal { add => SetShockInternal_Endpoint.Add(value); remove => SetShockInternal_Endpoint.Remove(value); }
        public static void Invoke_SetShockInternal(orig_SetShockInternal orig, global::RoR2.SetStateOnHurt self, float duration)
            => SetShockInternal_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, duration);

        public delegate void orig_SetStunInternal(global::RoR2.SetStateOnHurt self, float duration);
        public delegate void hook_SetStunInternal(orig_SetStunInternal orig, global::RoR2.SetStateOnHurt self, float duration);
        public static readonly HookStandIn.HookEndpoint<hook_SetStunInternal, orig_SetStunInternal> SetStunInternal_Endpoint = new HookStandIn.HookEndpoint<hook_SetStunInternal, orig_SetStunInternal>();
        public static event hook_SetStunInternal SetStunInternal { add => SetStunInternal_Endpoint.Add(value); remove => SetStunInternal_Endpoint.Remove(value); }
        public static void Invoke_SetStunInternal(orig_SetStunInternal orig, global::RoR2.SetStateOnHurt self, float duration)
            => SetStunInternal_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, duration);
    }

    public static class TeamComponent
    {
        public delegate void orig_SetupIndicator(global::RoR2.TeamComponent self);
        public delegate void hook_SetupIndicator(orig_SetupIndicator orig, global::RoR2.TeamComponent self);
        public static readonly HookStandIn.HookEndpoint<hook_SetupIndicator, orig_SetupIndicator> SetupIndicator_Endpoint = new HookStandIn.HookEndpoint<hook_SetupIndicator, orig_SetupIndicator>();
        public static event hook_SetupIndicator SetupIndicator { add => SetupIndicator_Endpoint.Add(value); remove => SetupIndicator_Endpoint.Remove(value); }
        public static void Invoke_SetupIndicator(orig_SetupIndicator orig, global::RoR2.TeamComponent self)
            => SetupIndicator_Endpoint.Chain(orig, (h, next) => (s) => h(next, s))(self);
    }
}

namespace On.RoR2.Skills
{
    public static class SkillDef
    {
        public delegate bool orig_CanExecute(global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot);
        public delegate bool hook_CanExecute(orig_CanExecute orig, global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot);
        public static readonly HookStandIn.HookEndpoint<hook_CanExecute, orig_CanExecute> CanExecute_Endpoint = new HookStandIn.HookEndpoint<hook_CanExecute, orig_CanExecute>();
        public static event hook_CanExecute CanExecute { add => CanExecute_Endpoint.Add(value); remove => CanExecute_Endpoint.Remove(value); }
        public static bool Invoke_CanExecute(orig_CanExecute orig, global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot)
            => CanExecute_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, skillSlot);

        public delegate void orig_OnExecute(global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot);
        public delegate void hook_OnExecute(orig_OnExecute orig, global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot);
        public static readonly HookStandIn.HookEndpoint<hook_OnExecute, orig_OnExecute> OnExecute_Endpoint = new HookStandIn.HookEndpoint<hook_OnExecute, orig_OnExecute>();
        public static event hook_OnExecute OnExecute { add => OnExecute_Endpoint.Add(value); remove => OnExecute_Endpoint.Remove(value); }
        public static void Invoke_OnExecute(orig_OnExecute orig, global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot)
            => OnExecute_Endpoint.Chain(orig, (h, next) => (s, a0) => h(next, s, a0))(self, skillSlot);
    }
}
