// Stand-in for the game's small character components: SetStateOnHurt (stun/shock), CharacterMotor, InputBankTest,
// HurtBox, HurtBoxGroup, ModelLocator, CharacterModel; and the Util helpers the mod calls.
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class SetStateOnHurt : NetworkBehaviour
    {
        public EntityStateMachine targetStateMachine;
        public bool canBeStunned = true;

        private void Awake()
        {
            if (!targetStateMachine)
                targetStateMachine = Array.Find(GetComponents<EntityStateMachine>(), m => m.customName == "Body");
        }

        public void OnTakeDamageServer(DamageReport damageReport)
            => On.RoR2.SetStateOnHurt.Invoke_OnTakeDamageServer((self, r) => self.OnTakeDamageServerPlain(r), this, damageReport);
        private void OnTakeDamageServerPlain(DamageReport damageReport)
        {
            var damageType = damageReport.damageInfo.damageType;
            if ((damageType & DamageType.Shock5s) != 0)
                SetShock(5f);
            else if ((damageType & DamageType.Stun1s) != 0 && canBeStunned)
                SetStun(1f);
        }

        public void SetStun(float duration) => SetStunInternal(duration);
        public void SetShock(float duration) => SetShockInternal(duration);

        private void SetStunInternal(float duration) => On.RoR2.SetStateOnHurt.Invoke_SetStunInternal((self, d) => self.SetStunPlain(d), this, duration);
        private void SetStunPlain(float duration)
        {
            if (targetStateMachine)
                targetStateMachine.SetNextState(new EntityStates.StunState { stunDuration = duration });
        }

        private void SetShockInternal(float duration) => On.RoR2.SetStateOnHurt.Invoke_SetShockInternal((self, d) => self.SetShockPlain(d), this, duration);
        private void SetShockPlain(float duration)
        {
            if (targetStateMachine)
                targetStateMachine.SetNextState(new EntityStates.ShockState { shockDuration = duration });
        }
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 moveDirection, velocity;
        /// <summary>
        /// Never updated by this stub, so it stays true; the game's motor tracks real ground
        /// contact.
        /// </summary>
        public bool isGrounded = true;

        /// <summary>
        /// Moves the transform directly at moveSpeed along moveDirection, with no gravity,
        /// collision, jumping or acceleration, unlike the game's CharacterMotor.
        /// </summary>
        private void FixedUpdate()
        {
            var body = GetComponent<CharacterBody>();
            velocity = moveDirection * (body ? body.moveSpeed : 0f);
            transform.position += velocity * Time.fixedDeltaTime;
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down, wasDown;
            public bool justPressed => down && !wasDown;
            public void PushState(bool newState)
            {
                wasDown = down;
                down = newState;
            }
        }

        public Vector3 moveVector, aimDirection = Vector3.forward;
        public ButtonState skill1, skill2, skill3, skill4, jump, sprint, activateEquipment;
    }

    public class Deployable : MonoBehaviour
    {
        public CharacterMaster ownerMaster;
    }

    public class AIOwnership : MonoBehaviour
    {
        public CharacterMaster ownerMaster;
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public TeamIndex teamIndex => healthComponent && healthComponent.body && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox mainHurtBox;
    }

    public static class TeleportHelper
    {
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition)
        {
            if (!body)
                return;
            body.transform.position = targetFootPosition;
            if (body.characterMotor)
                body.characterMotor.velocity = Vector3.zero;
        }
    }

    public static class Util
    {
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster)
        {
            var inv = effectOriginMaster ? effectOriginMaster.inventory : null;
            return CheckRoll(percentChance, inv ? inv.GetItemCount(ItemCatalog.FindItemIndex("Clover")) : 0f, effectOriginMaster);
        }

        public static bool CheckRoll(float percentChance, float luck = 0f, CharacterMaster effectOriginMaster = null)
        {
            bool hit = UnityEngine.Random.Range(0f, 100f) < percentChance;
            for (int i = 0; i < Mathf.RoundToInt(Mathf.Abs(luck)); i++)
                hit = luck > 0f ? hit || UnityEngine.Random.Range(0f, 100f) < percentChance : hit && UnityEngine.Random.Range(0f, 100f) < percentChance;
            return percentChance > 0f && hit;
        }

        public static string GenerateColoredString(string str, Color32 color)
            => string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", color.r, color.g, color.b, str);

        public static NetworkUser LookUpBodyNetworkUser(GameObject bodyObject)
        {
            var body = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
            if (!body || !body.master)
                return null;
            foreach (var user in NetworkUser.readOnlyInstancesList)
                if (user.master == body.master)
                    return user;
            return null;
        }

        public static string GetBestBodyName(GameObject bodyObject)
        {
            var user = LookUpBodyNetworkUser(bodyObject);
            if (user)
                return user.userName;
            var body = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
            return body ? body.GetDisplayName() : "???";
        }

        public static string GetBestMasterName(CharacterMaster master)
        {
            if (!master)
                return "Null";
            var pcmc = master.playerCharacterMasterController;
            if (pcmc && pcmc.networkUser)
                return pcmc.networkUser.userName;
            var body = master.bodyPrefab ? master.bodyPrefab.GetComponent<CharacterBody>() : null;
            return body ? body.GetDisplayName() : master.name;
        }

        /// <summary>
        /// The removeDots and removeNearbyProjectiles flags are ignored in this stub, whereas the
        /// game's CleanseBody also clears damage-over-time effects and destroys nearby enemy
        /// projectiles.
        /// </summary>
        public static void CleanseBody(CharacterBody body, bool removeDebuffs, bool removeBuffs, bool removeCooldownBuffs, bool removeDots, bool removeStun, bool removeNearbyProjectiles)
        {
            for (int i = 0; i < BuffCatalog.buffCount; i++)
            {
                var def = BuffCatalog.GetBuffDef((BuffIndex)i);
                bool remove = def.isDebuff ? removeDebuffs : def.isCooldown ? removeCooldownBuffs : removeBuffs && !def.eliteDef;
                if (remove && body.HasBuff(def))
                {
                    body.ClearTimedBuffs(def.buffIndex);
                    body.SetBuffCount(def.buffIndex, 0);
                }
            }
            if (removeStun && body.GetComponent<SetStateOnHurt>() is SetStateOnHurt setStateOnHurt && setStateOnHurt.targetStateMachine
                && setStateOnHurt.targetStateMachine.state is EntityStates.StunState)
                setStateOnHurt.targetStateMachine.SetNextStateToMain();
        }
    }
}
