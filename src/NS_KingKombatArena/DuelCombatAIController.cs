/*
 * Drives AI bodies during a duel so that each AI duelist, and each minion tied to a duelist,
 * fights the other duelist. The owning DuelCombatState calls OnEnter to create the movement table
 * and install game hooks, calls OnUpdate repeatedly while the state runs, and calls OnExit to
 * remove the hooks. The hooks run inside BaseAI, the walker Combat state, BaseAIState and
 * EquipmentSlot. Between them they force the current enemy, loosen skill driver limits, override
 * aim, press skills and equipment at random, and pick random movement for AI duelists. Duelists
 * are the entries in the owner's m_roundCharacterMasters, a minion is resolved to its duelist
 * through its ownership components, and the opponent is the other entry. While the owner reports
 * that AI may not act, inputs are held released and equipment use is refused.
 */
using BepInEx;
using BepInEx.Configuration;
using NS_KingModUtilities;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
    public partial class DuelCombatAIController
    {
        /// <summary>
        /// Shared duel state: supplies the round's duelist list, the minion list and the gates that
        /// say whether AI may act or the round or duel is over.
        /// </summary>
        private readonly DuelCombatState m_owner;
        /// <summary>
        /// Holds each AI duelist's current random movement mode and the seconds left before a new
        /// one is rolled. It exists only between OnEnter and OnExit, and the movement hook returns
        /// early while it is null.
        /// </summary>
        private Dictionary<BaseAI, AIMovementChoice> m_aiToMovementChoice;

        public DuelCombatAIController(DuelCombatState owner)
        {
            this.m_owner = owner;
        }

        /// <summary>
        /// The table is created before the hooks are installed, so the first fixed update that
        /// reaches the movement code already has somewhere to store choices.
        /// </summary>
        public void OnEnter()
        {
            this.m_aiToMovementChoice = new Dictionary<BaseAI, AIMovementChoice>();
            this.EnableHooks();
        }

        /// <summary>
        /// Hooks are removed before the table is dropped. A hook that ran after the null assignment
        /// would still stop at the null check in the movement code.
        /// </summary>
        public void OnExit()
        {
            this.DisableHooks();
            this.m_aiToMovementChoice = null;
        }

        public void OnUpdate()
        {
            // Minion AI controllers.
            foreach (CharacterMaster characterMaster in m_owner.m_minions)
            {
                if (!characterMaster)
                {
                    continue;
                }

                var characterAi = characterMaster.GetComponent<BaseAI>();
                if (!characterAi || !characterAi.body)
                {
                    continue;
                }

                // When AI may not act, minions only have their four skill buttons released. Their
                // movement and targeting are left as they are.
                if (!m_owner.CanAIPlayersBeActive())
                {
                    // AI explosives should not be able to trigger downtime!
                    if (characterAi.bodyInputBank)
                    {
                        characterAi.bodyInputBank.skill1.PushState(false);
                        characterAi.bodyInputBank.skill2.PushState(false);
                        characterAi.bodyInputBank.skill3.PushState(false);
                        characterAi.bodyInputBank.skill4.PushState(false);
                    }
                }
                else
                {
                    // While AI may act, each minion is pointed at the opponent of its duelist
                    // every update, and its skill drivers are loosened again.
                    AssignOpponentAsCurrentEnemy(characterAi);
                    RelaxDuelAISkillDrivers(characterAi);
                }
            }
            // Only AI-controlled duelists are handled in this loop. A master with a player
            // controller is skipped, so human duelists are never frozen or retargeted here.
            foreach (CharacterMaster characterMaster in m_owner.m_roundCharacterMasters)
            {
                if (!characterMaster)
                {
                    continue;
                }
                if (characterMaster.playerCharacterMasterController)
                {
                    continue;
                }
                var characterAi = characterMaster.GetComponent<BaseAI>();
                if (!characterAi || !characterAi.body || !characterMaster.GetBody())
                {
                    continue;
                }

                // Freezes an AI duelist completely. It clears motion, target and custom target,
                // and releases every skill, jump and equipment button.
                if (!m_owner.CanAIPlayersBeActive())
                {
                    characterMaster.GetBody().characterMotor.moveDirection = Vector3.zero;
                    characterAi.currentEnemy.gameObject = null;
                    characterAi.SetCustomTargetGameObject(null);
                    characterAi.bodyInputBank.skill1.PushState(false);
                    characterAi.bodyInputBank.skill2.PushState(false);
                    characterAi.bodyInputBank.skill3.PushState(false);
                    characterAi.bodyInputBank.skill4.PushState(false);
                    characterAi.bodyInputBank.moveVector = Vector3.zero;
                    characterAi.bodyInputBank.jump.PushState(false);
                    characterAi.bodyInputBank.activateEquipment.PushState(false);
                }
                else
                {
                    AssignOpponentAsCurrentEnemy(characterAi);
                }
            }
        }

        /// <summary>
        /// Run at round start. Clearing currentEnemy drops any target held over from before, and
        /// the hooks set the opponent again once an opponent body is found alive.
        /// </summary>
        public void PrepareDuelistAI(BaseAI baseAi)
        {
            if (!baseAi)
            {
                return;
            }

            MainPlugin.DebugLog("StartRound->PrepareDuelistAI(); Resetting AI target : " + baseAi.name);
            RelaxDuelAISkillDrivers(baseAi);
            baseAi.currentEnemy.gameObject = null;
        }

        /// <summary>
        /// Lets a minion that appears mid-duel get loosened drivers and its duelist's opponent as
        /// its enemy straight away, rather than waiting for the next update.
        /// </summary>
        public void OnCombatMinionDiscovered(CharacterMaster minionMaster)
        {
            if (!minionMaster)
            {
                return;
            }
            var baseAi = minionMaster.GetComponent<BaseAI>();
            if (!baseAi)
            {
                return;
            }
            RelaxDuelAISkillDrivers(baseAi);
            AssignOpponentAsCurrentEnemy(baseAi);
        }

        /// <summary>
        /// Every handler added here has a matching removal in DisableHooks. Adding a hook in one
        /// method without the other would leave it attached after the duel.
        /// </summary>
        private void EnableHooks()
        {
            On.RoR2.CharacterAI.BaseAI.FindEnemyHurtBox += BaseAI_FindEnemyHurtBox_Hook;
            On.RoR2.CharacterAI.BaseAI.ManagedFixedUpdate += BaseAI_ManagedFixedUpdate_Hook;
            On.RoR2.CharacterAI.BaseAI.GameObjectPassesSkillDriverFilters += BaseAI_GameObjectPassesSkillDriverFilters_Hook;
            On.RoR2.CharacterAI.BaseAI.EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext += BaseAI_EvaluateSingleSkillDriver_Hook;
            On.RoR2.CharacterAI.BaseAI.UpdateBodyAim += BaseAI_UpdateBodyAim_Hook;
            On.RoR2.CharacterAI.BaseAI.UpdateBodyInputs += BaseAI_UpdateBodyInputs_Hook;
            On.EntityStates.AI.Walker.Combat.UpdateAI += Combat_UpdateAI_Duel_Hook;
            On.EntityStates.AI.BaseAIState.AimAt += BaseAIState_AimAt;
            On.RoR2.EquipmentSlot.ExecuteIfReady += EquipmentSlot_ExecuteIfReady;
        }

        private void DisableHooks()
        {
            On.RoR2.CharacterAI.BaseAI.FindEnemyHurtBox -= BaseAI_FindEnemyHurtBox_Hook;
            On.RoR2.CharacterAI.BaseAI.ManagedFixedUpdate -= BaseAI_ManagedFixedUpdate_Hook;
            On.RoR2.CharacterAI.BaseAI.GameObjectPassesSkillDriverFilters -= BaseAI_GameObjectPassesSkillDriverFilters_Hook;
            On.RoR2.CharacterAI.BaseAI.EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext -= BaseAI_EvaluateSingleSkillDriver_Hook;
            On.RoR2.CharacterAI.BaseAI.UpdateBodyAim -= BaseAI_UpdateBodyAim_Hook;
            On.RoR2.CharacterAI.BaseAI.UpdateBodyInputs -= BaseAI_UpdateBodyInputs_Hook;
            On.EntityStates.AI.Walker.Combat.UpdateAI -= Combat_UpdateAI_Duel_Hook;
            On.EntityStates.AI.BaseAIState.AimAt -= BaseAIState_AimAt;
            On.RoR2.EquipmentSlot.ExecuteIfReady -= EquipmentSlot_ExecuteIfReady;
        }

        /// <summary>
        /// Once the round is over, no enemy is returned at all. Otherwise the living opponent's
        /// hurt box wins, and the game's own search is used only when no such opponent exists.
        /// </summary>
        private HurtBox BaseAI_FindEnemyHurtBox_Hook(On.RoR2.CharacterAI.BaseAI.orig_FindEnemyHurtBox orig, BaseAI self, float maxDistance, bool full360Vision, bool filterByLoS)
        {
            if (m_owner.IsDuelRoundOver())
            {
                return null;
            }

            var duelOpponentHurtBox = GetDuelOpponentHurtBox(self);
            if (duelOpponentHurtBox)
            {
                return duelOpponentHurtBox;
            }

            return orig(self, maxDistance, full360Vision, filterByLoS);
        }

        /// <summary>
        /// The enemy is set before the original update so its targeting sees the opponent. It is
        /// set again afterwards because the original update may have picked something else.
        /// </summary>
        private void BaseAI_ManagedFixedUpdate_Hook(On.RoR2.CharacterAI.BaseAI.orig_ManagedFixedUpdate orig, BaseAI self, float deltaTime)
        {
            if (self && !m_owner.HasDuelEndedForAI())
            {
                AssignOpponentAsCurrentEnemy(self);
            }

            orig(self, deltaTime);

            if (!self || !self.body || m_owner.HasDuelEndedForAI())
            {
                return;
            }

            // Minions of a duelist get targeting, loosened drivers and forced skill presses, but
            // they never get the random movement below.
            if (IsDuelMinionMaster(self.master))
            {
                AssignOpponentAsCurrentEnemy(self);
                RelaxDuelAISkillDrivers(self);
                ForceDuelAISkillInputs(self);
                return;
            }

            // Only masters in the round list that MainPlugin.IsMinion does not flag reach the
            // movement code.
            if (!m_owner.m_roundCharacterMasters.Contains(self.master) || MainPlugin.IsMinion(self.master))
            {
                return;
            }

            AssignOpponentAsCurrentEnemy(self);
            ForceDuelAISkillInputs(self);

            var duelOpponentBody = GetDuelOpponentBody(self.master);
            if (!duelOpponentBody || m_aiToMovementChoice == null)
            {
                return;
            }

            var choice = new AIMovementChoice
            {
                Choice = 0,
                TimeLeft = 0f
            };
            // Once TimeLeft reaches zero or less, a new mode is rolled. It lasts a random 1 to 5
            // seconds, and the integer range 0 to 2 excludes 2, so the mode is 0 or 1.
            m_aiToMovementChoice.TryGetValue(self, out choice);
            if (choice.TimeLeft <= 0f)
            {
                choice.TimeLeft = UnityEngine.Random.Range(1f, 5f);
                choice.Choice = UnityEngine.Random.Range(0, 2);
            }

            var toOpponent = (duelOpponentBody.transform.position - self.body.transform.position).normalized;
            var moveDirection = Vector3.zero;
            switch (choice.Choice)
            {
                case 0:
                    // Range(0, 10) yields 0 to 9, and six of those values are at most 5. So about
                    // 60% of ticks step toward the opponent and 40% step away, re-rolled every
                    // tick.
                    moveDirection = (UnityEngine.Random.Range(0, 10) <= 5) ? toOpponent : -toOpponent;
                    break;
                case 1:
                    // Picks a random horizontal direction each tick. If both random components
                    // come out zero, normalizing returns the zero vector and the body stands still
                    // that tick.
                    moveDirection = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)).normalized;
                    break;
            }

            if (self.bodyCharacterMotor)
            {
                self.bodyCharacterMotor.moveDirection = moveDirection;
            }
            if (self.bodyInputBank)
            {
                self.bodyInputBank.moveVector = moveDirection;
            }

            // The timer counts down by the fixed-update delta. The choice is written back so the
            // next tick continues the same mode.
            choice.TimeLeft -= deltaTime;
            m_aiToMovementChoice[self] = choice;
        }

        private bool BaseAI_GameObjectPassesSkillDriverFilters_Hook(On.RoR2.CharacterAI.BaseAI.orig_GameObjectPassesSkillDriverFilters orig, BaseAI self, BaseAI.Target target, AISkillDriver skillDriver, out float separationSqrMagnitude)
        {
            // While a living opponent exists, every skill driver passes its filters as long as the
            // target has a game object. Squared separation is still reported, falling back to 0
            // when this AI has no body.
            if (!m_owner.HasDuelEndedForAI() && GetDuelOpponentBody(self ? self.master : null))
            {
                separationSqrMagnitude = 0f;
                if (self && self.body && target != null && target.gameObject)
                {
                    separationSqrMagnitude = (target.gameObject.transform.position - self.body.transform.position).sqrMagnitude;
                }

                return target != null && (bool)target.gameObject;
            }

            return orig(self, target, skillDriver, out separationSqrMagnitude);
        }

        private BaseAI.SkillDriverEvaluation? BaseAI_EvaluateSingleSkillDriver_Hook(On.RoR2.CharacterAI.BaseAI.orig_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext orig, BaseAI self, AISkillDriver aiSkillDriver, BaseAI.SkillDriverEvaluationContext evaluationContext)
        {
            // Re-asserts the opponent before every single driver evaluation, so that driver
            // selection is always measured against the duel opponent.
            if (!m_owner.HasDuelEndedForAI())
            {
                AssignOpponentAsCurrentEnemy(self);
            }

            return orig(self, aiSkillDriver, evaluationContext);
        }

        private void BaseAI_UpdateBodyAim_Hook(On.RoR2.CharacterAI.BaseAI.orig_UpdateBodyAim orig, BaseAI self, float deltaTime)
        {
            if (m_owner.IsDuelRoundOver() || m_owner.HasDuelEndedForAI())
            {
                orig(self, deltaTime);
                return;
            }

            var duelOpponentBody = GetDuelOpponentBody(self ? self.master : null);
            if (!duelOpponentBody || !self.body || !self.bodyInputBank)
            {
                orig(self, deltaTime);
                return;
            }

            // Aims from the body's aim origin, or from its transform when there is none, toward
            // the opponent's core position.
            var aimOrigin = self.body.aimOriginTransform ? self.body.aimOriginTransform.position : self.body.transform.position;
            var desiredAimDirection = (duelOpponentBody.corePosition - aimOrigin).normalized;
            // A zero direction comes from normalizing a zero-length offset, that is, the
            // opponent's core sits on the aim origin. In that case the game's own aiming is used.
            if (desiredAimDirection == Vector3.zero)
            {
                orig(self, deltaTime);
                return;
            }

            self.bodyInputBank.aimDirection = desiredAimDirection;

            // The private bodyInputs value is read through reflection, changed and written back,
            // so the original UpdateBodyAim starts from the opponent direction.
            var bodyInputs = Reflection.GetFieldValue<BaseAI.BodyInputs>(self, "bodyInputs");
            bodyInputs.desiredAimDirection = desiredAimDirection;
            Reflection.SetFieldValue(self, "bodyInputs", bodyInputs);

            orig(self, deltaTime);

            // Set after the original call so that its own aim check cannot leave it false. Drivers
            // that wait for aim confirmation can then fire at once.
            Reflection.SetFieldValue(self, "<hasAimConfirmation>k__BackingField", true);
        }

        private void BaseAI_UpdateBodyInputs_Hook(On.RoR2.CharacterAI.BaseAI.orig_UpdateBodyInputs orig, BaseAI self)
        {
            // The original call writes the AI's chosen inputs first. Pressing skills afterwards
            // keeps its choices from releasing the forced presses for duelists and their minions.
            orig(self);
            if (self != null && (IsDuelistMaster(self.master) || IsDuelMinionMaster(self.master)))
            {
                ForceDuelAISkillInputs(self);
            }
        }

        private void Combat_UpdateAI_Duel_Hook(On.EntityStates.AI.Walker.Combat.orig_UpdateAI orig, EntityStates.AI.Walker.Combat self, float deltaTime)
        {
            orig(self, deltaTime);
            if (m_owner.HasDuelEndedForAI() || self.outer.commonComponents.characterBody == null)
            {
                return;
            }

            if (!GetDuelOpponentBody(self.outer.commonComponents.characterBody.master))
            {
                return;
            }

            // After the Combat state's own update, its current skill is marked as meeting
            // activation conditions, and its dominant driver is told to ignore the node graph.
            Reflection.SetFieldValue(self, "currentSkillMeetsActivationConditions", true);
            var dominantSkillDriver = Reflection.GetFieldValue<AISkillDriver>(self, "dominantSkillDriver");
            if (dominantSkillDriver != null)
            {
                dominantSkillDriver.ignoreNodeGraph = true;
            }
        }

        private void BaseAIState_AimAt(On.EntityStates.AI.BaseAIState.orig_AimAt orig, EntityStates.AI.BaseAIState self, ref BaseAI.BodyInputs dest, BaseAI.Target aimTarget)
        {
            // After the duel has ended for AI, the game's AimAt is not run at all. It is also
            // skipped when the body or its aim origin transform is missing.
            if (m_owner.HasDuelEndedForAI())
            {
                return;
            }

            if (self.outer.commonComponents.characterBody == null)
            {
                return;
            }
            if (self.outer.commonComponents.characterBody.aimOriginTransform == null)
            {
                return;
            }

            orig(self, ref dest, aimTarget);
        }

        private bool EquipmentSlot_ExecuteIfReady(On.RoR2.EquipmentSlot.orig_ExecuteIfReady orig, EquipmentSlot self)
        {
            // Applies to every equipment slot while the hooks are installed, players included.
            // Nothing can fire equipment while the owner says AI may not act.
            if (!m_owner.CanAIPlayersBeActive())
            {
                return false;
            }

            return orig(self);
        }

        private bool IsDuelistMaster(CharacterMaster characterMaster)
        {
            // Matches by reference only. IsRoundDuelist also accepts a master whose netId equals a
            // listed duelist's.
            return characterMaster && m_owner.m_roundCharacterMasters != null && m_owner.m_roundCharacterMasters.Contains(characterMaster);
        }

        private bool IsDuelMinionMaster(CharacterMaster characterMaster)
        {
            // A duelist is never counted as a minion. Any other master counts when an owner chain
            // leads back to a duelist.
            if (!characterMaster || IsDuelistMaster(characterMaster))
            {
                return false;
            }

            return GetDuelOwnerMaster(characterMaster) != null;
        }

        private bool IsRoundDuelist(CharacterMaster characterMaster)
        {
            if (!characterMaster || m_owner.m_roundCharacterMasters == null)
            {
                return false;
            }

            if (m_owner.m_roundCharacterMasters.Contains(characterMaster))
            {
                return true;
            }

            for (int i = 0; i < m_owner.m_roundCharacterMasters.Count; i++)
            {
                var roundDuelist = m_owner.m_roundCharacterMasters[i];
                if (roundDuelist && roundDuelist.netId == characterMaster.netId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the duelist this master belongs to. A duelist maps to itself. Otherwise the
        /// owner is looked up in order: minion ownership, then AIOwnership, then a Deployable on
        /// the master or its body. For example, a turret deployed by duelist A maps to A.
        /// </summary>
        private CharacterMaster GetDuelOwnerMaster(CharacterMaster characterMaster)
        {
            if (!characterMaster || m_owner.m_roundCharacterMasters == null)
            {
                return null;
            }

            if (IsRoundDuelist(characterMaster))
            {
                return characterMaster;
            }

            CharacterMaster ownerMaster = null;
            if (characterMaster.minionOwnership)
            {
                ownerMaster = characterMaster.minionOwnership.ownerMaster;
            }

            if (!ownerMaster)
            {
                var aiOwnership = characterMaster.GetComponent<AIOwnership>();
                if (aiOwnership)
                {
                    ownerMaster = aiOwnership.ownerMaster;
                }
            }

            if (!ownerMaster)
            {
                var deployable = characterMaster.GetComponent<Deployable>();
                if (!deployable && characterMaster.GetBody())
                {
                    deployable = characterMaster.GetBody().GetComponent<Deployable>();
                }
                if (deployable)
                {
                    ownerMaster = deployable.ownerMaster;
                }
            }

            // The owner is matched against the round list by reference or netId, and the list
            // entry is what gets returned.
            if (ownerMaster)
            {
                for (int i = 0; i < m_owner.m_roundCharacterMasters.Count; i++)
                {
                    var roundDuelist = m_owner.m_roundCharacterMasters[i];
                    if (roundDuelist == ownerMaster || (roundDuelist && ownerMaster.netId == roundDuelist.netId))
                    {
                        return roundDuelist;
                    }
                }
            }

            return null;
        }

        private CharacterMaster GetOtherCharacterMaster(CharacterMaster characterMaster)
        {
            // A master with no link to any duelist falls back to itself. The loop then returns the
            // first non-null entry in the list other than that master.
            var duelOwner = GetDuelOwnerMaster(characterMaster) ?? characterMaster;
            if (m_owner.m_roundCharacterMasters == null || !duelOwner)
            {
                return null;
            }

            for (int i = 0; i < m_owner.m_roundCharacterMasters.Count; i++)
            {
                var roundDuelist = m_owner.m_roundCharacterMasters[i];
                // The first non-null entry that is not the owning duelist is taken as the
                // opponent. With two duelists, that is the other one.
                if (roundDuelist && roundDuelist != duelOwner)
                {
                    return roundDuelist;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the opponent has no body or is dead. Several hooks treat a null result
        /// as "leave this AI to the game's own logic".
        /// </summary>
        private CharacterBody GetDuelOpponentBody(CharacterMaster characterMaster)
        {
            var opponentMaster = GetOtherCharacterMaster(characterMaster);
            if (!opponentMaster)
            {
                return null;
            }

            var opponentBody = opponentMaster.GetBody();
            if (!opponentBody || !opponentBody.healthComponent || !opponentBody.healthComponent.alive)
            {
                return null;
            }

            return opponentBody;
        }

        private HurtBox GetDuelOpponentHurtBox(BaseAI self)
        {
            if (!self)
            {
                return null;
            }

            var opponentBody = GetDuelOpponentBody(self.master);
            if (!opponentBody)
            {
                return null;
            }

            // The body's main hurt box is preferred, with the hurt box group's main one used as a
            // fallback.
            if (opponentBody.mainHurtBox)
            {
                return opponentBody.mainHurtBox;
            }

            return opponentBody.hurtBoxGroup ? opponentBody.hurtBoxGroup.mainHurtBox : null;
        }

        private void RelaxDuelAISkillDrivers(BaseAI baseAi)
        {
            if (!baseAi || baseAi.skillDrivers == null)
            {
                return;
            }

            // Full vision and an attention of 10 let the AI keep tracking the opponent without
            // sight.
            baseAi.fullVision = true;
            baseAi.enemyAttentionDuration = 10f;
            baseAi.enemyAttention = 10f;

            for (int i = 0; i < baseAi.skillDrivers.Length; i++)
            {
                var skillDriver = baseAi.skillDrivers[i];
                if (skillDriver == null)
                {
                    continue;
                }

                // Removes the distance, line-of-sight, grounding, aim-target and required-skill
                // limits, so any driver can be chosen and activated from anywhere. The changes are
                // made on the driver objects themselves.
                skillDriver.minDistance = 0f;
                skillDriver.maxDistance = float.PositiveInfinity;
                skillDriver.activationRequiresAimConfirmation = false;
                skillDriver.activationRequiresTargetLoS = false;
                skillDriver.activationRequiresAimTargetLoS = false;
                skillDriver.selectionRequiresTargetLoS = false;
                skillDriver.selectionRequiresOnGround = false;
                skillDriver.selectionRequiresAimTarget = false;
                skillDriver.requiredSkill = null;
                skillDriver.ignoreNodeGraph = true;
                skillDriver.resetCurrentEnemyOnNextDriverSelection = false;
            }
        }

        private void ForceDuelAISkillInputs(BaseAI self)
        {
            // No presses happen while AI may not act, after the duel or round is over, or while
            // the body has the arena's stun buff.
            if (!m_owner.CanAIPlayersBeActive() || m_owner.HasDuelEndedForAI() || m_owner.IsDuelRoundOver())
            {
                return;
            }

            if (!self || !self.body || !self.bodyInputBank || !self.bodySkillLocator)
            {
                return;
            }

            if (self.body.HasBuff(KingKombatArenaMainPlugin.s_pvpStunBuffDef))
            {
                return;
            }

            var inputBank = self.bodyInputBank;
            var skillLocator = self.bodySkillLocator;
            // The primary is pressed whenever it is ready. The other presses are random per call:
            // secondary 4 in 10, utility 3 in 10, special and equipment 2 in 10 each. This
            // function runs from more than one hook per tick, so the chance per tick is higher.
            if (skillLocator.primary && skillLocator.primary.IsReady())
            {
                inputBank.skill1.PushState(true);
            }

            if (skillLocator.secondary && skillLocator.secondary.IsReady() && UnityEngine.Random.Range(0, 10) <= 3)
            {
                inputBank.skill2.PushState(true);
            }

            if (skillLocator.utility && skillLocator.utility.IsReady() && UnityEngine.Random.Range(0, 10) <= 2)
            {
                inputBank.skill3.PushState(true);
            }

            if (skillLocator.special && skillLocator.special.IsReady() && UnityEngine.Random.Range(0, 10) <= 1)
            {
                // The special is never pressed when its activation state is the Toolbot stance
                // swap, or when the body is Captain.
                if (skillLocator.special.activationState.stateType != typeof(EntityStates.Toolbot.StartToolbotStanceSwap) &&
                    self.body.baseNameToken != RoR2.RoR2Content.Survivors.Captain.displayNameToken)
                {
                    inputBank.skill4.PushState(true);
                }
            }

            // Equipment is pressed only when the slot has stock left.
            if (self.body.equipmentSlot && self.body.equipmentSlot.stock > 0 && UnityEngine.Random.Range(0, 10) <= 1)
            {
                inputBank.activateEquipment.PushState(true);
            }
        }

        /// <summary>
        /// Sets the opponent as both current enemy and custom target, and keeps attention at 10 or
        /// more. Resetting targetRefreshTimer to zero makes the next target refresh come without
        /// waiting.
        /// </summary>
        private void AssignOpponentAsCurrentEnemy(BaseAI self)
        {
            if (!self || !self.body || self.currentEnemy == null)
            {
                return;
            }

            var opponentBody = GetDuelOpponentBody(self.master);
            if (!opponentBody)
            {
                return;
            }

            var opponentGameObject = opponentBody.gameObject;
            self.currentEnemy.gameObject = opponentGameObject;
            self.SetCustomTargetGameObject(opponentGameObject);
            self.enemyAttention = Mathf.Max(self.enemyAttention, 10f);
            self.fullVision = true;
            Reflection.SetFieldValue(self, "targetRefreshTimer", 0f);
        }
    }
}
