/*
 * Shared base for the arena's round states. On entry it announces the state's name, snapshots
 * every current character master, hooks projectile, buff ward and supply drop spawns, and starts a
 * countdown at the subclass's maximum round time. Each update ticks the countdown unless paused,
 * keeps bodies in the waiting area immune and at full health, and turns AI players on or off as
 * the subclass allows. Subclasses use the timer and the last-one-standing helpers to decide when
 * to move on, and exit removes the hooks and destroys the recorded objects. OnEnter must run
 * before OnUpdate, which reads the snapshot OnEnter takes.
 */
using NS_KingModUtilities;
using RoR2;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace NS_KingKombatArena
{
    public abstract class KombatArenaBaseState : NS_KingModUtilities.BaseState
    {
        // Cache these because sometimes the CharacterMaster is destroyed server-side,
        //  but clients (especially dying) might not be notified right away.
        public List<CharacterMaster> m_roundCharacterMasters = new List<CharacterMaster>();

        /// <summary>
        /// Set through SetKombatArenaInstance before OnEnter, because OnEnter, the GetMaxRoundTime
        /// overrides and the availability helpers all read it through AccessKombatArenaInstance.
        /// </summary>
        private KombatArenaInstance m_kombatArenaInstance;
        /// <summary>
        /// Seconds left in the round. It counts down from GetMaxRoundTime and never goes below
        /// zero, because every write passes through SetRoundTimer.
        /// </summary>
        private float m_roundTimer;
        private bool m_pauseTimer;
        /// <summary>
        /// Projectiles, buff wards and supply drop objects that the spawn hooks record while this
        /// state is active; OnExit destroys them and empties the list.
        /// </summary>
        private List<GameObject> m_spawnedGameObjects = new List<GameObject>();

        /// <summary>
        /// Snapshot of all current masters taken in OnEnter and walked every update for immunity
        /// and healing; masters that appear later are left out until the next state's OnEnter.
        /// </summary>
        protected List<CharacterMaster> m_cachedAllCharacterMasters;

        protected abstract float GetMaxRoundTime();
        public abstract string GetDisplayName();
        public abstract bool CanRequestSkip();
        public abstract bool CanAIPlayersBeActive();

        public void SetPauseTimer( bool val ) { m_pauseTimer = val; }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so the state that passes it and this state
        /// share the same list object afterwards.
        /// </summary>
        public void SetRoundCharacterMasters(List<CharacterMaster> characterMasters)
        {
            m_roundCharacterMasters = characterMasters;
        }

        public void AddSpawnedGameObject( GameObject newGameObject )
        {
            m_spawnedGameObjects.Add( newGameObject );
        }

        public void SetKombatArenaInstance(KombatArenaInstance newKombatArenaInstance)
        {
            m_kombatArenaInstance = newKombatArenaInstance;
        }

        /// <summary>
        /// Returns a reference to the field itself, so a caller can read through it or replace the
        /// stored instance.
        /// </summary>
        protected ref KombatArenaInstance AccessKombatArenaInstance()
        {
            return ref m_kombatArenaInstance;
        }

        /// <summary>
        /// Using val as its own upper bound makes the clamp only a floor: -0.2 becomes 0, while 12
        /// stays 12, so the timer can be set above GetMaxRoundTime.
        /// </summary>
        protected void SetRoundTimer(float val)
        {
            m_roundTimer = Mathf.Clamp(val, 0f, val);
        }

        public float GetRoundTimer()
        {
            return m_roundTimer;
        }

        /// <summary>
        /// Negative amounts count down. OnUpdate passes -Time.deltaTime, and a step past zero stops
        /// at 0 instead of going negative.
        /// </summary>
        protected void AddRoundTimer(float val)
        {
            SetRoundTimer(GetRoundTimer() + val);
        }

        /// <summary>
        /// Called from OnEnter, so every state starts with a full timer from its own
        /// GetMaxRoundTime.
        /// </summary>
        protected void ResetRoundTimer()
        {
            SetRoundTimer(GetMaxRoundTime());

            MainPlugin.DebugLog("ResetRoundTimer()");
        }

        /// <summary>
        /// Fraction of the round left: 1 at the start and 0 once elapsed. With 30 of 60 seconds
        /// left it gives 0.5.
        /// </summary>
        public float GetRoundTimerRatio()
        {
            return GetRoundTimer() / GetMaxRoundTime();
        }

        /// <summary>
        /// Uses &lt;= because the clamp leaves the timer at exactly 0 once it runs out.
        /// </summary>
        public bool HasRoundTimerElapsed()
        {
            return GetRoundTimer() <= 0.0f;
        }

        /// <summary>
        /// Null masters are skipped and an empty list yields true, so this check cannot fail before
        /// any round masters are chosen.
        /// </summary>
        protected bool AreRoundMastersConnectedAndAlive()
        {
            foreach (CharacterMaster characterMaster in m_roundCharacterMasters)
            {
                if (characterMaster != null)
                {
                    ParticipantData participantData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster);
                    if ( !participantData.IsConnectedAndAlive())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gives a one-second Immune buff to each body in the waiting area that lacks one. Because
        /// this runs every update, the buff is renewed right after it expires for as long as the
        /// body stays there.
        /// </summary>
        void UpdateImmuneOnAllCharacters()
        {
            foreach (CharacterMaster characterMaster in m_cachedAllCharacterMasters)
            {
                if (characterMaster != null &&
                    characterMaster.GetBody() != null &&
                    KingKombatArenaMainPlugin.IsInWaitingArea(characterMaster.GetBody().gameObject) &&
                    !characterMaster.GetBody().HasBuff(RoR2Content.Buffs.Immune))
                {
                    characterMaster.GetBody().AddTimedBuff(RoR2Content.Buffs.Immune.buffIndex, 1f);
                }
            }
        }

        /// <summary>
        /// Every update refills health and shield and clears barrier for bodies in the waiting
        /// area, so damage taken there never adds up.
        /// </summary>
        void UpdateHealthOnAllCharacters()
        {
            foreach (CharacterMaster characterMaster in m_cachedAllCharacterMasters)
            {
                if (characterMaster != null &&
                    characterMaster.GetBody() != null &&
                    KingKombatArenaMainPlugin.IsInWaitingArea(characterMaster.GetBody().gameObject))
                {
                    HealthComponent healthComponent = characterMaster.GetBody().healthComponent;
                    if (healthComponent != null)
                    {
                        healthComponent.Networkhealth = healthComponent.fullHealth;
                        healthComponent.Networkshield = healthComponent.fullShield;
                        healthComponent.Networkbarrier = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Walks all participant data every update, not the snapshot, so a change of state turns AI
        /// on or off without any separate transition step.
        /// </summary>
        void UpdateAIPlayers()
        {
            ParticipantData[] participantDatas = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas;
            if (participantDatas != null)
            {
                foreach (ParticipantData participantData in participantDatas)
                {
                    if (participantData.GetCharacterMaster() != null &&
                        participantData.isAi)
                    {
                        RoR2.CharacterAI.BaseAI baseAI = participantData.GetCharacterMaster().GetComponent<RoR2.CharacterAI.BaseAI>();
                        if (baseAI != null)
                        {
                            baseAI.enabled = CanAIPlayersBeActive();
                            // Disabling the component alone would leave the last targets and skill
                            // driver in the evaluation; they are cleared so nothing from this
                            // state remains once the AI is enabled again.
                            if( !CanAIPlayersBeActive())
                            {
                                baseAI.skillDriverEvaluation.aimTarget = null;
                                baseAI.skillDriverEvaluation.target = null;
                                baseAI.skillDriverEvaluation.dominantSkillDriver = null;
                            }
                        }
                    }
                }
            }
        }

        protected bool SinglePlayerCheckGameOver()
        {
            return false;
        }

        public bool IsLastOneStanding()
        {
            return GetLastOneStanding() != null;
        }

        /// <summary>
        /// Returns a master only when exactly one is available. With three cached masters of which
        /// two are dead or disconnected it returns the survivor; zero, or two or more, give null.
        /// </summary>
        protected CharacterMaster GetLastOneStanding()
        {
            List<CharacterMaster> availableCharacterMasters = GenerateAvailableCharacterMasters();
            if (availableCharacterMasters.Count == 1)
            {
                return availableCharacterMasters[0];
            }

            return null;
        }

        /// <summary>
        /// When there is a winner, it builds a GameOverState holding that master and switches to
        /// it. It returns true so the caller can stop its update for this frame.
        /// </summary>
        protected bool CheckForLastOneStandingGameOver()
        {
            CharacterMaster lastOneStanding = GetLastOneStanding();
            if (lastOneStanding != null)
            {
                MainPlugin.DebugWarning("LobbyWaitState::CheckForLastOneStandingGameOver(); no more characters besides one , Ending Game...");

                GameOverState gameOverState = m_parent.InstantiateState(typeof(GameOverState)) as GameOverState;
                gameOverState.winnerMaster = lastOneStanding;
                m_parent.GoToState(gameOverState);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Filters the instance's cached master array, which WaitToStartGameModeState builds when
        /// the match starts, down to the masters that are connected and alive.
        /// </summary>
        protected List<CharacterMaster> GenerateAvailableCharacterMasters()
        {
            List<CharacterMaster> availableCharacterMasters = new List<CharacterMaster>();
            foreach (CharacterMaster characterMaster in AccessKombatArenaInstance().GetCachedAllCurrentCharacterMasters())
            {
                if (characterMaster != null &&
                    IsCharacterAvailable(characterMaster))
                {
                    availableCharacterMasters.Add(characterMaster);
                }
            }

            return availableCharacterMasters;
        }

        /// <summary>
        /// A null master counts as unavailable; otherwise the participant data's
        /// connected-and-alive status decides.
        /// </summary>
        protected bool IsCharacterAvailable( CharacterMaster characterMaster )
        {
            bool isAvailable = false;
            if( characterMaster != null )
            {
                ParticipantData participantData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster);
                isAvailable = participantData.IsConnectedAndAlive();
            }

            return isAvailable;
        }

        /// <summary>
        /// Subclasses call this base first, so their own setup sees the master snapshot and a full
        /// timer.
        /// </summary>
        public override void OnEnter()
        {
            MainPlugin.DebugWarning(nameof(KombatArenaBaseState) + "::OnEnter(); State: " + this.GetType().Name );

            MainPlugin.SendChatMessageToAll(string.Format("||{0}||", Util.GenerateColoredString(GetDisplayName(), ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin))));
            m_cachedAllCharacterMasters = AccessKombatArenaInstance().GetAllCurrentCharacterMasters();

            // Each state instance subscribes its own handlers here and OnExit removes them;
            // without that removal, objects spawned later would be recorded on a state that is no
            // longer running.
            On.EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState.OnEnter += BaseCaptainSupplyDropState_OnEnter_Hook;
            On.RoR2.BuffWard.Start += BuffWard_Start_Hook;
            On.RoR2.Projectile.ProjectileController.Start += ProjectileController_Start_Hook;

            ResetRoundTimer();
        }

        /// <summary>
        /// Runs the original Start first, then records the projectile so it is destroyed when the
        /// state exits.
        /// </summary>
        private void ProjectileController_Start_Hook(On.RoR2.Projectile.ProjectileController.orig_Start orig, RoR2.Projectile.ProjectileController self)
        {
            orig.Invoke(self);

            AddSpawnedGameObject( self.gameObject );
        }

        private void BuffWard_Start_Hook(On.RoR2.BuffWard.orig_Start orig, RoR2.BuffWard self)
        {
            orig.Invoke(self);

            AddSpawnedGameObject(self.gameObject);
        }

        private void BaseCaptainSupplyDropState_OnEnter_Hook(On.EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState.orig_OnEnter orig, EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState self)
        {
            orig.Invoke(self);

            // Records the object of the entity state machine that runs the supply drop state, not
            // the state itself.
            AddSpawnedGameObject(self.outer.gameObject);
        }

        /// <summary>
        /// Order within a frame: timer tick, then immunity and health refresh, then AI toggling.
        /// SetPauseTimer(true) freezes only the tick.
        /// </summary>
        public override void OnUpdate()
        {
            if (!m_pauseTimer)
            {
                AddRoundTimer(-Time.deltaTime);
            }

            // Apply Damage Immunity to Everyone while waiting for game to start
            UpdateImmuneOnAllCharacters();

            // Apply infinite life during game start
            UpdateHealthOnAllCharacters();

            UpdateAIPlayers();
        }

        /// <summary>
        /// Imgui stuff, Called for cleints and server
        /// </summary>
        public override void OnGUI()
        {
        }

        /// <summary>
        /// Removes the three spawn hooks added in OnEnter so no more spawns are recorded, then
        /// destroys every object recorded while this state ran.
        /// </summary>
        public override void OnExit()
        {
            MainPlugin.DebugWarning(nameof(KombatArenaBaseState) + "::OnExit(); State: " + this.GetType().Name);

            On.EntityStates.CaptainSupplyDrop.BaseCaptainSupplyDropState.OnEnter -= BaseCaptainSupplyDropState_OnEnter_Hook;
            On.RoR2.BuffWard.Start -= BuffWard_Start_Hook;
            On.RoR2.Projectile.ProjectileController.Start -= ProjectileController_Start_Hook;

            // Cleanup all stuff spawned by doppelganger that can fuck up game over
            foreach (GameObject spawnedGameObject in m_spawnedGameObjects)
            {
                UnityEngine.Object.Destroy(spawnedGameObject);
            }
            m_spawnedGameObjects.Clear();
        }

        public void SetAllPlayersSpectating(bool doSpectate, GameObject spectatableGO)
        {
            NetworkedGameModeManager.instance.CallCmdForceSpectateBody( spectatableGO, doSpectate);
        }
    }
}
