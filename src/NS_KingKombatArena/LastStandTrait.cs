/*
 * Saves the owning body from one fatal hit on the server, then blocks a repeat until a cooldown
 * runs out. An IL hook inside HealthComponent.TakeDamageProcess runs just ahead of the alive check
 * that follows the damage-dealt event. If the owner is no longer alive at that point, TryTrigger
 * starts the cooldown, grants timed invincibility, a stat bundle and effects, and the hook sets
 * health back to 1. OnUpdate counts the cooldown down each frame and clears it while the body is
 * in the waiting area.
 */
using R2API;
using RoR2;
using System;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using KinematicCharacterController;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using NS_KingModUtilities;
using RoR2.Audio;
using RoR2.Networking;
using RoR2.UI;
using UnityEngine.UI;
using RoR2.Orbs;
using RoR2.Projectile;

namespace NS_KingKombatArena
{
    public class LastStandTrait : Trait
    {
        /// <summary>
        /// Seconds of HiddenInvincibility granted when the trait fires.
        /// </summary>
        const float IMMUNITY_DURATION = 3f;
        const float BUFF_DURATION = 6f;
        /// <summary>
        /// Passed as the second BonusStat argument for damage, move speed and attack speed;
        /// MultToPercent turns it into 25 for the description.
        /// </summary>
        const float BUFF_VALUE_MULT = 0.25f;

        /// <summary>
        /// Seconds left before the trait can fire again; 0 means ready. Each trigger sets it to
        /// m_cooldownMax.
        /// </summary>
        float m_cooldown = 0f;
        readonly float m_cooldownMax = 30f;

        public LastStandTrait()
        {
            m_displayName = "Last Stand";
            m_description = $"If you receive a fatal blow, you instead gain invulnerability for {IMMUNITY_DURATION.ToString("n0")} seconds.\nYou also gain a bonus %{KingUtil.MultToPercent(BUFF_VALUE_MULT).ToString("n0")} {MainPlugin.ColorText("Damage, Movement Speed and Attack Speed", "#C7B96A")} for {BUFF_DURATION.ToString("n0")} seconds." + "\n" + string.Format(MainPlugin.ColorText("Can trigger every {0} seconds.", "#03f4fc"), m_cooldownMax.ToString("n0"));
            m_spriteIcon = KingKombatArenaAssets.LastStandTraitIcon;
        }

        public override void OnTraitEnabled(CharacterBody characterBody)
        {
            base.OnTraitEnabled(characterBody);

            if (NetworkServer.active)
            {
                // An IL hook patches the method for every HealthComponent, so the delegate itself
                // checks for m_characterBody. OnTraitDisabled must remove this same handler, also
                // on the server.
                IL.RoR2.HealthComponent.TakeDamageProcess += HealthComponent_TakeDamageProcess_ILHook;
            }
        }

        public override void OnTraitDisabled()
        {
            base.OnTraitDisabled();

            if (NetworkServer.active)
            {
                IL.RoR2.HealthComponent.TakeDamageProcess -= HealthComponent_TakeDamageProcess_ILHook;
            }
        }

        private void HealthComponent_TakeDamageProcess_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Instruction, bool>[] { x => x.MatchCallOrCallvirt<GlobalEventManager>("ServerDamageDealt"), x => x.MatchLdarg(0), x => x.MatchCallOrCallvirt<HealthComponent>("get_alive") });
            // Steps back two instructions from where the match leaves the cursor, so the inserted
            // code sits ahead of the matched alive read. Ldarg_0 pushes the HealthComponent and
            // the delegate consumes it, which leaves the stack as it was.
            c.Index -= 2;
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Action<HealthComponent>>((healthComponent) =>
            {
                if (healthComponent.body == m_characterBody)
                {
                    if (!healthComponent.alive)
                    {
                        if (TryTrigger())
                        {
                            // Setting health to 1 makes the alive check that follows read true, so
                            // this hit does not kill.
                            healthComponent.Networkhealth = 1f;
                        }
                    }
                }
            });
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            m_cooldown -= Time.deltaTime;
            // Clamping between 0 and its own value only sets a floor. For example, 0.01 minus a
            // 0.016 frame gives -0.006, which is clamped to 0.
            m_cooldown = Mathf.Clamp(m_cooldown, 0f, m_cooldown);

            // Being in the waiting area makes the trait ready for the next fight, whatever time
            // was left.
            if (m_characterBody != null && KingKombatArenaMainPlugin.IsInWaitingArea(m_characterBody.gameObject))
            {
                m_cooldown = 0f;
            }
        }

        bool CanTrigger()
        {
            return m_cooldown <= 0f;
        }

        bool TryTrigger()
        {
            if (CanTrigger())
            {
                if (m_characterBody != null)
                {
                    // The cooldown starts before anything else, so a second fatal hit in the same
                    // frame finds CanTrigger false.
                    m_cooldown = m_cooldownMax;

                    m_characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, IMMUNITY_DURATION);

                    BonusStatHandler bonusStatHandler = m_characterBody.GetComponent<BonusStatHandler>();
                    // Without a BonusStatHandler the stat bonus and effects are skipped, but the
                    // invincibility stays and the method still returns true.
                    if (bonusStatHandler != null)
                    {
                        BonusStatBundle bonusStatBundle = new BonusStatBundle("LastStandTraitBSB", null, BUFF_DURATION);
                        BonusStat newBonusStat = new BonusStat("damage", 0f, BUFF_VALUE_MULT);
                        bonusStatBundle.AddBonusStat(ref newBonusStat);
                        newBonusStat = new BonusStat("moveSpeed", 0f, BUFF_VALUE_MULT);
                        bonusStatBundle.AddBonusStat(ref newBonusStat);
                        newBonusStat = new BonusStat("attackSpeed", 0f, BUFF_VALUE_MULT);
                        bonusStatBundle.AddBonusStat(ref newBonusStat);

                        bonusStatHandler.AddBonusStatBundle(bonusStatBundle);

                        var effectData = new EffectData()
                        {
                            origin = m_characterBody.corePosition
                        };
                        effectData.SetNetworkedObjectReference(m_characterBody.gameObject);
                        EffectManager.SpawnEffect(KingKombatArenaAssets.LastStandEffectStartGO, effectData, transmit: true);
                        EffectManager.SpawnEffect(KingKombatArenaAssets.LastStandEffectLoopGO, effectData, transmit: true);
                    }
                    return true;
                }
            }
            return false;
        }

        public override string GetDynamicDescription()
        {
            // While on cooldown, the seconds left are shown rounded; 12.6 shows as 13.
            return base.GetDynamicDescription() + "\n" + (CanTrigger() ? MainPlugin.ColorText("Available", "#00FF00") : MainPlugin.ColorText("Not Available : ", "#FF0000") + m_cooldown.ToString("n0"));
        }

        public static void RegisterEffects()
        {
            MainPlugin.RegisterEffectPrefab(ref KingKombatArenaAssets.LastStandEffectStartGO, true, true, 2f);
            // The loop effect lasts BUFF_DURATION so its visuals end with the stat bundle.
            MainPlugin.RegisterEffectPrefab(ref KingKombatArenaAssets.LastStandEffectLoopGO, true, true, BUFF_DURATION);
        }
    }
}
