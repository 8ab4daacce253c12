// Stand-in for the game's entity states that the mod reads or hooks (AI walker states, supply drop,
// Treebot, Loader, Bandit, Vagrant nova, Void Fiend, stun, ...): plain bodies doing the state's core effect.
using UnityEngine;
using RoR2;
using RoR2.CharacterAI;

namespace EntityStates
{
    public class StunState : BaseState
    {
        public static GameObject stunVfxPrefab = StandIn.GameUI.CreatePrefab("StunVfx", typeof(ScaleParticleSystemDuration), typeof(ParticleSystem));
        public float stunDuration = 0.35f;

        public override void FixedUpdate()
        {
            if (fixedAge >= stunDuration)
                outer.SetNextStateToMain();
        }
    }

    public class ShockState : BaseState
    {
        public float shockDuration = 1f;

        public override void FixedUpdate()
        {
            if (fixedAge >= shockDuration)
                outer.SetNextStateToMain();
        }
    }

    internal static class HealthCost
    {
        public static void Pay(EntityState state, float fraction)
        {
            HealthComponent healthComponent = state.healthComponent;
            if (healthComponent != null && fraction > 0f)
                healthComponent.TakeDamage(new DamageInfo { damage = healthComponent.combinedHealth * fraction, position = state.transform.position });
        }
    }
}

namespace EntityStates.Toolbot
{
    public class StartToolbotStanceSwap : BaseState
    {
    }
}

namespace EntityStates.CaptainDefenseMatrixItem
{
    public class DefenseMatrixOn : BaseState
    {
        public static GameObject tracerEffectPrefab = StandIn.GameUI.CreatePrefab("TracerCaptainDefenseMatrix");
    }
}

namespace EntityStates.AI
{
    public class BaseAIState : EntityState
    {
        protected BaseAI ai;
        protected CharacterBody body;

        public override void OnEnter()
        {
            base.OnEnter();
            ai = gameObject.GetComponent<BaseAI>();
            RefreshBody();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            RefreshBody();
        }

        // The AI's state machine sits on the master; its common components follow the body the AI drives.
        private void RefreshBody()
        {
            body = ai != null ? ai.body : null;
            outer.commonComponents.characterBody = body;
            outer.commonComponents.healthComponent = body != null ? body.healthComponent : null;
        }

        public void AimAt(ref BaseAI.BodyInputs dest, BaseAI.Target aimTarget)
            => On.EntityStates.AI.BaseAIState.Invoke_AimAt((BaseAIState s, ref BaseAI.BodyInputs d, BaseAI.Target t) => s.AimAtPlain(ref d, t), this, ref dest, aimTarget);

        private void AimAtPlain(ref BaseAI.BodyInputs dest, BaseAI.Target aimTarget)
        {
            if (aimTarget == null || aimTarget.gameObject == null || body == null)
                return;
            Vector3 origin = body.aimOriginTransform ? body.aimOriginTransform.position : body.transform.position;
            // Aims at the target object's transform position, whereas the game aims at the
            // target's bullseye position.
            Vector3 direction = aimTarget.gameObject.transform.position - origin;
            if (direction != Vector3.zero)
                dest.desiredAimDirection = direction.normalized;
        }
    }
}

namespace EntityStates.AI.Walker
{
    public class Combat : BaseAIState
    {
        private AISkillDriver dominantSkillDriver;
        private bool currentSkillMeetsActivationConditions;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (ai != null && body != null)
                UpdateAI(Time.fixedDeltaTime);
        }

        public void UpdateAI(float deltaTime)
            => On.EntityStates.AI.Walker.Combat.Invoke_UpdateAI((s, dt) => s.UpdateAIPlain(dt), this, deltaTime);

        /// <summary>
        /// This only records the dominant skill driver; nothing here moves the body or presses
        /// skills, which the game's walker combat state does on each update.
        /// </summary>
        private void UpdateAIPlain(float deltaTime)
        {
            dominantSkillDriver = ai.skillDriverEvaluation.dominantSkillDriver;
            currentSkillMeetsActivationConditions = dominantSkillDriver != null;
        }
    }
}

namespace EntityStates.CaptainSupplyDrop
{
    public class BaseCaptainSupplyDropState : BaseState
    {
        public override void OnEnter()
            => On.EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain() => base.OnEnter();
    }

    public class ShockZoneMainState : BaseCaptainSupplyDropState
    {
        public static float shockFrequency = 2f;
        public int shockCount;
        private float shockTimer;

        public override void OnEnter()
            => On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain() => base.OnEnter();

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            shockTimer += Time.fixedDeltaTime;
            // Only counts pulses, one every 1/shockFrequency seconds (0.5 s at the default of 2);
            // unlike the game's shock zone, no body in the zone is shocked.
            if (shockFrequency > 0f && shockTimer >= 1f / shockFrequency)
            {
                shockTimer -= 1f / shockFrequency;
                shockCount++;
            }
        }

        public override void OnExit()
            => On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.Invoke_OnExit(s => s.OnExitPlain(), this);

        private void OnExitPlain() => base.OnExit();
    }
}

namespace EntityStates.Treebot.Weapon
{
    public class AimFlower : BaseState
    {
        public static float healthCostFraction = 0.1f;

        public void OnProjectileFiredLocal()
            => On.EntityStates.Treebot.Weapon.AimFlower.Invoke_OnProjectileFiredLocal(s => HealthCost.Pay(s, healthCostFraction), this);
    }

    public class AimMortar2 : BaseState
    {
        public float healthCostFraction = 0.1f;

        public override void OnEnter()
            => On.EntityStates.Treebot.Weapon.AimMortar2.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain()
        {
            base.OnEnter();
            HealthCost.Pay(this, healthCostFraction);
        }
    }

    public class FireMortar2 : BaseState
    {
        public static float healthCostFraction = 0.15f;

        public override void OnEnter()
            => On.EntityStates.Treebot.Weapon.FireMortar2.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain()
        {
            base.OnEnter();
            HealthCost.Pay(this, healthCostFraction);
        }
    }

    public class FirePlantSonicBoom : BaseState
    {
        public static float healthCostFraction = 0.15f;

        public override void OnEnter()
            => On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain()
        {
            base.OnEnter();
            HealthCost.Pay(this, healthCostFraction);
        }
    }
}

namespace EntityStates.Loader
{
    public class LoaderMeleeAttack : BaseState
    {
        public static float barrierPercentagePerHit = 0.05f;

        public void OnMeleeHitAuthority()
            => On.EntityStates.Loader.LoaderMeleeAttack.Invoke_OnMeleeHitAuthority(s => s.OnMeleeHitAuthorityPlain(), this);

        private void OnMeleeHitAuthorityPlain()
        {
            if (healthComponent != null)
                healthComponent.AddBarrier(barrierPercentagePerHit * healthComponent.fullBarrier);
        }
    }
}

namespace EntityStates.VagrantNovaItem
{
    public class DetonateState : BaseState
    {
        public static float blastDamageCoefficient = 4f;
        public static float blastRadius = 30f;

        public override void OnEnter()
            => On.EntityStates.VagrantNovaItem.DetonateState.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (body != null)
                new BlastAttack { attacker = body.gameObject, baseDamage = body.damage * blastDamageCoefficient, radius = blastRadius, position = body.transform.position, teamIndex = body.teamComponent.teamIndex }.Fire();
        }
    }
}

namespace EntityStates.Bandit2
{
    public class StealthMode : BaseState
    {
        public static float blastAttackDamageCoefficient = 2f;
        public static float blastAttackRadius = 12f;

        public override void OnEnter()
        {
            base.OnEnter();
            FireSmokebomb();
        }

        public void FireSmokebomb()
            => On.EntityStates.Bandit2.StealthMode.Invoke_FireSmokebomb(s => s.FireSmokebombPlain(), this);

        private void FireSmokebombPlain()
        {
            CharacterBody body = characterBody;
            if (body != null)
                new BlastAttack { attacker = body.gameObject, baseDamage = body.damage * blastAttackDamageCoefficient, radius = blastAttackRadius, position = body.transform.position, teamIndex = body.teamComponent.teamIndex }.Fire();
        }
    }
}

namespace EntityStates.VoidSurvivor.Weapon
{
    public class CrushBase : BaseState
    {
        public float selfHealFraction;

        public override void OnEnter()
            => On.EntityStates.VoidSurvivor.Weapon.CrushBase.Invoke_OnEnter(s => s.OnEnterPlain(), this);

        private void OnEnterPlain()
        {
            base.OnEnter();
            if (healthComponent == null)
                return;
            if (selfHealFraction > 0f)
                healthComponent.Heal(healthComponent.fullHealth * selfHealFraction, default(ProcChainMask));
            else
                HealthCost.Pay(this, -selfHealFraction);
        }
    }
}
