// Stand-in for the game's skills: SkillDef, SkillFamily, GenericSkill (stock and recharge), SkillLocator, and the
// Loadout that picks a skill variant per body slot.
using System;
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName = "Weapon";
        public Sprite icon;
        public EntityStates.SerializableEntityStateType activationState;
        public EntityStates.InterruptPriority interruptPriority;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool beginSkillCooldownOnSkillEnd, isCombatSkill = true, canceledFromSprinting, mustKeyPress, resetCooldownTimerOnUse, fullRestockOnAssign = true;

        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;

        public bool CanExecute(GenericSkill skillSlot) => On.RoR2.Skills.SkillDef.Invoke_CanExecute((self, s) => self.CanExecutePlain(s), this, skillSlot);
        /// <summary>
        /// Checks only stock and that a state machine exists; the game's SkillDef also refuses when
        /// the machine has a pending state or its current state can't be interrupted at this
        /// priority.
        /// </summary>
        private bool CanExecutePlain(GenericSkill skillSlot) => IsReady(skillSlot) && skillSlot.stateMachine;

        public void OnExecute(GenericSkill skillSlot) => On.RoR2.Skills.SkillDef.Invoke_OnExecute((self, s) => self.OnExecutePlain(s), this, skillSlot);
        private void OnExecutePlain(GenericSkill skillSlot)
        {
            var state = EntityStateCatalog.InstantiateState(ref activationState);
            // The state is set outright, without the interruptPriority that the game passes
            // through SetInterruptState.
            if (state != null)
                skillSlot.stateMachine.SetNextState(state);
            skillSlot.stock -= stockToConsume;
            if (resetCooldownTimerOnUse)
                skillSlot.rechargeStopwatch = 0f;
        }
    }

    public static class SkillCatalog
    {
        private static readonly List<SkillDef> defs = new List<SkillDef>();
        public static IEnumerable<SkillDef> allSkillDefs => defs;

        public static void Register(SkillDef def)
        {
            if (!defs.Contains(def))
                defs.Add(def);
        }
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
        public SkillDef defaultSkillDef => variants.Length > 0 ? variants[0].skillDef : null;
    }
}

namespace RoR2
{
    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public SkillFamily skillFamily;
        public SkillDef baseSkill { get; private set; }
        /// <summary>
        /// Always the base skill here; the game's GenericSkill can return an override skill set
        /// over the base one.
        /// </summary>
        public SkillDef skillDef => baseSkill;
        public int stock { get; set; }
        public float rechargeStopwatch { get; set; }
        /// <summary>
        /// Taken straight from the def; the game's GenericSkill adds bonus stock from the body and
        /// scales the recharge interval by a cooldown scale.
        /// </summary>
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        public float baseRechargeInterval => skillDef ? skillDef.baseRechargeInterval : 0f;
        public EntityStates.SerializableEntityStateType activationState => skillDef ? skillDef.activationState : default;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public EntityStateMachine stateMachine
        {
            get
            {
                foreach (var machine in GetComponents<EntityStateMachine>())
                    if (skillDef && machine.customName == skillDef.activationStateMachineName)
                        return machine;
                return null;
            }
        }

        private void Awake()
        {
            if (!baseSkill && skillFamily)
                SetBaseSkill(skillFamily.defaultSkillDef);
        }

        public void SetBaseSkill(SkillDef newSkillDef)
        {
            baseSkill = newSkillDef;
            rechargeStopwatch = 0f;
            stock = newSkillDef && newSkillDef.fullRestockOnAssign ? maxStock : 0;
        }

        private void FixedUpdate() => RunRecharge(Time.fixedDeltaTime);

        public void RunRecharge(float dt) => On.RoR2.GenericSkill.Invoke_RunRecharge_float((self, d) => self.RunRechargePlain(d), this, dt);
        private void RunRechargePlain(float dt)
        {
            if (stock >= maxStock)
                return;
            rechargeStopwatch += dt;
            if (rechargeStopwatch >= baseRechargeInterval)
            {
                rechargeStopwatch -= baseRechargeInterval;
                stock = Mathf.Min(stock + (skillDef ? skillDef.rechargeStock : 1), maxStock);
            }
        }

        public bool IsReady() => On.RoR2.GenericSkill.Invoke_IsReady(self => self.skillDef && self.skillDef.IsReady(self), this);
        public bool CanExecute() => On.RoR2.GenericSkill.Invoke_CanExecute(self => self.skillDef && self.skillDef.CanExecute(self), this);

        public bool ExecuteIfReady()
        {
            if (!CanExecute())
                return false;
            skillDef.OnExecute(this);
            return true;
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
        public GenericSkill[] allSkills => GetComponents<GenericSkill>();

        public GenericSkill GetSkill(SkillSlot skillSlot)
        {
            switch (skillSlot)
            {
                case SkillSlot.Primary: return primary;
                case SkillSlot.Secondary: return secondary;
                case SkillSlot.Utility: return utility;
                case SkillSlot.Special: return special;
                default: return null;
            }
        }
    }

    public class Loadout
    {
        public readonly BodyLoadoutManager bodyLoadoutManager = new BodyLoadoutManager();

        public void Copy(Loadout target) => bodyLoadoutManager.CopyTo(target.bodyLoadoutManager);

        public class BodyLoadoutManager
        {
            private struct BodyInfo
            {
                public GenericSkill[] prefabSkillSlots;
            }

            private static BodyInfo[] allBodyInfos = new BodyInfo[0];
            private readonly Dictionary<(BodyIndex, int), uint> skillVariants = new Dictionary<(BodyIndex, int), uint>();

            internal static void AddBody(CharacterBody bodyPrefab)
            {
                if ((int)bodyPrefab.bodyIndex >= allBodyInfos.Length)
                    Array.Resize(ref allBodyInfos, (int)bodyPrefab.bodyIndex + 1);
                allBodyInfos[(int)bodyPrefab.bodyIndex].prefabSkillSlots = bodyPrefab.GetComponents<GenericSkill>();
            }

            public uint GetSkillVariant(BodyIndex bodyIndex, int skillSlot) => skillVariants.TryGetValue((bodyIndex, skillSlot), out var v) ? v : 0u;
            public void SetSkillVariant(BodyIndex bodyIndex, int skillSlot, uint skillVariant) => skillVariants[(bodyIndex, skillSlot)] = skillVariant;

            internal void CopyTo(BodyLoadoutManager target)
            {
                target.skillVariants.Clear();
                foreach (var kv in skillVariants)
                    target.skillVariants[kv.Key] = kv.Value;
            }
        }
    }
}
