// Stand-in for the game's CharacterBody: stats computed from base values, level, items and buffs; buffs and
// timed buffs; links to the master and the body's other components. Hooked methods run through On.RoR2.CharacterBody.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum HullClassification { Human, Golem, BeastHull }

    public class CharacterBody : NetworkBehaviour
    {
        public static readonly List<CharacterBody> instancesList = new List<CharacterBody>();
        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<CharacterBody> readOnlyInstancesList = instancesList.AsReadOnly();

        public string baseNameToken;
        public Texture portraitIcon;
        public BodyIndex bodyIndex = BodyIndex.None;
        public HullClassification hullClassification;
        public bool isFlying;
        public float baseMaxHealth = 100f, levelMaxHealth = 30f, baseMaxShield, levelMaxShield, baseRegen = 1f, levelRegen = 0.2f;
        public float baseDamage = 12f, levelDamage = 2.4f, baseAttackSpeed = 1f, levelAttackSpeed, baseCrit = 1f, levelCrit;
        public float baseMoveSpeed = 7f, levelMoveSpeed, baseArmor, levelArmor;
        public HurtBox mainHurtBox;
        public HurtBoxGroup hurtBoxGroup;
        public Transform aimOriginTransform;

        public float maxHealth { get; set; }
        public float maxShield { get; set; }
        public float regen { get; set; }
        public float damage { get; set; }
        public float attackSpeed { get; set; }
        public float crit { get; set; }
        public float moveSpeed { get; set; }
        public float armor { get; set; }
        public float level { get; set; } = 1f;

        public GameObject masterObject { get; private set; }
        public CharacterMaster master { get; private set; }
        public Inventory inventory => master ? master.inventory : null;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public EquipmentSlot equipmentSlot => GetComponent<EquipmentSlot>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public bool hasEffectiveAuthority => NetworkServer.active || hasAuthority;
        public bool isElite { get; private set; }
        public bool hasCloakBuff => HasBuff(RoR2Content.Buffs.Cloak);
        /// <summary>
        /// Fixed one unit above the transform. The game instead takes the position of the body's
        /// core transform when there is one.
        /// </summary>
        public Vector3 corePosition => transform.position + Vector3.up;
        public Vector3 footPosition => transform.position;
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : corePosition;

        private int[] buffs = new int[0];
        public BuffIndex[] activeBuffsList = new BuffIndex[0];
        public int activeBuffsListCount => activeBuffsList.Length;
        private readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        private class TimedBuff { public BuffIndex buffIndex; public float timer; }

        private bool statsDirty;

        private void Awake() => On.RoR2.CharacterBody.Invoke_Awake(self => self.AwakePlain(), this);
        private void AwakePlain()
        {
            RecalculateStats();
            FillHealth();
        }

        private void FillHealth()
        {
            var hc = healthComponent;
            if (hc && NetworkServer.active)
            {
                hc.health = maxHealth;
                hc.shield = maxShield;
            }
        }



        private void OnEnable() => instancesList.Add(this);
        private void OnDisable() => instancesList.Remove(this);

        public void Start() => On.RoR2.CharacterBody.Invoke_Start(self => self.StartPlain(), this);
        private void StartPlain()
        {
            RecalculateStats();
            FillHealth();
            statsDirty = true;
        }

        /// <summary>
        /// Reads the input bank and fires skills and equipment straight from the body each tick. In
        /// the game the body does not do this, and skills are fired by the entity states running on
        /// its state machines.
        /// </summary>
        private void FixedUpdate()
        {
            if (statsDirty)
            {
                statsDirty = false;
                RecalculateStats();
            }
            var input = inputBank;
            if (input && hasEffectiveAuthority && healthComponent && healthComponent.alive)
            {
                if (characterMotor)
                    characterMotor.moveDirection = input.moveVector;
                var skills = skillLocator;
                if (skills)
                {
                    if (input.skill1.down) skills.primary?.ExecuteIfReady();
                    if (input.skill2.down) skills.secondary?.ExecuteIfReady();
                    if (input.skill3.down) skills.utility?.ExecuteIfReady();
                    if (input.skill4.down) skills.special?.ExecuteIfReady();
                }
                if (input.activateEquipment.justPressed && equipmentSlot)
                    equipmentSlot.ExecuteIfReady();
            }
            if (!NetworkServer.active)
                return;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                var timed = timedBuffs[i];
                timed.timer -= Time.fixedDeltaTime;
                if (timed.timer <= 0f)
                {
                    timedBuffs.RemoveAt(i);
                    RemoveBuff(timed.buffIndex);
                }
            }
        }

        public void SetMaster(CharacterMaster newMaster)
        {
            master = newMaster;
            masterObject = newMaster ? newMaster.gameObject : null;
            OnInventoryChanged();
        }

        private BuffDef equipmentBuff;

        // Keeps the passive buff of the held equipment (elite aspects) on the body, then recomputes the stats.
        public void OnInventoryChanged()
        {
            var held = inventory ? EquipmentCatalog.GetEquipmentDef(inventory.currentEquipmentIndex) : null;
            var buff = held ? held.passiveBuffDef : null;
            if (NetworkServer.active && buff != equipmentBuff)
            {
                if (equipmentBuff)
                    RemoveBuff(equipmentBuff);
                if (buff)
                    AddBuff(buff);
                equipmentBuff = buff;
            }
            RecalculateStats();
        }

        public void RecalculateStats() => On.RoR2.CharacterBody.Invoke_RecalculateStats(self => self.RecalculateStatsPlain(), this);
        /// <summary>
        /// Sums only a few base, level, item and buff terms, while the game's version draws on many
        /// more items and buffs. The game also has no stat multiplier for the elite flag itself,
        /// and its Infusion adds the health banked from kills rather than a percentage per item.
        /// </summary>
        private void RecalculateStatsPlain()
        {
            var inv = inventory;
            int Count(ItemDef item) => inv ? inv.GetItemCount(item) : 0;
            TeamIndex team = teamComponent ? teamComponent.teamIndex : TeamIndex.None;
            float teamLevel = TeamManager.instance ? TeamManager.instance.GetTeamLevel(team) : 1f;
            if (Count(RoR2Content.Items.UseAmbientLevel) > 0 && Run.instance)
                teamLevel = Mathf.Max(teamLevel, Run.instance.ambientLevelFloor);
            level = Mathf.Max(1f, teamLevel);
            float levelUps = level - 1f;
            isElite = false;
            for (int i = 0; i < buffs.Length; i++)
                if (buffs[i] > 0 && BuffCatalog.GetBuffDef((BuffIndex)i)?.eliteDef != null)
                    isElite = true;
            float oldMaxHealth = maxHealth;
            maxHealth = (baseMaxHealth + levelMaxHealth * levelUps + 40f * Count(RoR2Content.Items.Knurl)) * (1f + 0.1f * Count(RoR2Content.Items.Infusion)) * (isElite ? 4f : 1f);
            maxShield = baseMaxShield + levelMaxShield * levelUps + 0.08f * maxHealth * Count(RoR2Content.Items.PersonalShield);
            if (Count(RoR2Content.Items.ShieldOnly) > 0)
            {
                maxShield += maxHealth * (1.25f + 0.25f * (Count(RoR2Content.Items.ShieldOnly) - 1));
                maxHealth = 1f;
            }
            regen = baseRegen + levelRegen * levelUps + 1.6f * Count(RoR2Content.Items.Knurl);
            damage = (baseDamage + levelDamage * levelUps) * (isElite ? 2f : 1f);
            attackSpeed = (baseAttackSpeed + levelAttackSpeed * levelUps) * (1f + 0.15f * Count(RoR2Content.Items.Syringe));
            crit = baseCrit + levelCrit * levelUps + 10f * Count(RoR2Content.Items.CritGlasses);
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * levelUps) * (1f + 0.14f * Count(RoR2Content.Items.Hoof));
            armor = baseArmor + levelArmor * levelUps + (HasBuff(RoR2Content.Buffs.ElephantArmorBoost) ? 500f : 0f);
            var hc = healthComponent;
            if (hc && NetworkServer.active && maxHealth > oldMaxHealth && oldMaxHealth > 0f)
                hc.health += maxHealth - oldMaxHealth;
            if (hc && hc.health > maxHealth)
                hc.health = maxHealth;
            if (hc && hc.shield > maxShield)
                hc.shield = maxShield;
        }

        private void EnsureBuffArray()
        {
            if (buffs.Length < BuffCatalog.buffCount)
                System.Array.Resize(ref buffs, BuffCatalog.buffCount);
        }

        public int GetBuffCount(BuffIndex buffType)
        {
            EnsureBuffArray();
            return buffType >= 0 && (int)buffType < buffs.Length ? buffs[(int)buffType] : 0;
        }
        public int GetBuffCount(BuffDef buffDef) => buffDef ? GetBuffCount(buffDef.buffIndex) : 0;
        public bool HasBuff(BuffIndex buffType) => GetBuffCount(buffType) > 0;
        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;

        public void SetBuffCount(BuffIndex buffType, int newCount)
        {
            EnsureBuffArray();
            if (buffType < 0 || (int)buffType >= buffs.Length)
                return;
            var def = BuffCatalog.GetBuffDef(buffType);
            buffs[(int)buffType] = def && !def.canStack ? Mathf.Min(newCount, 1) : Mathf.Max(newCount, 0);
            var active = new List<BuffIndex>();
            for (int i = 0; i < buffs.Length; i++)
                if (buffs[i] > 0)
                    active.Add((BuffIndex)i);
            activeBuffsList = active.ToArray();
            RecalculateStats();
        }

        public void AddBuff(BuffIndex buffType)
        {
            if (buffType != BuffIndex.None)
                SetBuffCount(buffType, GetBuffCount(buffType) + 1);
        }
        public void AddBuff(BuffDef buffDef) => AddBuff(buffDef ? buffDef.buffIndex : BuffIndex.None);

        public void RemoveBuff(BuffIndex buffType) => RemoveBuffInternal(buffType);
        public void RemoveBuff(BuffDef buffDef) => RemoveBuff(buffDef ? buffDef.buffIndex : BuffIndex.None);
        private void RemoveBuffInternal(BuffIndex buffType)
        {
            if (buffType != BuffIndex.None && GetBuffCount(buffType) > 0)
                SetBuffCount(buffType, GetBuffCount(buffType) - 1);
        }

        public void ClearTimedBuffs(BuffIndex buffType)
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
                if (timedBuffs[i].buffIndex == buffType)
                {
                    timedBuffs.RemoveAt(i);
                    RemoveBuff(buffType);
                }
        }

        public void AddTimedBuff(BuffDef buffDef, float duration)
            => On.RoR2.CharacterBody.Invoke_AddTimedBuff_BuffDef_float((self, b, d) => self.AddTimedBuffPlain(b, d), this, buffDef, duration);
        public void AddTimedBuff(BuffIndex buffType, float duration) => AddTimedBuff(BuffCatalog.GetBuffDef(buffType), duration);
        private void AddTimedBuffPlain(BuffDef buffDef, float duration)
        {
            if (!NetworkServer.active || !buffDef)
                return;
            if (!buffDef.canStack)
            {
                var existing = timedBuffs.Find(t => t.buffIndex == buffDef.buffIndex);
                if (existing != null)
                {
                    existing.timer = Mathf.Max(existing.timer, duration);
                    return;
                }
                if (HasBuff(buffDef))
                    return;
            }
            timedBuffs.Add(new TimedBuff { buffIndex = buffDef.buffIndex, timer = duration });
            AddBuff(buffDef);
        }

        /// <summary>
        /// Calls AddTimedBuff in place instead of sending a command, so on a client, where
        /// AddTimedBuffPlain returns at once, the buff is dropped. The game's networked command
        /// wrapper forwards the call to the server there.
        /// </summary>
        public void CallCmdAddTimedBuff(BuffIndex buffType, float duration) => AddTimedBuff(buffType, duration);

        public VisibilityLevel GetVisibilityLevel(CharacterBody observer) => GetVisibilityLevel(observer ? observer.teamComponent.teamIndex : TeamIndex.None);
        public VisibilityLevel GetVisibilityLevel(TeamIndex observerTeam)
            => On.RoR2.CharacterBody.Invoke_GetVisibilityLevel_TeamIndex((self, t) => self.GetVisibilityLevelPlain(t), this, observerTeam);
        private VisibilityLevel GetVisibilityLevelPlain(TeamIndex observerTeam)
        {
            if (!hasCloakBuff)
                return VisibilityLevel.Visible;
            return teamComponent && teamComponent.teamIndex == observerTeam ? VisibilityLevel.Visible : VisibilityLevel.Cloaked;
        }

        public string GetDisplayName() => Language.GetString(baseNameToken);
        public string GetUserName() => Util.GetBestBodyName(gameObject);

        public void SetLoadoutServer(Loadout loadout)
        {
            if (!NetworkServer.active || skillLocator == null)
                return;
            var skills = skillLocator.allSkills;
            for (int i = 0; i < skills.Length; i++)
            {
                var variants = skills[i].skillFamily ? skills[i].skillFamily.variants : null;
                uint variant = loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, i);
                if (variants != null && variant < variants.Length)
                    skills[i].SetBaseSkill(variants[variant].skillDef);
            }
        }
    }
}
