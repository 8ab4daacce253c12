// Stand-in for the game's entity state machine (RoR2.EntityStateMachine, RoR2.EntityStateCatalog) and the
// base entity states (EntityStates.EntityState, BaseState, SerializableEntityStateType, InterruptPriority).
using System;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public class EntityStateMachine : MonoBehaviour
    {
        public struct CommonComponentCache
        {
            public CharacterBody characterBody;
            public HealthComponent healthComponent;

            public CommonComponentCache(GameObject gameObject)
            {
                characterBody = gameObject.GetComponent<CharacterBody>();
                healthComponent = gameObject.GetComponent<HealthComponent>();
            }
        }

        public string customName;
        public EntityStates.SerializableEntityStateType initialStateType;
        public EntityStates.SerializableEntityStateType mainStateType;
        public CommonComponentCache commonComponents;
        public EntityStates.EntityState state { get; private set; }
        private EntityStates.EntityState nextState;

        private void Awake()
        {
            commonComponents = new CommonComponentCache(gameObject);
        }

        private void Start()
        {
            if (state == null && nextState == null && initialStateType.stateType != null)
                SetState(EntityStateCatalog.InstantiateState(initialStateType.stateType));
        }

        public void SetNextState(EntityStates.EntityState newNextState)
        {
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            Type main = mainStateType.stateType;
            SetNextState(main != null ? EntityStateCatalog.InstantiateState(main) : new EntityStates.EntityState());
        }

        public void SetState(EntityStates.EntityState newState)
        {
            nextState = null;
            if (commonComponents.characterBody == null)
                commonComponents = new CommonComponentCache(gameObject);
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        private void FixedUpdate()
        {
            if (nextState != null)
                SetState(nextState);
            if (state != null)
            {
                // The machine ages the state here, so fixedAge grows even when an override skips
                // base.FixedUpdate; in the game, the base EntityState.FixedUpdate does this.
                state.fixedAge += Time.fixedDeltaTime;
                state.FixedUpdate();
            }
        }

        private void Update()
        {
            if (state != null)
            {
                // The same holds for age: in the game, the base EntityState.Update advances it.
                state.age += Time.deltaTime;
                state.Update();
            }
        }

        private void OnDestroy()
        {
            state?.OnExit();
            state = null;
        }
    }

    public static class EntityStateCatalog
    {
        /// <summary>
        /// This only calls the parameterless constructor, and it gives null for a type that is not
        /// an EntityState; the game's catalog also applies its configured field values to the new
        /// state.
        /// </summary>
        public static EntityStates.EntityState InstantiateState(Type stateType)
            => stateType != null && typeof(EntityStates.EntityState).IsAssignableFrom(stateType) ? (EntityStates.EntityState)Activator.CreateInstance(stateType) : null;

        public static EntityStates.EntityState InstantiateState(ref EntityStates.SerializableEntityStateType serializableStateType)
            => InstantiateState(serializableStateType.stateType);
    }
}

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Pain,
        Stun,
        Frozen,
        Vehicle,
        Death
    }

    [Serializable]
    public struct SerializableEntityStateType
    {
        [SerializeField]
        private string _typeName;

        public SerializableEntityStateType(Type stateType)
        {
            _typeName = stateType?.FullName;
        }

        public Type stateType
        {
            get
            {
                if (string.IsNullOrEmpty(_typeName))
                    return null;
                string name = _typeName;
                Type type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                return type != null && typeof(EntityState).IsAssignableFrom(type) ? type : null;
            }
            set => _typeName = value?.FullName;
        }
    }

    public class EntityState
    {
        public RoR2.EntityStateMachine outer;
        public float age;
        public float fixedAge;

        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public RoR2.CharacterBody characterBody => outer.commonComponents.characterBody;
        public RoR2.HealthComponent healthComponent => outer.commonComponents.healthComponent;

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void Update()
        {
        }
    }

    public class BaseState : EntityState
    {
    }
}
