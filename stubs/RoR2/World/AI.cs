// Stand-in for the game's AI (RoR2.CharacterAI.BaseAI, AISkillDriver, RoR2.LocalNavigator, RoR2.Navigation): an
// AI master finds the nearest enemy, picks the first skill driver whose conditions hold, walks as the driver says
// and presses its skill. Hooked methods run through their On.* chains.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2.Navigation
{
    public class MapNodeGroup : MonoBehaviour
    {
        public enum GraphType
        {
            Ground,
            Air,
            Rail
        }
    }

    public class NodeGraph : ScriptableObject
    {
        public struct Node
        {
            public Vector3 position;
        }

        public struct Link
        {
            public int nodeIndexA;
            public int nodeIndexB;
            public float distanceScore;
        }

        private Node[] nodes = new Node[0];
        private Link[] links = new Link[0];

        // A square grid of nodes, linked to their right and forward neighbours; Awake runs again on the filled graph.
        public static NodeGraph CreateGrid(Vector3 center, int size, float spacing)
        {
            NodeGraph graph = CreateInstance<NodeGraph>();
            List<Node> nodeList = new List<Node>();
            List<Link> linkList = new List<Link>();
            float half = (size - 1) * spacing * 0.5f;
            for (int x = 0; x < size; x++)
            {
                for (int z = 0; z < size; z++)
                {
                    int index = nodeList.Count;
                    nodeList.Add(new Node { position = center + new Vector3(x * spacing - half, 0f, z * spacing - half) });
                    if (x > 0)
                        linkList.Add(new Link { nodeIndexA = index - size, nodeIndexB = index, distanceScore = spacing });
                    if (z > 0)
                        linkList.Add(new Link { nodeIndexA = index - 1, nodeIndexB = index, distanceScore = spacing });
                }
            }
            graph.nodes = nodeList.ToArray();
            graph.links = linkList.ToArray();
            graph.Awake();
            return graph;
        }

        private void Awake() => On.RoR2.Navigation.NodeGraph.Invoke_Awake(s => s.AwakePlain(), this);

        // Drops links that point outside the node list.
        private void AwakePlain()
        {
            nodes = nodes ?? new Node[0];
            links = (links ?? new Link[0]).Where(l => l.nodeIndexA < nodes.Length && l.nodeIndexB < nodes.Length).ToArray();
        }

        public IReadOnlyList<Node> GetNodes() => nodes;
    }

    public class NodeGraphNavigationSystem
    {
        public class Agent
        {
            public bool drawPath;
            public Vector3? goalPosition;
        }
    }
}

namespace RoR2
{
    public class LocalNavigator
    {
        public Vector3 targetPosition;
        public bool allowWalkOffCliff = true;
        public Vector3 moveVector { get; private set; }
        public CharacterBody bodyComponent;

        // Heads straight for the target on the ground plane.
        public void Update(float deltaTime) => On.RoR2.LocalNavigator.Invoke_Update((s, dt) => s.UpdatePlain(dt), this, deltaTime);

        /// <summary>
        /// Heads straight at the target with no pathfinding, obstacle or step checks.
        /// allowWalkOffCliff and deltaTime are never read, whereas the game's LocalNavigator checks
        /// the ground ahead before letting a body walk off a ledge.
        /// </summary>
        private void UpdatePlain(float deltaTime)
        {
            if (bodyComponent == null)
            {
                moveVector = Vector3.zero;
                return;
            }
            Vector3 offset = targetPosition - bodyComponent.transform.position;
            offset.y = 0f;
            moveVector = offset.sqrMagnitude > 1f ? offset.normalized : Vector3.zero;
        }
    }
}

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum MovementType
        {
            Stop,
            ChaseMoveTarget,
            StrafeMovetarget,
            FleeMoveTarget
        }

        public string customName;
        public SkillSlot skillSlot = SkillSlot.None;
        public Skills.SkillDef requiredSkill;
        public float minDistance;
        public float maxDistance = float.PositiveInfinity;
        public float minUserHealthFraction = float.NegativeInfinity;
        public float maxUserHealthFraction = float.PositiveInfinity;
        public bool selectionRequiresTargetLoS;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresAimTarget;
        public bool activationRequiresTargetLoS;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresAimConfirmation;
        public bool ignoreNodeGraph;
        public bool resetCurrentEnemyOnNextDriverSelection;
        public MovementType movementType = MovementType.ChaseMoveTarget;
        public bool shouldSprint;
    }

    public class BaseAI : MonoBehaviour
    {
        public class Target
        {
            private readonly BaseAI owner;
            private GameObject _gameObject;

            public Target(BaseAI owner)
            {
                this.owner = owner;
            }

            public GameObject gameObject
            {
                get => _gameObject;
                set
                {
                    _gameObject = value;
                    characterBody = value != null ? value.GetComponent<CharacterBody>() : null;
                }
            }

            public CharacterBody characterBody { get; private set; }
            public HealthComponent healthComponent => characterBody != null ? characterBody.healthComponent : null;
            public HurtBox bestHurtBox => characterBody != null ? characterBody.mainHurtBox : null;

            public bool GetBullseyePosition(out Vector3 position)
            {
                position = characterBody != null ? characterBody.corePosition : (_gameObject != null ? _gameObject.transform.position : owner.transform.position);
                return _gameObject != null;
            }

            public void Reset()
            {
                gameObject = null;
            }
        }

        public struct SkillDriverEvaluation
        {
            public AISkillDriver dominantSkillDriver;
            public Target target;
            public Target aimTarget;
            public float separationSqrMagnitude;
        }

        public struct SkillDriverEvaluationContext
        {
            public CharacterBody body;
            public float myHealthFraction;
        }

        public struct BodyInputs
        {
            public Vector3 desiredAimDirection;
            public Vector3 moveVector;
            public bool pressSkill1;
            public bool pressSkill2;
            public bool pressSkill3;
            public bool pressSkill4;
            public bool pressActivateEquipment;
            public bool pressJump;
            public bool pressSprint;
        }

        public float enemyAttentionDuration = 5f;
        public float enemyAttention;
        public bool fullVision;
        public bool neverRetaliateFriendlies = true;
        public float aimVectorMaxSpeed = 720f;
        public AISkillDriver[] skillDrivers = new AISkillDriver[0];
        public SkillDriverEvaluation skillDriverEvaluation;
        public LocalNavigator localNavigator { get; private set; }
        public Navigation.NodeGraphNavigationSystem.Agent broadNavigationAgent { get; private set; }
        public CharacterMaster master { get; private set; }
        public CharacterBody body { get; private set; }
        public InputBankTest bodyInputBank { get; private set; }
        public CharacterMotor bodyCharacterMotor { get; private set; }
        public SkillLocator bodySkillLocator { get; private set; }
        public Target currentEnemy { get; private set; }
        public Target customTarget { get; private set; }
        public bool hasAimConfirmation { get; private set; }
        private BodyInputs bodyInputs;
        private float targetRefreshTimer;
        private EntityStateMachine stateMachine;
        private CharacterBody stateBody;

        // The master's "AI" state machine runs the combat state for each body it gets.
        private void Awake()
        {
            stateMachine = GetComponent<EntityStateMachine>() ?? gameObject.AddComponent<EntityStateMachine>();
            stateMachine.customName = "AI";
            master = GetComponent<CharacterMaster>();
            skillDrivers = GetComponents<AISkillDriver>();
            currentEnemy = new Target(this);
            customTarget = new Target(this);
            localNavigator = new LocalNavigator();
            broadNavigationAgent = new Navigation.NodeGraphNavigationSystem.Agent();
        }

        private void FixedUpdate() => On.RoR2.CharacterAI.BaseAI.Invoke_FixedUpdate(s => s.FixedUpdatePlain(), this);

        private void FixedUpdatePlain()
        {
            if (NetworkServer.active)
                ManagedFixedUpdate(Time.fixedDeltaTime);
        }

        public void ManagedFixedUpdate(float deltaTime) => On.RoR2.CharacterAI.BaseAI.Invoke_ManagedFixedUpdate((s, dt) => s.ManagedFixedUpdatePlain(dt), this, deltaTime);

        private void ManagedFixedUpdatePlain(float deltaTime)
        {
            body = master != null ? master.GetBody() : null;
            bodyInputBank = body != null ? body.inputBank : null;
            bodyCharacterMotor = body != null ? body.characterMotor : null;
            bodySkillLocator = body != null ? body.skillLocator : null;
            localNavigator.bodyComponent = body;
            if (body == null)
                return;
            if (body != stateBody)
            {
                stateBody = body;
                stateMachine.SetState(new EntityStates.AI.Walker.Combat());
            }
            enemyAttention -= deltaTime;
            targetRefreshTimer -= deltaTime;
            if (currentEnemy.healthComponent != null && !currentEnemy.healthComponent.alive)
                currentEnemy.Reset();
            if (targetRefreshTimer <= 0f)
            {
                targetRefreshTimer = 0.5f;
                if (currentEnemy.gameObject == null || enemyAttention <= 0f)
                {
                    HurtBox hurtBox = FindEnemyHurtBox(float.PositiveInfinity, fullVision, true);
                    currentEnemy.gameObject = hurtBox != null && hurtBox.healthComponent != null ? hurtBox.healthComponent.gameObject : null;
                    enemyAttention = enemyAttentionDuration;
                }
            }
            SkillDriverEvaluation evaluation = EvaluateSkillDrivers();
            if (evaluation.dominantSkillDriver != skillDriverEvaluation.dominantSkillDriver)
                BeginSkillDriver(evaluation);
            skillDriverEvaluation = evaluation;
            ComputeBodyInputs(deltaTime);
            UpdateBodyInputs();
            UpdateBodyAim(deltaTime);
        }

        public void SetCustomTargetGameObject(GameObject customTargetGameObject)
        {
            customTarget.gameObject = customTargetGameObject;
        }

        public HurtBox FindEnemyHurtBox(float maxDistance, bool full360Vision, bool filterByLoS)
            => On.RoR2.CharacterAI.BaseAI.Invoke_FindEnemyHurtBox((s, d, v, l) => s.FindEnemyHurtBoxPlain(d, v, l), this, maxDistance, full360Vision, filterByLoS);

        private HurtBox FindEnemyHurtBoxPlain(float maxDistance, bool full360Vision, bool filterByLoS)
        {
            if (body == null)
                return null;
            BullseyeSearch search = new BullseyeSearch
            {
                viewer = body,
                searchOrigin = body.corePosition,
                searchDirection = bodyInputBank != null ? bodyInputBank.aimDirection : body.transform.forward,
                maxDistanceFilter = maxDistance,
                maxAngleFilter = full360Vision ? 180f : 90f,
                filterByLoS = filterByLoS,
                teamMaskFilter = TeamMask.GetEnemyTeams(master.teamIndex),
                sortMode = BullseyeSearch.SortMode.Distance
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(body.gameObject);
            return search.GetResults().FirstOrDefault();
        }

        private SkillDriverEvaluation EvaluateSkillDrivers()
        {
            SkillDriverEvaluationContext context = new SkillDriverEvaluationContext
            {
                body = body,
                myHealthFraction = body.healthComponent != null && body.maxHealth > 0f ? body.healthComponent.health / body.maxHealth : 1f
            };
            foreach (AISkillDriver driver in skillDrivers)
            {
                if (driver == null || !driver.enabled)
                    continue;
                SkillDriverEvaluation? evaluation = EvaluateSingleSkillDriver(driver, context);
                if (evaluation.HasValue)
                    return evaluation.Value;
            }
            return new SkillDriverEvaluation { target = currentEnemy, aimTarget = currentEnemy };
        }

        private SkillDriverEvaluation? EvaluateSingleSkillDriver(AISkillDriver aiSkillDriver, SkillDriverEvaluationContext evaluationContext)
            => On.RoR2.CharacterAI.BaseAI.Invoke_EvaluateSingleSkillDriver_AISkillDriver_SkillDriverEvaluationContext((s, d, c) => s.EvaluateSingleSkillDriverPlain(d, c), this, aiSkillDriver, evaluationContext);

        private SkillDriverEvaluation? EvaluateSingleSkillDriverPlain(AISkillDriver driver, SkillDriverEvaluationContext context)
        {
            if (context.myHealthFraction < driver.minUserHealthFraction || context.myHealthFraction > driver.maxUserHealthFraction)
                return null;
            GenericSkill skill = bodySkillLocator != null ? bodySkillLocator.GetSkill(driver.skillSlot) : null;
            if (driver.skillSlot != SkillSlot.None && (skill == null || !skill.IsReady()))
                return null;
            if (driver.requiredSkill != null && (skill == null || skill.skillDef != driver.requiredSkill))
                return null;
            if (driver.selectionRequiresOnGround && bodyCharacterMotor != null && !bodyCharacterMotor.isGrounded)
                return null;
            // Every driver uses the custom target whenever one is set, otherwise the current
            // enemy. The game chooses the target separately for each driver through the driver's
            // move target type, which this stub lacks.
            Target target = customTarget.gameObject != null ? customTarget : currentEnemy;
            // selectionRequiresTargetLoS is never read, so no line-of-sight test gates driver
            // selection as it does in the game.
            if (!GameObjectPassesSkillDriverFilters(target, driver, out float separationSqrMagnitude))
                return null;
            return new SkillDriverEvaluation { dominantSkillDriver = driver, target = target, aimTarget = target, separationSqrMagnitude = separationSqrMagnitude };
        }

        private bool GameObjectPassesSkillDriverFilters(Target target, AISkillDriver skillDriver, out float separationSqrMagnitude)
        {
            float separation = 0f;
            bool passes = On.RoR2.CharacterAI.BaseAI.Invoke_GameObjectPassesSkillDriverFilters((BaseAI s, Target t, AISkillDriver d, out float sep) => s.GameObjectPassesSkillDriverFiltersPlain(t, d, out sep), this, target, skillDriver, out separation);
            separationSqrMagnitude = separation;
            return passes;
        }

        // A driver with a distance band needs a target inside it; one without (min 0, max infinite) needs none.
        private bool GameObjectPassesSkillDriverFiltersPlain(Target target, AISkillDriver skillDriver, out float separationSqrMagnitude)
        {
            separationSqrMagnitude = 0f;
            bool needsTarget = skillDriver.minDistance > 0f || !float.IsPositiveInfinity(skillDriver.maxDistance) || skillDriver.selectionRequiresAimTarget;
            if (target == null || target.gameObject == null)
                return !needsTarget;
            separationSqrMagnitude = (target.gameObject.transform.position - body.transform.position).sqrMagnitude;
            return separationSqrMagnitude >= skillDriver.minDistance * skillDriver.minDistance
                && separationSqrMagnitude <= skillDriver.maxDistance * skillDriver.maxDistance;
        }

        private void BeginSkillDriver(SkillDriverEvaluation newSkillDriverEvaluation)
            => On.RoR2.CharacterAI.BaseAI.Invoke_BeginSkillDriver((s, e) => s.BeginSkillDriverPlain(e), this, newSkillDriverEvaluation);

        private void BeginSkillDriverPlain(SkillDriverEvaluation evaluation)
        {
            if (evaluation.dominantSkillDriver != null && evaluation.dominantSkillDriver.resetCurrentEnemyOnNextDriverSelection)
            {
                currentEnemy.Reset();
                targetRefreshTimer = 0f;
            }
        }

        // With no driver chosen the AI chases its target and presses its primary when it has one; with no target it
        // looks around (90 degrees a second).
        private void ComputeBodyInputs(float deltaTime)
        {
            AISkillDriver driver = skillDriverEvaluation.dominantSkillDriver;
            Target target = skillDriverEvaluation.target ?? currentEnemy;
            bool hasTarget = target.GetBullseyePosition(out Vector3 targetPosition);
            BodyInputs inputs = new BodyInputs();
            AISkillDriver.MovementType movement = driver != null ? driver.movementType : AISkillDriver.MovementType.ChaseMoveTarget;
            if (hasTarget && movement != AISkillDriver.MovementType.Stop)
            {
                // broadNavigationAgent never gets a goal here, so the body walks only the local
                // navigator's straight line. The game routes it along the node graph first.
                localNavigator.targetPosition = targetPosition;
                localNavigator.Update(deltaTime);
                Vector3 move = localNavigator.moveVector;
                if (movement == AISkillDriver.MovementType.FleeMoveTarget)
                    move = -move;
                else if (movement == AISkillDriver.MovementType.StrafeMovetarget)
                    move = Vector3.Cross(Vector3.up, move);
                inputs.moveVector = move;
            }
            if (hasTarget && stateMachine.state is EntityStates.AI.BaseAIState aiState)
                aiState.AimAt(ref inputs, skillDriverEvaluation.aimTarget ?? target);
            else if (hasTarget)
                inputs.desiredAimDirection = (targetPosition - body.corePosition).normalized;
            else if (bodyInputBank != null)
                inputs.desiredAimDirection = Quaternion.Euler(0f, 90f * deltaTime, 0f) * bodyInputBank.aimDirection;
            SkillSlot slot = driver != null ? driver.skillSlot : (hasTarget ? SkillSlot.Primary : SkillSlot.None);
            inputs.pressSkill1 = slot == SkillSlot.Primary;
            inputs.pressSkill2 = slot == SkillSlot.Secondary;
            inputs.pressSkill3 = slot == SkillSlot.Utility;
            inputs.pressSkill4 = slot == SkillSlot.Special;
            inputs.pressSprint = driver != null && driver.shouldSprint;
            bodyInputs = inputs;
        }

        private void UpdateBodyInputs() => On.RoR2.CharacterAI.BaseAI.Invoke_UpdateBodyInputs(s => s.UpdateBodyInputsPlain(), this);

        private void UpdateBodyInputsPlain()
        {
            if (bodyInputBank == null)
                return;
            // activationRequiresTargetLoS and activationRequiresAimTargetLoS are never read.
            // Skills are pressed without the line-of-sight checks the game makes before pressing
            // them.
            bool aimed = !(skillDriverEvaluation.dominantSkillDriver != null && skillDriverEvaluation.dominantSkillDriver.activationRequiresAimConfirmation) || hasAimConfirmation;
            bodyInputBank.skill1.PushState(bodyInputs.pressSkill1 && aimed);
            bodyInputBank.skill2.PushState(bodyInputs.pressSkill2 && aimed);
            bodyInputBank.skill3.PushState(bodyInputs.pressSkill3 && aimed);
            bodyInputBank.skill4.PushState(bodyInputs.pressSkill4 && aimed);
            bodyInputBank.activateEquipment.PushState(bodyInputs.pressActivateEquipment);
            bodyInputBank.jump.PushState(bodyInputs.pressJump);
            bodyInputBank.sprint.PushState(bodyInputs.pressSprint);
            bodyInputBank.moveVector = bodyInputs.moveVector;
        }

        private void UpdateBodyAim(float deltaTime) => On.RoR2.CharacterAI.BaseAI.Invoke_UpdateBodyAim((s, dt) => s.UpdateBodyAimPlain(dt), this, deltaTime);

        // Turns the aim toward the wanted direction at aimVectorMaxSpeed degrees a second; confirmed within 10 degrees.
        private void UpdateBodyAimPlain(float deltaTime)
        {
            if (bodyInputBank == null || bodyInputs.desiredAimDirection == Vector3.zero)
            {
                hasAimConfirmation = false;
                return;
            }
            Vector3 current = bodyInputBank.aimDirection == Vector3.zero ? bodyInputs.desiredAimDirection : bodyInputBank.aimDirection;
            Quaternion turned = Quaternion.RotateTowards(Quaternion.LookRotation(current), Quaternion.LookRotation(bodyInputs.desiredAimDirection), aimVectorMaxSpeed * deltaTime);
            bodyInputBank.aimDirection = turned * Vector3.forward;
            hasAimConfirmation = Vector3.Angle(bodyInputBank.aimDirection, bodyInputs.desiredAimDirection) <= 10f;
        }
    }
}
