// Stand-in for the game's HealthComponent (health, shield, barrier, damage with armor, healing, regeneration,
// death that reaches the master), DamageInfo, DamageReport, GlobalEventManager's damage/death events, DotController.
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class DamageInfo
    {
        public float damage, procCoefficient = 1f;
        public bool crit, rejected;
        public GameObject attacker, inflictor;
        public Vector3 position, force;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public DotController.DotIndex dotIndex = DotController.DotIndex.None;
        public ProcChainMask procChainMask;
    }

    public class DamageReport
    {
        public readonly DamageInfo damageInfo;
        public readonly HealthComponent victim;
        public readonly CharacterBody victimBody, attackerBody;
        public readonly CharacterMaster victimMaster;
        public readonly GameObject attacker;
        public readonly float damageDealt;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            attacker = damageInfo.attacker;
            victimBody = victim ? victim.body : null;
            victimMaster = victimBody ? victimBody.master : null;
            attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
        }
    }

    public class DamageDealtMessage
    {
        public GameObject victim, attacker;
        public float damage;
        public bool crit;
        public Vector3 position;
        public DamageColorIndex damageColorIndex;
    }

    public class GlobalEventManager
    {
        public static readonly GlobalEventManager instance = new GlobalEventManager();
        public static event Action<DamageDealtMessage> onClientDamageNotified;

        public static void ClientDamageNotified(DamageDealtMessage message) => onClientDamageNotified?.Invoke(message);

        public static void ServerDamageDealt(DamageReport damageReport)
        {
            damageReport.victimBody?.GetComponent<SetStateOnHurt>()?.OnTakeDamageServer(damageReport);
        }

        public void OnCharacterDeath(DamageReport damageReport)
        {
            // The stub only passes the death on to the victim's master, whereas the game's
            // OnCharacterDeath also runs on-kill item effects and raises
            // GlobalEventManager.onCharacterDeathGlobal.
            if (damageReport.victimMaster)
                damageReport.victimMaster.OnBodyDeath(damageReport.victimBody);
        }
    }

    public class DotController : MonoBehaviour
    {
        /// <summary>
        /// These are only the first entries of the game's DotIndex, with the same values; later
        /// kinds, such as SuperBleed, are absent, and DotController itself has no behaviour in this
        /// stub.
        /// </summary>
        public enum DotIndex { None = -1, Bleed, Burn, Helfire, PercentBurn, Poison, Blight }
    }

    public class HealthComponent : NetworkBehaviour
    {
        public struct HealthBarValues
        {
            public float healthFraction;
            public int healthDisplayValue, maxHealthDisplayValue;
        }

        public const float shieldRechargeDelay = 7f;

        public float health, shield, barrier;
        public GameObject lastHitAttacker { get; private set; }
        public float lastHitTime { get; private set; } = float.NegativeInfinity;

        public float Networkhealth { get => health; set => health = value; }
        public float Networkshield { get => shield; set => shield = value; }
        public float Networkbarrier { get => barrier; set => barrier = value; }

        public CharacterBody body => GetComponent<CharacterBody>();
        public float fullHealth => body ? body.maxHealth : 0f;
        public float fullShield => body ? body.maxShield : 0f;
        public float fullBarrier => fullCombinedHealth;
        public float fullCombinedHealth => fullHealth + fullShield;
        public float combinedHealth => health + shield + barrier;
        public float combinedHealthFraction => fullCombinedHealth > 0f ? (health + shield) / fullCombinedHealth : 0f;
        public bool alive => health > 0f && !dead;

        private bool dead;
        private float regenAccumulator;

        public HealthBarValues GetHealthBarValues()
        {
            float total = Mathf.Max(fullCombinedHealth + barrier, 1f);
            return new HealthBarValues
            {
                healthFraction = Mathf.Clamp01(health / total),
                healthDisplayValue = Mathf.CeilToInt(combinedHealth),
                maxHealthDisplayValue = Mathf.CeilToInt(fullCombinedHealth),
            };
        }

        public void AddBarrier(float value)
        {
            if (NetworkServer.active && alive)
                barrier = Mathf.Min(barrier + value, fullBarrier);
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
            => On.RoR2.HealthComponent.Invoke_Heal((self, a, p, n) => self.HealPlain(a, p, n), this, amount, procChainMask, nonRegen);
        /// <summary>
        /// HealPlain uses neither procChainMask nor nonRegen and only raises health up to
        /// fullHealth, whereas the game's Heal hands these on to its healing item effects.
        /// </summary>
        private float HealPlain(float amount, ProcChainMask procChainMask, bool nonRegen)
        {
            if (!NetworkServer.active || !alive || amount <= 0f)
                return 0f;
            float healed = Mathf.Min(amount, fullHealth - health);
            if (healed <= 0f)
                return 0f;
            health += healed;
            return healed;
        }

        public float HealFraction(float fraction, ProcChainMask procChainMask) => Heal(fraction * fullHealth, procChainMask);

        public void TakeDamage(DamageInfo damageInfo)
            => On.RoR2.HealthComponent.Invoke_TakeDamage((self, d) => self.TakeDamageProcess(d), this, damageInfo);

        private void TakeDamageProcess(DamageInfo damageInfo)
        {
            if (!NetworkServer.active || !alive)
                return;
            var victimBody = body;
            if (victimBody && (damageInfo.damageType & DamageType.BypassBlock) == 0
                && (victimBody.HasBuff(RoR2Content.Buffs.Immune) || victimBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility)))
                damageInfo.rejected = true;
            if (damageInfo.rejected)
                return;
            float damage = damageInfo.damage;
            // A crit always doubles damage here, whereas the game multiplies by the attacker
            // body's critMultiplier, which is 2 by default.
            if (damageInfo.crit)
                damage *= 2f;
            if ((damageInfo.damageType & DamageType.BypassArmor) == 0 && victimBody)
            {
                float armor = victimBody.armor;
                damage *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            }
            if ((damageInfo.damageType & DamageType.NonLethal) != 0)
                damage = Mathf.Min(damage, combinedHealth - 1f);
            damage = Mathf.Max(damage, 0f);
            float left = damage;
            float fromBarrier = Mathf.Min(barrier, left);
            barrier -= fromBarrier;
            left -= fromBarrier;
            float fromShield = Mathf.Min(shield, left);
            shield -= fromShield;
            left -= fromShield;
            health = Mathf.Max(health - left, 0f);
            lastHitAttacker = damageInfo.attacker;
            lastHitTime = Time.fixedTime;
            var report = new DamageReport(damageInfo, this, damage);
            GlobalEventManager.ServerDamageDealt(report);
            GlobalEventManager.ClientDamageNotified(new DamageDealtMessage { victim = gameObject, attacker = damageInfo.attacker, damage = damage, crit = damageInfo.crit, position = damageInfo.position, damageColorIndex = damageInfo.damageColorIndex });
            if (health <= 0f && !dead)
                Die(report);
        }

        private void Die(DamageReport report)
        {
            dead = true;
            health = shield = barrier = 0f;
            GlobalEventManager.instance.OnCharacterDeath(report);
            Destroy(gameObject, 2f);
        }

        public void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageTypeCombo damageType = default)
        {
            if (!NetworkServer.active || !alive)
                return;
            TakeDamageProcess(new DamageInfo
            {
                damage = combinedHealth + 1f,
                position = transform.position,
                attacker = killerOverride,
                inflictor = inflictorOverride,
                damageType = damageType | DamageType.BypassArmor | DamageType.BypassBlock,
                procCoefficient = 0f,
            });
        }

        private void FixedUpdate()
        {
            if (NetworkServer.active)
                ServerFixedUpdate(Time.fixedDeltaTime);
        }

        private void ServerFixedUpdate(float deltaTime)
        {
            if (!alive || !body)
                return;
            regenAccumulator += body.regen * deltaTime;
            if (regenAccumulator > 0f && health < fullHealth)
            {
                Heal(regenAccumulator, default, false);
                regenAccumulator = 0f;
            }
            else if (health >= fullHealth)
            {
                // Regeneration at full health is lost, not banked for a later hit.
                regenAccumulator = 0f;
            }
            if (shield < fullShield && Time.fixedTime - lastHitTime >= shieldRechargeDelay)
                shield = Mathf.Min(fullShield, shield + fullShield * 0.5f * deltaTime);
            if (barrier > 0f)
                barrier = Mathf.Max(0f, barrier - fullBarrier / 30f * deltaTime);
        }
    }
}
