/*
 * Turns a normal run into an arena mode whenever s_GAME_MODE_ACTIVE is set. Awake loads assets,
 * clones and registers two networked manager prefabs, creates a PvP stun buff and installs a long
 * list of hooks; most of them call the game's own method unchanged when the mode is off. When a
 * stage starts in the mode, OnGameModePreStart builds a waiting area high in the sky, a combat
 * arena and a 4 by 4 grid of farming areas, then spawns every player and a set of AI survivors
 * into the waiting area. Update then drives the server's KombatArenaInstance and the spectator
 * camera each frame. State is shared through static fields: spawn point objects, the Seeker data
 * map, the waiting slot list and the cached local master.
 */
using BepInEx;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using R2API.Utils;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using MonoMod.Utils;
using RoR2.ContentManagement;
using UnityEngine.Networking;
using RoR2.UI.MainMenu;
using R2API;
using static On.RoR2.HealthComponent;
using static RoR2.CombatDirector;
using static RoR2.EntityStateCatalog;
using System.Collections.ObjectModel;
using System.Linq;
using RoR2.UI;
using RoR2.CharacterAI;
using RoR2.Navigation;

namespace NS_KingKombatArena
{
    /// <summary>
    /// Both dependencies are hard, so BepInEx loads those plugins first and will not load this one
    /// if either is missing; the utility plugin supplies the delegates, pop-up text, teleport
    /// commands and logging used throughout.
    /// </summary>
    [BepInDependency("com.Talnetix.KingModUtilities", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.Talnetix.KingKombatArena", "King Kombat Arena", "1.5.1")]
    public class KingKombatArenaMainPlugin : BaseUnityPlugin
    {
        public const String MOD_NAME = "King Kombat Arena";
        public const String MOD_UID = "com.Talnetix.KingKombatArena";
        /// <summary>
        /// Built again each time the character select screen is enabled, so it always belongs to
        /// the current select screen object.
        /// </summary>
        public static GameModeMenuUI s_gameModeMenuUI = null;
        /// <summary>
        /// Filled by SetupWorld through CreateWaitingArea. GetWaitingAreaSpawnPosition offsets from
        /// its position, SpawnAIPlayer places AI on it, and RespawnCharacter refuses to run while
        /// it is still null.
        /// </summary>
        static GameObject s_waitingSpawnGO = null;
        /// <summary>
        /// One entry per child of the arena's "Spawns" holder, stored in order Spawn_0, Spawn_1 and
        /// so on, so an index passed to TeleportBodyToCombatArea selects that named spawn point.
        /// </summary>
        static GameObject[] s_combatSpawnGOs = null;
        /// <summary>
        /// Holds one spawn object per farming area, in the same order as s_farmingAreaGOs.
        /// GetFarmingAreaSpawn indexes it without a bounds check, so callers must pass 0 to
        /// NUMBER_OF_FARMING_AREAS - 1.
        /// </summary>
        static GameObject[] s_farmingSpawnGOs = null;
        static GameObject[] s_farmingAreaGOs = null;
        /// <summary>
        /// Holds the options chosen before a run. OnGameModePreStart copies the banned-traits
        /// setting into it and passes it to a new KombatArenaInstance. Later reads go through that
        /// instance or the networked data, not this object.
        /// </summary>
        public static KombatArenaRules s_kombatArenaRulesForSetup = new KombatArenaRules();
        /// <summary>
        /// The master switch for the mode. Nearly every hook below tests it first, and with it
        /// false they behave as the base game does.
        /// </summary>
        public static bool s_GAME_MODE_ACTIVE = false;
        /// <summary>
        /// Player and Neutral are the two teams this file treats as arena participants; health
        /// multipliers, hidden health bars and bullseye search changes all test for either one.
        /// </summary>
        public static readonly TeamIndex CHARACTER_TEAM_INDEX = TeamIndex.Player;
        public static readonly TeamIndex CHARACTER_TEAM2_INDEX = TeamIndex.Neutral;
        /// <summary>
        /// Created only on the server in OnGameModePreStart and cleared in Run_OnDisable_Hook after
        /// OnDestruction. Clients keep it null, so calls to
        /// AccessCurrentKombatArenaInstance().GetKombatArenaRules() assume the server.
        /// </summary>
        private static KombatArenaInstance s_currentKombatArenaInstance = null;
        /// <summary>
        /// Only the y value of 500 matters to the area checks. IsInWaitingArea and CanSkillBeUsed
        /// treat any body at or above that height as being in the waiting area, whatever its x and
        /// z.
        /// </summary>
        static readonly Vector3 WAITING_AREA_POSITION = new Vector3(0f, 500f, 0f);
        public static readonly Vector3 COMBAT_AREA_POSITION = new Vector3(200f, 200f, 0f);
        /// <summary>
        /// Works out to (200, 197, 0). SetupWorld uses only its y value of 197 for the height of
        /// every farming area, which keeps them well below the waiting area height of 500.
        /// </summary>
        public static readonly Vector3 FARMING_AREA_POSITION = COMBAT_AREA_POSITION + new Vector3(0f, -3f, 0f);
        /// <summary>
        /// Distance in world units between neighbouring farming areas on both grid axes.
        /// </summary>
        static readonly int FARMING_AREA_GAP_POSITION = 1000;
        /// <summary>
        /// With four per row, the 16 farming areas form a 4 by 4 grid laid out in SetupWorld.
        /// </summary>
        static readonly int NUMBER_OF_FARMING_AREAS = 16;
        /// <summary>
        /// The base scene object whose layer and SurfaceDefProvider are copied onto every collision
        /// child of the built areas, so the new ground behaves like the stage terrain.
        /// </summary>
        const String TERRAIN_MESH_REFERENCE = "GP_Terrain Northwest";
        static readonly int NUMBER_OF_FARMING_AREAS_PER_ROW = 4;
        /// <summary>
        /// The number of duel slots the spectator camera checks each frame; UpdateSpectatorCamera
        /// also reads duel indexes 0 and 1 directly.
        /// </summary>
        public const int NUMBER_OF_DUELISTS = 2;
        /// <summary>
        /// Applied to maxHealth and, for ShieldOnly bodies, to maxShield of non-minion participants
        /// during duels, and to the Sojourn vehicle's health pool. DevilOrb damage is divided by
        /// the same value so it keeps its old share of the larger pool.
        /// </summary>
        public const float PLAYER_DUEL_HEALTH_MULT = 20.0f;
        /// <summary>
        /// The smaller duel multiplier used for minions in place of PLAYER_DUEL_HEALTH_MULT.
        /// </summary>
        public const float PLAYER_MINION_HEALTH_MULT = 3.0f;
        public const float PLAYER_HEALTH_DUEL_REGEN_MULT = 1f;
        /// <summary>
        /// Base health factor for Monster team bodies; CharacterBody_Start_Hook adds
        /// FARMING_DIFFICULTY_MULT_INTERVAL for each farming difficulty step.
        /// </summary>
        public const float MONSTER_HEALTH_MULT = 1.5f;
        public const float MONSTER_DAMAGE_MULT = 1.0f;
        public const float PLAYER_DUEL_DAMAGE_MULT = 1.0f;
        public const float PLAYER_DUEL_NONDAMAGE_HEAL_MULT = 0.5f;
        public const int COMEBACK_MONEY_BONUS = 400;
        /// <summary>
        /// Step size of the hard AI option; CharacterBody_Start_Hook adds the chosen rule value to
        /// 1.0 to get the stat multiplier.
        /// </summary>
        public const float HARD_AI_MULT_INTERVAL = 0.5f;
        public const float FARMING_DIFFICULTY_MULT_INTERVAL = 0.25f;
        public const float FARMING_DIFFICULTY_DAMAGE_MULT_INTERVAL = 0.25f;
        /// <summary>
        /// Created in Awake and drawn every frame from OnGUI; other code reaches it through
        /// GetPopUpTextHandler.
        /// </summary>
        private static NS_KingModUtilities.PopUpTextHandler s_popUpTextHandler = null;
        /// <summary>
        /// The camera objects below are found in the combat arena by SetupWorld and positioned
        /// every frame by UpdateSpectatorCamera; they stay null until a stage has been built.
        /// </summary>
        public static GameObject s_spectatorCameraHolder = null;
        public static GameObject s_spectatorCameraGO = null;
        public static GameObject s_spectatorCameraCoverGO = null;
        static DuelIntroCamera s_duelIntroCamera = null;
        /// <summary>
        /// Filled lazily in Update by scanning network users for the local player. The boss health
        /// bar and trait tooltips read it, and both do nothing while it is null.
        /// </summary>
        public static CharacterMaster s_cachedLocalCharacterMaster = null;
        /// <summary>
        /// Wwise playing ID of the current track. SetCurrentMusic stops it before starting another,
        /// and Run_OnDisable_Hook stops it when the run ends.
        /// </summary>
        uint m_currentMusicID;
        /// <summary>
        /// Both manager prefabs are clones of the same asset with a different component added,
        /// registered in Awake so the server can spawn them on clients.
        /// </summary>
        public static GameObject s_cachedNetworkedGameModeManagerGO = null;
        public static GameObject s_cachedNetworkedCharacterSelectManagerGO = null;
        /// <summary>
        /// A non-stacking debuff that stands in for stuns and shocks during duels. While a body has
        /// it, skills cannot execute and player movement input is zeroed.
        /// </summary>
        public static BuffDef s_pvpStunBuffDef;
        public const float S_PVP_SHOCK_DURATION = 1.25f;
        public const float S_STUN_GRENADE_DURATION = 0.5f;
        /// <summary>
        /// Halves the health cost of four plant-survivor states while the mode is active; each hook
        /// restores the original cost right after the state runs.
        /// </summary>
        public const float REX_HEALTH_COST_MULT = 0.5f;
        public static NS_KingModUtilities.PopUpTextHandler GetPopUpTextHandler()
        {
            return s_popUpTextHandler;
        }

        /// <summary>
        /// Order matters here. The static collections are created first because hooks use them,
        /// assets are loaded before the prefab clones that read
        /// KingKombatArenaAssets.NetworkedGameModeManagerGO, the trait bank is built before hooks
        /// that test TraitBank.TraitBuffDefs, and configuration is read last.
        /// </summary>
        public void Awake()
        {
            instance = this;
            s_characterMasters = new List<CharacterMaster>();
            s_seekerData = new Dictionary<CharacterMaster, SeekerData>();

            KingKombatArenaAssets.PopulateAssets();
            s_kombatArenaRulesForSetup.SetupDefault();
            FarmingDataContainer.SetupFarmingRounds();

            s_popUpTextHandler = new NS_KingModUtilities.PopUpTextHandler();
            s_popUpTextHandler.SetTextScreenPositionPercent(new Vector2(0.5f, 0.4f));

            // InstantiateClone makes a prefab copy that is not part of any scene; adding the
            // manager component and then RegisterPrefab lets clients create matching objects when
            // the server spawns one.
            s_cachedNetworkedGameModeManagerGO = PrefabAPI.InstantiateClone(KingKombatArenaAssets.NetworkedGameModeManagerGO, "NetworkedGameModeManagerGO");
            s_cachedNetworkedGameModeManagerGO.AddComponent<NetworkedGameModeManager>();
            ClientScene.RegisterPrefab(s_cachedNetworkedGameModeManagerGO);

            s_cachedNetworkedCharacterSelectManagerGO = PrefabAPI.InstantiateClone(KingKombatArenaAssets.NetworkedGameModeManagerGO, "NetworkedCharacterSelectManagerGO");
            s_cachedNetworkedCharacterSelectManagerGO.AddComponent<NetworkedCharacterSelectManager>();
            ClientScene.RegisterPrefab(s_cachedNetworkedCharacterSelectManagerGO);

            // The buff is created in code and handed to R2API.ContentAddition so it is added to
            // the game's content and gets a valid buffIndex, which AddPvpStun needs when it sends
            // the buff by index from a client.
            s_pvpStunBuffDef = ScriptableObject.CreateInstance<BuffDef>();
            s_pvpStunBuffDef.canStack = false;
            s_pvpStunBuffDef.isDebuff = true;
            s_pvpStunBuffDef.iconSprite = KingKombatArenaAssets.PvpStun;
            s_pvpStunBuffDef.buffColor = Color.white;
            R2API.ContentAddition.AddBuffDef(s_pvpStunBuffDef);



            TraitBank.BuildBank();

            // Trait effects are registered before the hooks are installed.
            SetupEffects();
            SetupHooks();
            Configuration.Initialise(this);
        }

        void SetupEffects()
        {
            UnstableSkillTrait.RegisterEffects();
            LastStandTrait.RegisterEffects();
        }

        /// <summary>
        /// Each On hook receives the original method as orig and decides whether and when to call
        /// it; returning without calling orig skips the game's behaviour entirely. The two IL hooks
        /// patch the body of CharacterBody.RecalculateStats itself, so their edits run inside every
        /// stat recalculation.
        /// </summary>
        void SetupHooks()
        {
            On.RoR2.Stage.Start += Stage_Start_Hook;
            On.RoR2.CombatDirector.AttemptSpawnOnTarget += CombatDirector_AttemptSpawnOnTarget_Hook;
            On.RoR2.Stage.RespawnCharacter += Stage_RespawnCharacter_Hook;
            On.RoR2.CharacterAI.BaseAI.FixedUpdate += BaseAI_FixedUpdate_Hook;
            On.RoR2.Run.PickNextStageScene += Run_PickNextStageScene_Hook;
            On.RoR2.Stage.RespawnLocalPlayers += Stage_RespawnLocalPlayers_Hook;
            On.RoR2.SceneDirector.PopulateScene += SceneDirector_PopulateScene_Hook;
            On.RoR2.CharacterMaster.RespawnExtraLife += CharacterMaster_RespawnExtraLife_Hook;
            On.RoR2.Run.OnDisable += Run_OnDisable_Hook;
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage_Hook;
            On.RoR2.MapZone.TryZoneStart += MapZone_TryZoneStart_Hook;
            On.RoR2.LocalNavigator.Update += LocalNavigator_Update_Hook;
            On.RoR2.CharacterMaster.Respawn_Vector3_Quaternion_bool += CharacterMaster_Respawn_Vector3_Quaternion_bool_Hook;
            On.RoR2.Navigation.NodeGraph.Awake += NodeGraph_Awake_Hook;
            On.RoR2.GenericSkill.CanExecute += GenericSkill_CanExecute_Hook;
            On.RoR2.GenericSkill.IsReady += GenericSkill_IsReady_Hook;
            On.RoR2.EquipmentSlot.ExecuteIfReady += EquipmentSlot_ExecuteIfReady_Hook;
            On.RoR2.UI.CharacterSelectController.OnEnable += CharacterSelectController_OnEnable_Hook;
            On.RoR2.UI.CharacterSelectController.OnDisable += CharacterSelectController_OnDisable_Hook;
            On.RoR2.Stats.StatManager.ProcessGoldEvents += StatManager_ProcessGoldEvents_Hook;
            On.RoR2.Stats.StatManager.OnGoldCollected += StatManager_OnGoldCollected_Hook;
            On.RoR2.CharacterBody.GetVisibilityLevel_TeamIndex += CharacterBody_GetVisibilityLevel_TeamIndex_Hook;
            On.RoR2.MasterSummon.Perform += MasterSummon_Perform_Hook;
            On.RoR2.TeamComponent.SetupIndicator += TeamComponent_SetupIndicator_Hook;
            On.RoR2.UI.HUDBossHealthBarController.Update += HUDBossHealthBarController_Update_Hook;
            On.RoR2.UI.HUDBossHealthBarController.LateUpdate += HUDBossHealthBarController_LateUpdate_Hook;
            On.RoR2.BullseyeSearch.RefreshCandidates += BullseyeSearch_RefreshCandidates_Hook;
            On.RoR2.Run.BuildDropTable += Run_BuildDropTable_Hook;
            On.RoR2.RadialForce.SearchForTargets += RadialForce_SearchForTargets_Hook;
            On.RoR2.UI.ObjectivePanelController.AddObjectiveTracker += ObjectivePanelController_AddObjectiveTracker_Hook;
            On.RoR2.UI.ScoreboardController.Rebuild += ScoreboardController_Rebuild_Hook;
            On.RoR2.CharacterBody.Start += CharacterBody_Start_Hook;
            On.RoR2.UI.AllyCardManager.Update += AllyCardManager_Update_Hook;
            On.RoR2.UI.CombatHealthBarViewer.HandleDamage += CombatHealthBarViewer_HandleDamage_Hook;
            On.RoR2.UI.CombatHealthBarViewer.Update += CombatHealthBarViewer_Update_Hook;
            On.RoR2.UI.BuffIcon.UpdateIcon += BuffIcon_UpdateIcon_Hook;
            On.RoR2.GenericSkill.RunRecharge_float += GenericSkill_RunRecharge_Hook;
            On.RoR2.Items.MushroomBodyBehavior.FixedUpdate += MushroomBodyBehavior_FixedUpdate_Hook;
            On.RoR2.Orbs.DevilOrb.Begin += DevilOrb_Begin_Hook;
            On.RoR2.Orbs.LightningOrb.Begin += LightningOrb_Begin_Hook;
            On.RoR2.DeployableMinionSpawner.FixedUpdate += DeployableMinionSpawner_FixedUpdate_Hook;
            On.RoR2.UI.MainMenu.BaseMainMenuScreen.OnEnter += BaseMainMenuScreen_OnEnter_Hook;
            On.RoR2.PlayerCharacterMasterController.Init += PlayerCharacterMasterController_Init_Hook;
            On.RoR2.CharacterDirection.Simulate += CharacterDirection_Simulate_Hook;
            On.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats_Hook;
            On.EntityStates.AI.Walker.Combat.UpdateAI += Combat_UpdateAI_Hook;
            On.RoR2.Run.RecalculateDifficultyCoefficentInternal += Run_RecalculateDifficultyCoefficentInternal_Hook;
            On.RoR2.HuntressTracker.SearchForTarget += HuntressTracker_SearchForTarget_Hook;
            IL.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats_DuelHealth_ILHook;
            IL.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats_DuelShield_ILHook;
            On.RoR2.Skills.SkillDef.CanExecute += SkillDef_CanExecute_Hook;
            On.RoR2.PlayerCharacterMasterController.Update += PlayerCharacterMasterController_Update_Hook;
            On.RoR2.PlayerCharacterMasterController.FixedUpdate += PlayerCharacterMasterController_FixedUpdate_Hook;
            On.RoR2.SetStateOnHurt.SetStunInternal += SetStateOnHurt_SetStunInternal_Hook;
            On.RoR2.SetStateOnHurt.SetShockInternal += SetStateOnHurt_SetShockInternal_Hook;
            On.RoR2.CaptainSupplyDropController.FixedUpdate += CaptainSupplyDropController_FixedUpdate_Hook;
            On.RoR2.CharacterMaster.OnBodyDeath += CharacterMaster_OnBodyDeathHook;
            On.EntityStates.Bandit2.StealthMode.FireSmokebomb += StealthMode_FireSmokebomb_Hook;
            On.EntityStates.VagrantNovaItem.DetonateState.OnEnter += DetonateState_OnEnter_Hook;
            On.EntityStates.Treebot.Weapon.FireMortar2.OnEnter += FireMortar2_OnEnter_Hook;
            On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.OnEnter += FirePlantSonicBoom_OnEnter_Hook;
            On.EntityStates.Treebot.Weapon.AimMortar2.OnEnter += AimMortar2_OnEnter_Hook;
            On.EntityStates.Treebot.Weapon.AimFlower.OnProjectileFiredLocal += AimFlower_OnProjectileFiredLocal_Hook;
            On.EntityStates.Loader.LoaderMeleeAttack.OnMeleeHitAuthority += LoaderMeleeAttack_OnMeleeHitAuthority_Hook;
            On.RoR2.SeekerController.UnlockGateEffects += SeekerController_UnlockGateEffects_hook;
            On.RoR2.SojournVehicle.Start += SojournVehicle_Start_Hook;
            On.RoR2.VoidSurvivorController.AddCorruption += VoidSurvivorController_AddCorruption_Hook;
            On.EntityStates.VoidSurvivor.Weapon.CrushBase.OnEnter += CrushBase_OnEnter_Hook;
            On.RoR2.BlastAttack.HandleHits += BlastAttack_HandleHits;

            // These delegates belong to the utility plugin: the first adds the mode's components
            // to every spawned body, and the others let four UI classes add their elements to the
            // HUD when it is built.
            NS_KingModUtilities.MainPlugin.s_delegate_ForceAddComponents += AddGameModeComponents;
            NS_KingModUtilities.UIManager.s_delegate_AddAdditionalHUDUIElements += UI_LobbyShop.AddUIElement_Hook;
            NS_KingModUtilities.UIManager.s_delegate_AddAdditionalHUDUIElements += UI_GameModeHUD.AddUIElement_Hook;
            NS_KingModUtilities.UIManager.s_delegate_AddAdditionalHUDUIElements += UI_Betting.AddUIElement_Hook;
            NS_KingModUtilities.UIManager.s_delegate_AddAdditionalHUDUIElements += UI_TraitSelection.AddUIElement_Hook;
        }

        /// <summary>
        /// During duels, any positive self-heal fraction on the crush state is replaced by 0.1
        /// before the state starts, so a value of 0.25 becomes 0.1. Because the change is on the
        /// state instance, only this use of the state is affected.
        /// </summary>
        void CrushBase_OnEnter_Hook(On.EntityStates.VoidSurvivor.Weapon.CrushBase.orig_OnEnter orig, EntityStates.VoidSurvivor.Weapon.CrushBase self)
        {
            if(!s_GAME_MODE_ACTIVE)
            {
                orig(self);
                return;
            }
            if(!NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
            {
                orig(self);
                return;
            }
            if(self.selfHealFraction > 0f)
            {
                self.selfHealFraction = 0.1f;
            }
            orig(self);
        }

        /// <summary>
        /// Corruption is dropped completely for bodies in the waiting area, so the meter cannot be
        /// built up while players wait between rounds.
        /// </summary>
        void VoidSurvivorController_AddCorruption_Hook(On.RoR2.VoidSurvivorController.orig_AddCorruption orig, RoR2.VoidSurvivorController self, float amount)
        {
            if (!s_GAME_MODE_ACTIVE)
            {
                orig(self, amount);
                return;
            }
            if(IsInWaitingArea(self.characterBody.gameObject))
            {
                return;
            }
            orig(self, amount);
        }

        /// <summary>
        /// Runs after the vehicle has set itself up, then replaces its private health pool. The
        /// base value is baseMaxHealth plus levelMaxHealth for each level above 1, capped at the
        /// body's current maxHealth, then multiplied by 20. For example, base 110, growth 33 and
        /// level 3 give 176, which becomes 3520. UpdateBlastRadius is then called so the radius
        /// follows the new pool.
        /// </summary>
        void SojournVehicle_Start_Hook(On.RoR2.SojournVehicle.orig_Start orig, RoR2.SojournVehicle self)
        {   
            orig(self);
            if(!s_GAME_MODE_ACTIVE)
            {
                return;
            }
            if (!NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
            {
                return;
            }
            CharacterBody characterBody = R2API.Utils.Reflection.GetFieldValue<CharacterBody>(self, "characterBody");
            float totalHealth = R2API.Utils.Reflection.GetFieldValue<float>(self, "totalHealth");
            totalHealth = characterBody.baseMaxHealth + characterBody.levelMaxHealth * ((int)characterBody.level - 1);
            if(totalHealth > characterBody.maxHealth)
            {
                totalHealth = characterBody.maxHealth;
            }
            totalHealth *= PLAYER_DUEL_HEALTH_MULT;
            R2API.Utils.Reflection.SetFieldValue<float>(self, "totalHealth", totalHealth);
            R2API.Utils.Reflection.InvokeMethod(self, "UpdateBlastRadius");
        }

        /// <summary>
        /// With the mode active, clients return at once and the server never calls orig; this
        /// handler grants the gate buffs and sends the pedal RPC itself. Seeker's own self-revive
        /// is turned off, and each call adds at most one ChakraBuff stack, and only while the stack
        /// count is below the gate number.
        /// </summary>
        void SeekerController_UnlockGateEffects_hook(On.RoR2.SeekerController.orig_UnlockGateEffects orig, RoR2.SeekerController self, byte chakraGate)
        {
            if (!s_GAME_MODE_ACTIVE)
            {
                orig(self, chakraGate);
                return;
            }
            if (!NetworkServer.active)
            {
                return;
            }
            CharacterBody characterBody = R2API.Utils.Reflection.GetFieldValue<CharacterBody>(self, "characterBody");
            characterBody.master.seekerSelfRevive = false;
            if (chakraGate < 7)
            {
                if(characterBody.GetBuffCount(DLC2Content.Buffs.ChakraBuff.buffIndex) < chakraGate)
                {
                    characterBody.AddBuff(DLC2Content.Buffs.ChakraBuff.buffIndex);
                }
            }
            else
            {
                if (characterBody.GetBuffCount(DLC2Content.Buffs.ChakraBuff.buffIndex) < chakraGate)
                {
                    characterBody.AddBuff(DLC2Content.Buffs.ChakraBuff.buffIndex);
                }
            }
            // From gate 7 on, the server grants one ExtraLife per life, and at most lifeCount in
            // total per master. With lifeCount 2, the first and second lives that reach gate 7
            // each add an ExtraLife, and the third adds nothing. The per-life flag is cleared
            // again in CharacterMaster_OnBodyDeathHook.
            if (chakraGate >= 7)
            {
                SeekerData seekerData = new SeekerData();
                seekerData.BonusLivesGained = 0;
                seekerData.AlreadyGainedExtraLifeThisLifecyle = false;
                // TryAdd stores the default entry only when the master has none yet. SeekerData is
                // a struct, so the entry is then read back as a copy and must be written back to
                // the map after any change.
                s_seekerData.TryAdd(characterBody.master, seekerData);
                seekerData = s_seekerData[characterBody.master];
                if (!seekerData.AlreadyGainedExtraLifeThisLifecyle)
                {
                    seekerData.AlreadyGainedExtraLifeThisLifecyle = true;
                    if (seekerData.BonusLivesGained < AccessCurrentKombatArenaInstance().GetKombatArenaRules().lifeCount)
                    {
                        Inventory inventory = characterBody.inventory;
                        if (inventory == null)
                        {
                            inventory = characterBody.master.inventory;
                        }
                        inventory.GiveItem(RoR2Content.Items.ExtraLife, 1);
                        seekerData.BonusLivesGained += 1;
                        s_seekerData[characterBody.master] = seekerData;
                    }
                }
                NS_KingModUtilities.MainPlugin.DebugLog(string.Format("Seeker Data Updated for {0}: BonusLivesGained={1} | AlreadyGainedExtraLifeThisLifecyle={2}", characterBody.master.name, s_seekerData[characterBody.master].BonusLivesGained, s_seekerData[characterBody.master].AlreadyGainedExtraLifeThisLifecyle));

                // Revitalize is requested on every call at gate 7 or above, whether or not a life
                // was granted.
                characterBody.master.seekerRevitalize = true;
                characterBody.master.GetBody().AddBuff(DLC2Content.Buffs.RevitalizeBuff.buffIndex);
            }
            self.CallRpcSetPedalsValue(chakraGate);
        }


        /// <summary>
        /// Climbs straight up in 2-unit steps until a sphere of radius 2 touches no collider that
        /// carries a CharacterBody. For example, if a body stands at the start point and another
        /// sits 2 units above it, the result is 4 units up. Colliders without a CharacterBody, such
        /// as terrain, never stop the search.
        /// </summary>
        public static Vector3 FindAvailablePosition(Vector3 startingPosition)
        {
            float tryRadius = 2f;
            Vector3 checkPosition = startingPosition;
            bool searching = true;
            while(searching)
            {
                searching = Physics.OverlapSphere(checkPosition, tryRadius).Where(x => x.gameObject.GetComponent<CharacterBody>() != null).ToArray().Length > 0;
                if(searching)
                {
                    checkPosition.y += tryRadius;
                }
            }
            return checkPosition;
        }

        /// <summary>
        /// In the mode, clients get null and no body. Monster-team masters and minions use the
        /// game's respawn. Every other master has its body destroyed and a new one spawned at the
        /// first free spot above footPosition, so wasRevivedMidStage is not passed on for them.
        /// </summary>
        CharacterBody CharacterMaster_Respawn_Vector3_Quaternion_bool_Hook(On.RoR2.CharacterMaster.orig_Respawn_Vector3_Quaternion_bool orig, CharacterMaster self, Vector3 footPosition, Quaternion rotation, bool wasRevivedMidStage)
        {
            if (!s_GAME_MODE_ACTIVE)
            {
                return orig(self, footPosition, rotation, wasRevivedMidStage);
            }

            if(!NetworkServer.active)
            {
                return null;
            }

            if(self.teamIndex == TeamIndex.Monster)
            {
                return orig(self, footPosition, rotation, wasRevivedMidStage);
            }
            
            if(NS_KingModUtilities.MainPlugin.IsMinion(self))
            {
                return orig(self, footPosition, rotation, wasRevivedMidStage);
            }
            NS_KingModUtilities.MainPlugin.DebugWarning("CharacterMaster_Respawn_Vector3_Quaternion_bool_Hook(): " + self.bodyPrefab.name);
            self.DestroyBody();
            if (self.bodyPrefab != null)
            {
                CharacterBody prefabCharacterBody = self.bodyPrefab.GetComponent<CharacterBody>();
                if (prefabCharacterBody != null)
                {
                    // Building this log text calls GetWaitingAreaSpawnPosition, which also adds
                    // the master to s_characterMasters if it is not there yet.
                    NS_KingModUtilities.MainPlugin.DebugLog(string.Format("Spawning {0} At footPosition={1} | waitingAreaPos={2}", prefabCharacterBody.name, footPosition, GetWaitingAreaSpawnPosition(self)));
                    Vector3 forcedPosition = FindAvailablePosition(footPosition);

                    NS_KingModUtilities.MainPlugin.DebugLog(string.Format("{0}: {1} => finalSpawnPosition={2}", "CharacterMaster_Respawn_Vector3_Quaternion_bool_Hook", self.bodyPrefab.name, forcedPosition));
                    return self.SpawnBody(forcedPosition, rotation);
                }
                Debug.LogErrorFormat("Trying to respawn as object {0} who has no Character Body!", new object[] { self.bodyPrefab });
            }
            else
            {
                Debug.LogErrorFormat("CharacterMaster.Respawn failed. {0} does not have a valid body prefab assigned.", new object[] { base.gameObject.name });
            }
            return null;
        }

        /// <summary>
        /// Blasts whose inflictor name contains the railgun mine clone name are sent with no
        /// attacker or inflictor, so their hits are not credited to any body.
        /// </summary>
        void BlastAttack_HandleHits(On.RoR2.BlastAttack.orig_HandleHits orig, RoR2.BlastAttack self, RoR2.BlastAttack.HitPoint[] hitPoints)
        {
            if (s_GAME_MODE_ACTIVE && self.inflictor != null && self.inflictor.name.Contains("RailgunnerMine(Clone)"))
            {
                self.attacker = null;
                self.inflictor = null;
            }
            orig(self, hitPoints);
        }
        /// <summary>
        /// The usual pattern for these hooks: the game keeps this coefficient in a static field
        /// shared by every attack, so it is scaled just for the call to orig and then put back,
        /// leaving the stored value the same for the next use. Here the barrier per hit is halved.
        /// </summary>
        void LoaderMeleeAttack_OnMeleeHitAuthority_Hook(On.EntityStates.Loader.LoaderMeleeAttack.orig_OnMeleeHitAuthority orig, EntityStates.Loader.LoaderMeleeAttack self)
        {
            float lastBarrierPerHit = EntityStates.Loader.LoaderMeleeAttack.barrierPercentagePerHit;
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Loader.LoaderMeleeAttack.barrierPercentagePerHit *= 0.5f;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Loader.LoaderMeleeAttack.barrierPercentagePerHit = lastBarrierPerHit;
            }
        }

        /// <summary>
        /// Uses the same scale-call-restore pattern on the static health cost, halving it through
        /// REX_HEALTH_COST_MULT.
        /// </summary>
        void AimFlower_OnProjectileFiredLocal_Hook(On.EntityStates.Treebot.Weapon.AimFlower.orig_OnProjectileFiredLocal orig, EntityStates.Treebot.Weapon.AimFlower self)
        {
            float lastHealthCost = EntityStates.Treebot.Weapon.AimFlower.healthCostFraction;
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Treebot.Weapon.AimFlower.healthCostFraction *= REX_HEALTH_COST_MULT;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Treebot.Weapon.AimFlower.healthCostFraction = lastHealthCost;
            }
        }
        /// <summary>
        /// Unlike the other cost hooks, this cost lives on the state instance, so only this aim
        /// state is scaled and restored.
        /// </summary>
        void AimMortar2_OnEnter_Hook(On.EntityStates.Treebot.Weapon.AimMortar2.orig_OnEnter orig, EntityStates.Treebot.Weapon.AimMortar2 self)
        {
            float lastHealthCost = self.healthCostFraction;
            if (s_GAME_MODE_ACTIVE)
            {
                self.healthCostFraction *= REX_HEALTH_COST_MULT;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                self.healthCostFraction = lastHealthCost;
            }
        }

        void FirePlantSonicBoom_OnEnter_Hook(On.EntityStates.Treebot.Weapon.FirePlantSonicBoom.orig_OnEnter orig, EntityStates.Treebot.Weapon.FirePlantSonicBoom self)
        {
            float lastHealthCost = EntityStates.Treebot.Weapon.FirePlantSonicBoom.healthCostFraction;
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Treebot.Weapon.FirePlantSonicBoom.healthCostFraction *= REX_HEALTH_COST_MULT;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Treebot.Weapon.FirePlantSonicBoom.healthCostFraction = lastHealthCost;
            }
        }

        void FireMortar2_OnEnter_Hook(On.EntityStates.Treebot.Weapon.FireMortar2.orig_OnEnter orig, EntityStates.Treebot.Weapon.FireMortar2 self)
        {
            float lastHealthCost = EntityStates.Treebot.Weapon.FireMortar2.healthCostFraction;
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Treebot.Weapon.FireMortar2.healthCostFraction *= REX_HEALTH_COST_MULT;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Treebot.Weapon.FireMortar2.healthCostFraction = lastHealthCost;
            }
        }

        /// <summary>
        /// Halves the nova item's static blast damage coefficient for this one detonation.
        /// </summary>
        void DetonateState_OnEnter_Hook(On.EntityStates.VagrantNovaItem.DetonateState.orig_OnEnter orig, EntityStates.VagrantNovaItem.DetonateState self)
        {
            float lastBlastDamageCoefficient = EntityStates.VagrantNovaItem.DetonateState.blastDamageCoefficient;
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.VagrantNovaItem.DetonateState.blastDamageCoefficient *= 0.5f;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.VagrantNovaItem.DetonateState.blastDamageCoefficient = lastBlastDamageCoefficient;
            }
        }


        /// <summary>
        /// Prefers the live body's inventory and falls back to the master's own. It returns null
        /// only when the master is null or neither inventory exists.
        /// </summary>
        public static Inventory GetBestInventory(CharacterMaster characterMaster)
        {
            if (characterMaster != null)
            {
                if (characterMaster.GetBody() != null && characterMaster.GetBody().inventory != null)
                {
                    return characterMaster.GetBody().inventory;
                }
                else if (characterMaster.inventory != null)
                {
                    return characterMaster.inventory;
                }
            }
            return null;
        }


        /// <summary>
        /// Cuts the smoke bomb's static blast coefficient to a quarter for this one call.
        /// </summary>
        void StealthMode_FireSmokebomb_Hook(On.EntityStates.Bandit2.StealthMode.orig_FireSmokebomb orig, EntityStates.Bandit2.StealthMode self)
        {
            float lastBlastDamage = EntityStates.Bandit2.StealthMode.blastAttackDamageCoefficient;
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Bandit2.StealthMode.blastAttackDamageCoefficient *= 0.25f;
            }
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                EntityStates.Bandit2.StealthMode.blastAttackDamageCoefficient = lastBlastDamage;
            }
        }

        /// <summary>
        /// Handles arena participants on the two player teams before the game's death handling
        /// runs. In a peace round, an ExtraLife is added first, so the death does not cost the
        /// player a life. A Seeker death clears the per-life bonus flag, which lets a later gate 7
        /// grant another life, and resets the chakra gate to 0.
        /// </summary>
        void CharacterMaster_OnBodyDeathHook(On.RoR2.CharacterMaster.orig_OnBodyDeath orig, CharacterMaster self, CharacterBody body)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (body != null && body.master != null)
                {
                    if(body.teamComponent.teamIndex == CHARACTER_TEAM_INDEX || body.teamComponent.teamIndex == CHARACTER_TEAM2_INDEX)
                    {
                        if (NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.FindParticipantDataIndex(body.master) != -1)
                        {
                            if (NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsInPeaceRound())
                            {
                                Inventory inventory = body.inventory;
                                if (inventory == null)
                                {
                                    inventory = body.master.inventory;
                                }
                                inventory.GiveItem(RoR2Content.Items.ExtraLife, 1); // Give back extra Life for dying at peace stage
                            }
                            if (body.baseNameToken == DLC2Content.Survivors.Seeker.displayNameToken)
                            {
                                SeekerData seekerData = new SeekerData();
                                seekerData.BonusLivesGained = 0;
                                seekerData.AlreadyGainedExtraLifeThisLifecyle = false;
                                s_seekerData.TryAdd(body.master, seekerData);
                                seekerData = s_seekerData[body.master];
                                seekerData.AlreadyGainedExtraLifeThisLifecyle = false;
                                s_seekerData[body.master] = seekerData;
                                body.master.seekerChakraGate = 0;
                            }
                        }
                    }
                }
            }
            orig(self, body);
        }

        /// <summary>
        /// Keeps all three supply and strike skills at one stock while the captain is in the
        /// waiting area. The stocks are set before orig runs, so they are always ready once the
        /// captain leaves.
        /// </summary>
        void CaptainSupplyDropController_FixedUpdate_Hook(On.RoR2.CaptainSupplyDropController.orig_FixedUpdate orig, CaptainSupplyDropController self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (IsInWaitingArea(self.gameObject))
                {
                    self.supplyDrop1Skill.stock = 1;
                    self.supplyDrop2Skill.stock = 1;
                    self.orbitalStrikeSkill.stock = 1;
                }
            }
            orig(self);
        }

        /// <summary>
        /// The server adds the timed buff directly. A client sends a command carrying the buff
        /// index, which is why the buff has to be in the content catalog.
        /// </summary>
        void AddPvpStun(CharacterBody characterBody, float duration)
        {
            if (characterBody != null)
            {
                if (NetworkServer.active)
                {
                    characterBody.AddTimedBuff(s_pvpStunBuffDef, duration);
                }
                else
                {
                    characterBody.CallCmdAddTimedBuff(s_pvpStunBuffDef.buffIndex, duration);
                }
            }
        }

        /// <summary>
        /// During duels, a shock does not change the target's state; the target gets the PvP stun
        /// buff for the same duration instead, and orig is skipped. Outside duels the game's shock
        /// runs as normal.
        /// </summary>
        void SetStateOnHurt_SetShockInternal_Hook(On.RoR2.SetStateOnHurt.orig_SetShockInternal orig, RoR2.SetStateOnHurt self, float duration)
        {
            if (s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
            {
                if (self.targetStateMachine)
                {
                    AddPvpStun(self.targetStateMachine.commonComponents.characterBody, duration);
                }
            }
            else
            {
                orig(self, duration);
            }
        }



        /// <summary>
        /// Stuns are swapped for the PvP stun buff the same way as shocks, so duel stuns block
        /// skills and player movement without forcing a stunned state.
        /// </summary>
        void SetStateOnHurt_SetStunInternal_Hook(On.RoR2.SetStateOnHurt.orig_SetStunInternal orig, RoR2.SetStateOnHurt self, float duration)
        {
            if (s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
            {
                if (self.targetStateMachine)
                {
                    AddPvpStun(self.targetStateMachine.commonComponents.characterBody, duration);
                }
            }
            else
            {
                orig(self, duration);
            }
        }

        /// <summary>
        /// Stops any skill from executing while its body carries the PvP stun buff; without the
        /// buff the game's own check decides.
        /// </summary>
        bool SkillDef_CanExecute_Hook(On.RoR2.Skills.SkillDef.orig_CanExecute orig, RoR2.Skills.SkillDef self, RoR2.GenericSkill skillSlot)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (skillSlot.characterBody != null)
                {
                    if (skillSlot.characterBody.HasBuff(s_pvpStunBuffDef))
                    {
                        return false;
                    }
                }
            }
            return orig(self, skillSlot);
        }

        /// <summary>
        /// While stunned, movement input is zeroed and orig is skipped, so this tick does not
        /// process the controller's input.
        /// </summary>
        void PlayerCharacterMasterController_FixedUpdate_Hook(On.RoR2.PlayerCharacterMasterController.orig_FixedUpdate orig, RoR2.PlayerCharacterMasterController self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                CharacterBody characterBody = R2API.Utils.Reflection.GetFieldValue<CharacterBody>(self, "body");
                if (characterBody != null)
                {
                    if (characterBody.HasBuff(s_pvpStunBuffDef))
                    {
                        characterBody.inputBank.moveVector = Vector3.zero;
                        return;
                    }
                }
            }
            orig(self);
        }



        /// <summary>
        /// Applies the same stun block in Update as the FixedUpdate hook does, so input gathered in
        /// either loop is dropped while the buff is active.
        /// </summary>
        void PlayerCharacterMasterController_Update_Hook(On.RoR2.PlayerCharacterMasterController.orig_Update orig, RoR2.PlayerCharacterMasterController self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                CharacterBody characterBody = R2API.Utils.Reflection.GetFieldValue<CharacterBody>(self, "body");
                if (characterBody != null)
                {
                    if (characterBody.HasBuff(s_pvpStunBuffDef))
                    {
                        characterBody.inputBank.moveVector = Vector3.zero;
                        return;
                    }
                }
            }
            orig(self);
        }

        /// <summary>
        /// Walks through the whole method and keeps the position just after the last call to
        /// set_maxHealth, so the inserted code sees the final maximum. If there is no such call, it
        /// throws, and the hook cannot be applied.
        /// </summary>
        void CharacterBody_RecalculateStats_DuelHealth_ILHook(ILContext il)
        {
            var c = new ILCursor(il);

            int targetHealthIndex = -1;
            while (c.TryGotoNext(MoveType.After,
                x => x.MatchCallOrCallvirt<CharacterBody>("set_maxHealth"))
            )
            {
                targetHealthIndex = c.Index;
            }
            if (targetHealthIndex < 0)
            {
                throw new InvalidOperationException("CharacterBody_RecalculateStats_DuelHealth_ILHook failed to find set_maxHealth");
            }

            c.Index = targetHealthIndex;
            // Ldarg_0 pushes the CharacterBody being recalculated, and the emitted delegate takes
            // it off the stack again, so the method's own stack stays balanced.
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Action<CharacterBody>>(characterBody =>
            {
                if (s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
                {
                    if (characterBody != null && characterBody.master != null)
                    {
                        if (characterBody.teamComponent.teamIndex == CHARACTER_TEAM_INDEX || characterBody.teamComponent.teamIndex == CHARACTER_TEAM2_INDEX)
                        {
                            // Only during duels, and only for bodies with a master on the two
                            // participant teams. For example, a survivor with 110 max health gets
                            // 2200, and a minion with 100 gets 300.
                            float healthMult = 1.0f;
                            if (NS_KingModUtilities.MainPlugin.IsMinion(characterBody.master))
                            {
                                healthMult = PLAYER_MINION_HEALTH_MULT;
                            }
                            else
                            {
                                healthMult = PLAYER_DUEL_HEALTH_MULT;
                            }
                            R2API.Utils.Reflection.SetPropertyValue<float>(characterBody, "maxHealth", characterBody.maxHealth * healthMult);
                        }
                    }
                }
            });
        }



        /// <summary>
        /// The cursor is moved back one instruction and that instruction is removed. Its place is
        /// taken by a delegate that takes the body and a float, the same pair a property setter
        /// uses, and that always writes maxShield itself, so the removed instruction must be the
        /// set_maxShield call.
        /// </summary>
        void CharacterBody_RecalculateStats_DuelShield_ILHook(ILContext il)
        {
            var c = NS_KingModUtilities.MainPlugin.CreateILHook(il,
                x => x.MatchCallOrCallvirt<CharacterBody>("set_maxShield"),
                x => x.MatchLdarg(0));
            c.Index -= 1; // Rearrange position of illhook back one step, so can edit the value before the call happens

            c.Remove();
            c.EmitDelegate<Action<CharacterBody, float>>((characterBody, originalMaxShield) => {
                float newMaxShield = originalMaxShield;
                if (s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
                {
                    if (characterBody != null && characterBody.master != null)
                    {
                        if (characterBody.teamComponent.teamIndex == CHARACTER_TEAM_INDEX || characterBody.teamComponent.teamIndex == CHARACTER_TEAM2_INDEX)
                        {

                            // Shields are scaled only for bodies holding ShieldOnly, whose health
                            // is all shield, so they get the same duel increase as everyone else's
                            // health. For example, 100 shield becomes 2000 for a survivor or 300
                            // for a minion. Everyone else keeps the original value unchanged.
                            if (GetBestInventory(characterBody.master).GetItemCount(RoR2Content.Items.ShieldOnly) > 0)
                            {
                                if(!NS_KingModUtilities.MainPlugin.IsMinion(characterBody.master))
                                {
                                    newMaxShield *= PLAYER_DUEL_HEALTH_MULT;
                                }
                                else
                                {
                                    newMaxShield *= PLAYER_MINION_HEALTH_MULT;
                                }
                            }
                        }
                    }
                }
                if (characterBody != null)
                {
                    R2API.Utils.Reflection.SetPropertyValue<float>(characterBody, "maxShield", newMaxShield);
                }
            });
        }

        /// <summary>
        /// After the game picks a target, the target is dropped again if it is invisible or cloaked
        /// to the tracking body, so the lock-on cannot find hidden opponents.
        /// </summary>
        void HuntressTracker_SearchForTarget_Hook(On.RoR2.HuntressTracker.orig_SearchForTarget orig, RoR2.HuntressTracker self, Ray aimRay)
        {
            orig(self, aimRay);
            if (s_GAME_MODE_ACTIVE)
            {
                if (self.GetTrackingTarget() != null)
                {
                    CharacterBody bodyTarget = self.GetTrackingTarget().healthComponent.body;
                    if (bodyTarget != null)
                    {
                        VisibilityLevel visibility = bodyTarget.GetVisibilityLevel(self.GetComponent<CharacterBody>());
                        if (visibility == VisibilityLevel.Invisible || visibility == VisibilityLevel.Cloaked)
                        {
                            R2API.Utils.Reflection.SetFieldValue<RoR2.HurtBox>(self, "trackingTarget", null); // Untarget
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces difficulty scaling in the mode. Both coefficients are fixed at 1.0, and the
        /// ambient level follows the Player team level. The setters and the level-up event run only
        /// when that level changes, so the event fires once per team level-up and not on every
        /// recalculation.
        /// </summary>
        void Run_RecalculateDifficultyCoefficentInternal_Hook(On.RoR2.Run.orig_RecalculateDifficultyCoefficentInternal orig, RoR2.Run self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                self.compensatedDifficultyCoefficient = 1.0f;
                self.difficultyCoefficient = 1.0f;
                float ambientLevel = TeamManager.instance.GetTeamLevel(CHARACTER_TEAM_INDEX);
                if (self.ambientLevel != ambientLevel)
                {
                    R2API.Utils.Reflection.SetPropertyValue<float>(self, "ambientLevel", ambientLevel);
                    R2API.Utils.Reflection.SetPropertyValue<int>(self, "ambientLevelFloor", (int)ambientLevel);
                    R2API.Utils.Reflection.InvokeMethod(self, "OnAmbientLevelUp");
                }
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// In farming rounds the current skill driver is told to ignore the node graph. This
        /// matters because NodeGraph_Awake_Hook empties every node graph in the mode.
        /// </summary>
        void Combat_UpdateAI_Hook(On.EntityStates.AI.Walker.Combat.orig_UpdateAI orig, EntityStates.AI.Walker.Combat self, float deltaTime)
        {
            if (s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance != null && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsFarming())
            {
                AISkillDriver dominantSkillDriver = R2API.Utils.Reflection.GetFieldValue<AISkillDriver>(self, "dominantSkillDriver");
                if (dominantSkillDriver != null)
                {
                    dominantSkillDriver.ignoreNodeGraph = true;
                }
            }
            orig(self, deltaTime);
        }

        /// <summary>
        /// Runs after the game's full stat pass during duels, scaling the final damage of every
        /// body by PLAYER_DUEL_DAMAGE_MULT; at its value of 1.0 damage is unchanged.
        /// </summary>
        void CharacterBody_RecalculateStats_Hook(On.RoR2.CharacterBody.orig_RecalculateStats orig, RoR2.CharacterBody self)
        {
            orig(self);
            if (s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance != null && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsDueling())
            {
                // Make sure stats between players dueling are as close as possible the same
                R2API.Utils.Reflection.SetPropertyValue<float>(self, "damage", self.damage * PLAYER_DUEL_DAMAGE_MULT);
            }
        }

        /// <summary>
        /// During a duel intro, each duelist's move vector points at its opponent, and the
        /// simulation step is made 100 times longer, so the body turns to face the opponent almost
        /// at once.
        /// </summary>
        void CharacterDirection_Simulate_Hook(On.RoR2.CharacterDirection.orig_Simulate orig, CharacterDirection self, float deltaTime)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                CharacterBody characterBody = self.GetComponent<CharacterBody>();
                CharacterMaster characterMaster = characterBody.master;
                if(characterMaster != null && characterBody != null)
                {
                    NetworkedGameModeData networkedGameModeData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
                    if (networkedGameModeData.IsDueling() && networkedGameModeData.IsCharacterDueling(characterMaster) && networkedGameModeData.IsIntroDuelActive())
                    {
                        CharacterMaster otherMaster = networkedGameModeData.AccessOtherCharacterDueling(characterMaster).GetCharacterMaster();
                        if (otherMaster != null && otherMaster.GetBody() != null)
                        {
                            CharacterBody otherBody = otherMaster.GetBody();
                            self.moveVector = (otherBody.transform.position - characterBody.transform.position).normalized;
                            deltaTime *= 100f;
                        }
                    }
                }
            }
            orig(self, deltaTime);
        }

        /// <summary>
        /// Skipped in the mode, so the game's static setup for player controllers does not run.
        /// </summary>
        void PlayerCharacterMasterController_Init_Hook(On.RoR2.PlayerCharacterMasterController.orig_Init orig)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig();
        }

        /// <summary>
        /// Checks the ban lists every time a main menu screen opens, after the screen itself has
        /// been set up.
        /// </summary>
        void BaseMainMenuScreen_OnEnter_Hook(On.RoR2.UI.MainMenu.BaseMainMenuScreen.orig_OnEnter orig, BaseMainMenuScreen self, MainMenuController mainMenuController)
        {
            orig(self, mainMenuController);
            Bans.ValidateAll();
        }

        /// <summary>
        /// Deployable minion spawners stop ticking while their owner is in the waiting area, so no
        /// minions appear there between rounds.
        /// </summary>
        void DeployableMinionSpawner_FixedUpdate_Hook(On.RoR2.DeployableMinionSpawner.orig_FixedUpdate orig, DeployableMinionSpawner self)
        {
            if(s_GAME_MODE_ACTIVE)
            {
                if(self.ownerMaster != null && self.ownerMaster.GetBody() != null && IsInWaitingArea(self.ownerMaster.GetBody().gameObject))
                {
                    return;
                }
            }
            orig(self);
        }

        /// <summary>
        /// The goo lightning's damage is halved after Begin has set it up, so the reduced value is
        /// the one the orb applies.
        /// </summary>
        void LightningOrb_Begin_Hook(On.RoR2.Orbs.LightningOrb.orig_Begin orig, RoR2.Orbs.LightningOrb self)
        {
            orig(self);
            if(s_GAME_MODE_ACTIVE)
            {
                if (self.lightningType == RoR2.Orbs.LightningOrb.LightningType.ClayGoo)
                {
                    self.damageValue *= 0.5f;
                }
            }
        }

        /// <summary>
        /// Every effect type except Skull has its damage divided by the duel health multiplier, so
        /// 2000 becomes 100, which keeps these orbs hitting for the same share of a duel health
        /// pool.
        /// </summary>
        void DevilOrb_Begin_Hook(On.RoR2.Orbs.DevilOrb.orig_Begin orig, RoR2.Orbs.DevilOrb self)
        {
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                if (self.effectType != RoR2.Orbs.DevilOrb.EffectType.Skull)
                {
                    self.damageValue /= PLAYER_DUEL_HEALTH_MULT;
                }
            }
        }

        /// <summary>
        /// On the server, an existing mushroom ward is destroyed, and the behaviour is skipped
        /// while the body is in the waiting area or a duel intro is running. This keeps it from
        /// coming back until the body leaves.
        /// </summary>
        void MushroomBodyBehavior_FixedUpdate_Hook(On.RoR2.Items.MushroomBodyBehavior.orig_FixedUpdate orig, RoR2.Items.MushroomBodyBehavior self)
        {
            if (s_GAME_MODE_ACTIVE && self.body != null)
            {
                if (NetworkServer.active)
                {
                    // Patch to stop mushrooms being able to heal people during the peace rounds and for hiding in the 'waiting area'
                    if (IsInWaitingArea(self.body.gameObject) || NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsIntroDuelActive())
                    {
                        GameObject mushroomWardGameObject = R2API.Utils.Reflection.GetFieldValue<GameObject>(self, "mushroomWardGameObject");
                        if (mushroomWardGameObject != null)
                        {
                            Destroy(mushroomWardGameObject);
                            R2API.Utils.Reflection.SetFieldValue<GameObject>(self, "mushroomWardGameObject", null);
                        }
                        return;
                    }
                }
            }
            orig(self);
        }

        /// <summary>
        /// In the waiting area, recharge time passes 100 times faster, so a one-second tick counts
        /// as 100 seconds and cooldowns refill almost at once. Bodies with a KiHandler also get 100
        /// ki.
        /// </summary>
        void GenericSkill_RunRecharge_Hook(On.RoR2.GenericSkill.orig_RunRecharge_float orig, GenericSkill self, float dt)
        {
            if (s_GAME_MODE_ACTIVE && self.characterBody != null)
            {
                if (IsInWaitingArea(self.characterBody.gameObject))
                {
                    dt *= 100f;
                    NS_KingModUtilities.KiHandler kiHandler = self.characterBody.GetComponent<NS_KingModUtilities.KiHandler>();
                    if (kiHandler)
                    {
                        kiHandler.RefillKi(100f); // Instant ki refill in waiting area
                    }
                }
            }
            orig(self, dt);
        }

        /// <summary>
        /// Copies the trait's name and description into the tooltip and sets both texts to black.
        /// The description is the dynamic one unless the caller asks otherwise.
        /// </summary>
        public static void SetupTraitTooltip(in Trait trait, TooltipProvider tooltipProvider, bool dynamicDescription = true)
        {
            tooltipProvider.overrideTitleText = trait.GetDisplayName();
            tooltipProvider.overrideBodyText = dynamicDescription ? trait.GetDynamicDescription() : trait.GetDescription();

            tooltipProvider.titleColor = Color.black;
            tooltipProvider.bodyColor = Color.black;
        }

        /// <summary>
        /// After the icon updates, it gets a trait tooltip only when the buff belongs to the trait
        /// bank and is the local player's current trait buff. Other players' trait icons keep the
        /// normal tooltip.
        /// </summary>
        void BuffIcon_UpdateIcon_Hook(On.RoR2.UI.BuffIcon.orig_UpdateIcon orig, BuffIcon self)
        {
            orig(self);

            if(s_GAME_MODE_ACTIVE && self != null && self.buffDef != null && TraitBank.TraitBuffDefs.Contains(self.buffDef) && s_cachedLocalCharacterMaster != null)
            {
                CharacterBody characterBody = s_cachedLocalCharacterMaster.GetBody();
                if(characterBody != null)
                {
                    TraitHandler traitHandler = characterBody.GetComponent<TraitHandler>();
                    if(traitHandler != null)
                    {
                        Trait trait = traitHandler.GetCurrentTrait();
                        if(trait != null && trait.GetBuffDef() == self.buffDef)
                        {
                            SetupTraitTooltip(in trait, NS_KingModUtilities.KingUtil.SetupTooltipProvider(self.gameObject));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks each GUID from the fixed list and returns the display names of the ones currently
        /// loaded; an empty list means none are present.
        /// </summary>
        public static List<string> GetIncompatibleModsLoaded()
        {
            List<string> incompatibleModGUIDs = GenerateListOfIncompatibleModGUIDs();
            List<string> incompatibleModsLoaded = new List<string>();
            foreach (string modGUID in incompatibleModGUIDs)
            {
                if (NS_KingModUtilities.MainPlugin.IsPluginLoaded(modGUID))
                {
                    incompatibleModsLoaded.Add(NS_KingModUtilities.MainPlugin.GetPluginName(modGUID));
                }
            }
            return incompatibleModsLoaded;
        }

        /// <summary>
        /// The plugin GUIDs checked by GetIncompatibleModsLoaded.
        /// </summary>
        static List<string> GenerateListOfIncompatibleModGUIDs()
        {
            return new List<string>()
            {
                "com.rob.MonsterVariants", "com.ExampleAuthorOne.FasterBossWait", "com.Mordrog.PlayerRespawnSystem", "Rein.Sniper", "com.funkfrog_sipondo.sharesuite-r2", "com.ExampleAuthorTwo.StartInBazaar", "KosmosisDire.TeammateRevival", "com.HIFU.HIFUVariants",
            };
        }

        /// <summary>
        /// Stops the crosshair health bar for targets on either participant team, so opponents'
        /// health is not shown by pointing at them.
        /// </summary>
        void CombatHealthBarViewer_Update_Hook(On.RoR2.UI.CombatHealthBarViewer.orig_Update orig, CombatHealthBarViewer self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (self.crosshairTarget != null && self.crosshairTarget.body != null)
                {
                    TeamIndex teamIndex = self.crosshairTarget.body.teamComponent.teamIndex;
                    if(teamIndex == CHARACTER_TEAM_INDEX || teamIndex == CHARACTER_TEAM2_INDEX)
                    {
                        return;
                    }
                }
            }
            orig(self);
        }

        /// <summary>
        /// Damage to participants does not make floating health bars appear; monsters still get
        /// them.
        /// </summary>
        void CombatHealthBarViewer_HandleDamage_Hook(On.RoR2.UI.CombatHealthBarViewer.orig_HandleDamage orig, RoR2.UI.CombatHealthBarViewer self, HealthComponent victimHealthComponent, TeamIndex victimTeam)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (victimTeam == CHARACTER_TEAM_INDEX || victimTeam == CHARACTER_TEAM2_INDEX)
                {
                    return;
                }
            }
            orig(self, victimHealthComponent, victimTeam);
        }

        /// <summary>
        /// Any search whose team filter leaves out the Player team gets the Neutral team added.
        /// Searches that aim at non-players therefore also find bodies on the second participant
        /// team.
        /// </summary>
        void BullseyeSearch_RefreshCandidates_Hook(On.RoR2.BullseyeSearch.orig_RefreshCandidates orig, BullseyeSearch self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if(!self.teamMaskFilter.HasTeam(CHARACTER_TEAM_INDEX))
                {
                    self.teamMaskFilter.AddTeam(CHARACTER_TEAM2_INDEX);
                }
            }
            orig(self);
        }

        /// <summary>
        /// The ally card list is not updated in the mode.
        /// </summary>
        void AllyCardManager_Update_Hook(On.RoR2.UI.AllyCardManager.orig_Update orig, AllyCardManager self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(self);
        }
        void BaseAI_BeginSkillDriver_Hook(On.RoR2.CharacterAI.BaseAI.orig_BeginSkillDriver orig, BaseAI self, BaseAI.SkillDriverEvaluation newSkillDriverEvaluation)
        {
            orig(self, newSkillDriverEvaluation);
        }

        /// <summary>
        /// Any master without a player controller can always be watched. Bodies that do belong to
        /// players can be watched only when a NetworkUser owns the body.
        /// </summary>
        bool CanUserSpectateBody_Hack(NetworkUser viewer, CharacterBody body)
        {
            if (body != null && body.master != null && body.master.playerCharacterMasterController == null)
            {
                return true;
            }
            return (bool)RoR2.Util.LookUpBodyNetworkUser(body.gameObject);
        }

        /// <summary>
        /// The list holds every live body, followed by the bodies of AI participants. The search
        /// runs forward from the current body and wraps around. For example, with 5 entries and the
        /// current one at index 3, it checks 4, then 0 through 3. If the current body is not in the
        /// list, IndexOf gives -1 and the whole list is scanned from 0.
        /// </summary>
        UnityEngine.GameObject GetNextSpectateGameObject_Hack(NetworkUser viewer, GameObject currentGameObject)
        {
            var currentList = new List<CharacterBody>();
            currentList.AddRange(CharacterBody.readOnlyInstancesList);
            var participantDatas = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas;
            if (participantDatas != null)
            {
                foreach (ParticipantData participantData in participantDatas)
                {
                    if (participantData.isAi)
                    {
                        if (participantData.characterBodyGO != null)
                        {
                            currentList.Add(participantData.characterBodyGO.GetComponent<CharacterBody>());
                        }
                    }
                }
            }

            if(currentList.Count == 0)
            {
                return null;
            }
            CharacterBody currentBody = (bool)currentGameObject ? currentGameObject.GetComponent<CharacterBody>() : null;
            int currentIndex = !(bool)currentBody ? 0 : currentList.IndexOf(currentBody);
            for (int index = currentIndex + 1; index < currentList.Count; ++index)
            {
                if (CanUserSpectateBody_Hack(viewer, currentList[index]))
                    return currentList[index].gameObject;
            }
            for (int index = 0; index <= currentIndex; ++index)
            {
                if (CanUserSpectateBody_Hack(viewer, currentList[index]))
                    return currentList[index].gameObject;
            }
            return null;
        }
        /// <summary>
        /// Mirror of the forward search. It checks from just before the current entry down to 0,
        /// then wraps from the end back down to the current entry. With 5 entries and the current
        /// one at 3, it checks 2, 1, 0, 4 and 3.
        /// </summary>
        GameObject GetPreviousSpectateGameObject_Hack(NetworkUser viewer, GameObject currentGameObject)
        {
            var currentList = new List<CharacterBody>();
            currentList.AddRange(CharacterBody.readOnlyInstancesList);
            var participantDatas = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas;
            if (participantDatas != null)
            {
                foreach (ParticipantData participantData in participantDatas)
                {
                    if (participantData.isAi)
                    {
                        if (participantData.characterBodyGO != null)
                        {
                            currentList.Add(participantData.characterBodyGO.GetComponent<CharacterBody>());
                        }
                    }
                }
            }

            if (currentList.Count == 0)
            {
                return null;
            }
            CharacterBody currentBody = (bool)currentGameObject ? currentGameObject.GetComponent<CharacterBody>() : null;
            int currentIndex = !(bool)currentBody ? 0 : currentList.IndexOf(currentBody);
            for (int index = currentIndex - 1; index >= 0; --index)
            {
                if (CanUserSpectateBody_Hack(viewer, currentList[index]))
                    return currentList[index].gameObject;
            }
            for (int index = currentList.Count - 1; index >= currentIndex; --index)
            {
                if (CanUserSpectateBody_Hack(viewer, currentList[index]))
                    return currentList[index].gameObject;
            }
            return null;
        }

        /// <summary>
        /// Runs after the body's own Start. Non-player bodies that have a master get doppelganger
        /// mode, and the AI ones on a participant team have every base and per-level stat scaled by
        /// 1 plus the hard AI rule, but only when that is above 1. For example, a rule of 0.5 gives
        /// 1.5 times the health, damage, armor and regen.
        /// </summary>
        void CharacterBody_Start_Hook(On.RoR2.CharacterBody.orig_Start orig, RoR2.CharacterBody self)
        {
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {

                if (self != null && self.master != null)
                {
                    if (self.teamComponent != null && self.master.playerCharacterMasterController == null)
                    {
                        NS_KingModUtilities.DoppelgangerHandler doppelgangerHandler = self.gameObject.GetComponent<NS_KingModUtilities.DoppelgangerHandler>();
                        if (doppelgangerHandler != null)
                        {
                            doppelgangerHandler.SetIsDoppelganger(true);
                        }
                        if (self.teamComponent.teamIndex == CHARACTER_TEAM_INDEX || self.teamComponent.teamIndex == CHARACTER_TEAM2_INDEX)
                        {
                            float hardAIMult = 1.0f + NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.hardAIMult; // 1.0 is intended, because the mult starts at -0.5, and goes it's way to normal stats at 1f
                            if (hardAIMult > 1.0f)
                            {
                                self.baseMaxHealth *= hardAIMult;
                                self.levelMaxHealth *= hardAIMult;
                                self.baseDamage *= hardAIMult;
                                self.levelDamage *= hardAIMult;
                                self.baseArmor *= hardAIMult;
                                self.levelArmor *= hardAIMult;
                                self.baseRegen *= hardAIMult;
                                self.levelRegen *= hardAIMult;
                            }
                            NS_KingModUtilities.MainPlugin.DebugLog("Modifying Ai stats: hardAIMult = " + hardAIMult.ToString());
                        }
                    }
                }

                // Set monster stats
                if (self.teamComponent.teamIndex == TeamIndex.Monster)
                {
                    int farmingDifficulty = 0;
                    if (NetworkedGameModeManager.instance != null)
                    {
                        farmingDifficulty = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.farmingDifficulty;
                    }
                    float healthMultBonus = MONSTER_HEALTH_MULT + (farmingDifficulty * FARMING_DIFFICULTY_MULT_INTERVAL);
                    self.baseMaxHealth *= healthMultBonus;
                    self.levelMaxHealth *= healthMultBonus;
                }

                // Change ModdedCharacter Stat Balancing
                NS_KingModUtilities.NetworkHandler networkHandler = self.GetComponent<NS_KingModUtilities.NetworkHandler>();
                // Bodies flagged as the utility plugin's own characters get 0.85 times their
                // health, damage and regen and 0.7 times their armor. This stacks with the hard AI
                // factor, so an AI with a factor of 1.5 ends at 1.275 times its health.
                if (networkHandler != null)
                {
                    if (networkHandler.m_isMyModCharacter)
                    {
                        float healthBuff = 0.85f;
                        float armourBuff = 0.7f;
                        self.baseMaxHealth *= healthBuff;
                        self.levelMaxHealth *= healthBuff;
                        self.baseDamage *= healthBuff;
                        self.levelDamage *= healthBuff;
                        self.baseArmor *= armourBuff;
                        self.levelArmor *= armourBuff;
                        self.baseRegen *= healthBuff;
                        self.levelRegen *= healthBuff;
                    }
                }

                // Survivor balance changes and the duo skill lock apply to every body spawned in
                // the mode, whichever team it is on.
                StatRebalanceCharacter(self);

                NS_KingModUtilities.DuoSkillHandler duoSkillHandler = self.GetComponent<NS_KingModUtilities.DuoSkillHandler>();
                if (duoSkillHandler != null)
                {
                    duoSkillHandler.m_duoSkillAllowed = false;
                }
            }
        }

        /// <summary>
        /// The only change here is to Commando's base damage, which goes up by 16 percent, so 12
        /// becomes 13.92.
        /// </summary>
        void StatRebalanceCharacter(CharacterBody characterBody)
        {
            if(characterBody.baseNameToken == RoR2Content.Survivors.Commando.displayNameToken)
            {
                characterBody.baseDamage *= 1.16f;
            }
        }

        /// <summary>
        /// Replaces the scoreboard with one strip per participant that still has lives and a
        /// master. The game's rebuild is skipped, so eliminated players disappear from the board.
        /// The allocator is read again on every pass.
        /// </summary>
        void ScoreboardController_Rebuild_Hook(On.RoR2.UI.ScoreboardController.orig_Rebuild orig, RoR2.UI.ScoreboardController self)
        {
            if(s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance && NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas != null)
            {
                List<CharacterMaster> currentPlayerMasters = new List<CharacterMaster>();
                foreach (var participantData in NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas)
                {
                    if (!participantData.isDeadAndOutOfLives)
                    {
                        CharacterMaster characterMaster = participantData.GetCharacterMaster();
                        if (characterMaster != null)
                        {
                            currentPlayerMasters.Add(characterMaster);
                        }
                    }
                }
                int count = currentPlayerMasters.Count;
                R2API.Utils.Reflection.InvokeMethod(self, "SetStripCount", new object[] { count });
                for (int index = 0; index < count; ++index)
                {
                    UIElementAllocator<ScoreboardStrip> stripAllocator = R2API.Utils.Reflection.GetFieldValue<UIElementAllocator<ScoreboardStrip>>(self, "stripAllocator");
                    stripAllocator.elements[index].SetMaster(currentPlayerMasters[index]);
                    R2API.Utils.Reflection.SetFieldValue<UIElementAllocator<ScoreboardStrip>>(self, "stripAllocator", stripAllocator);
                }
                return;
            }
            orig(self);
        }

        /// <summary>
        /// No objective trackers are added in the mode, so the objective panel stays empty.
        /// </summary>
        void ObjectivePanelController_AddObjectiveTracker_Hook(On.RoR2.UI.ObjectivePanelController.orig_AddObjectiveTracker orig, ObjectivePanelController self, ObjectivePanelController.ObjectiveTracker objectiveTracker)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(self, objectiveTracker);
        }

        /// <summary>
        /// After the game collects targets, hurtboxes that belong to the projectile's owner are
        /// removed, so a force projectile never pushes or pulls the player who fired it.
        /// </summary>
        void RadialForce_SearchForTargets_Hook(On.RoR2.RadialForce.orig_SearchForTargets orig, RoR2.RadialForce self, List<HurtBox> dest)
        {
            orig(self, dest);
            if (s_GAME_MODE_ACTIVE)
            {
                dest.RemoveAll(x =>
                {
                    RoR2.Projectile.ProjectileController projectileController = self.GetComponent<RoR2.Projectile.ProjectileController>();
                    if (projectileController != null)
                    {
                        if (x.healthComponent.body.gameObject == projectileController.owner)
                        {
                            return true;
                        }
                    }
                    return false;
                });
            }
        }

        /// <summary>
        /// The game builds the normal drop table first, then the server removes banned items and
        /// equipment from it, using the additional ban names from Bans.
        /// </summary>
        void Run_BuildDropTable_Hook(On.RoR2.Run.orig_BuildDropTable orig, RoR2.Run self)
        {
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                if (NetworkServer.active)
                {
                    List<ItemDef> bannedItems = Bans.GetBannedItemsList(Bans.GetAdditionalBannedItemAndEquipmentNamesList());
                    List<EquipmentDef> bannedEquipments = Bans.GetBannedEquipmentList(Bans.GetAdditionalBannedItemAndEquipmentNamesList());
                    Bans.ProcessDropTableBans(self, bannedItems, bannedEquipments);
                }
            }
        }

        /// <summary>
        /// The game's boss bar logic is replaced in the mode, so the bar shows the local duelist's
        /// opponent and nothing else.
        /// </summary>
        void HUDBossHealthBarController_LateUpdate_Hook(On.RoR2.UI.HUDBossHealthBarController.orig_LateUpdate orig, RoR2.UI.HUDBossHealthBarController self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                UpdateBossHealthBar(self);
                return;
            }
            orig(self);
        }

        /// <summary>
        /// The bar is shown only while the local player is one of the current duelists. The duel
        /// index list is copied, and the local player's own position is removed from the copy,
        /// which leaves the opponent's index. For example, indexes {3, 7} with local position 1
        /// leave 3. In every other case the container is hidden.
        /// </summary>
        void UpdateBossHealthBar(RoR2.UI.HUDBossHealthBarController self)
        {
            if (self == null || self.container == null || NetworkedGameModeManager.instance == null)
            {
                return;
            }
            bool active = false;
            NetworkedGameModeData networkedGameModeData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
            if (networkedGameModeData.isBuiltAndReady && networkedGameModeData.IsDueling())
            {
                if (s_cachedLocalCharacterMaster != null)
                {
                    if (networkedGameModeData.FindParticipantDataIndex(s_cachedLocalCharacterMaster) != -1 && networkedGameModeData.IsCharacterDueling(s_cachedLocalCharacterMaster))
                    {
                        List<int> opponentIndexes = new List<int>();
                        opponentIndexes.AddRange(networkedGameModeData.participantDataDuelIndexes);
                        int characterDuelIndex = networkedGameModeData.GetCharacterDuelingIndex(s_cachedLocalCharacterMaster);
                        opponentIndexes.RemoveAt(characterDuelIndex);

                        ParticipantData opponentParticipantData = networkedGameModeData.AccessParticipantData(opponentIndexes[0]);
                        UpdateBossHealthBarData(self, in opponentParticipantData);
                        active = true;
                    }
                }
            }
            self.container.SetActive(active);
        }

        /// <summary>
        /// The bar is filled from the opponent's current health values. The delay layer is cleared,
        /// the label shows current and maximum as "n/m", and the name label shows the opponent's
        /// best master name.
        /// </summary>
        void UpdateBossHealthBarData(RoR2.UI.HUDBossHealthBarController self, in ParticipantData opponentParticipantData)
        {
            if (opponentParticipantData.GetCharacterMaster() != null && opponentParticipantData.GetCharacterMaster().GetBody() != null)
            {
                CharacterBody opponentCharacterBody = opponentParticipantData.GetCharacterMaster().GetBody();
                int healthDisplayValue = opponentCharacterBody.healthComponent.GetHealthBarValues().healthDisplayValue;
                int maxHealthDisplayValue = opponentCharacterBody.healthComponent.GetHealthBarValues().maxHealthDisplayValue;
                self.fillRectImage.fillAmount = opponentCharacterBody.healthComponent.GetHealthBarValues().healthFraction;
                self.delayRectImage.fillAmount = 0.0f;
                self.healthLabel.SetText(string.Format("{0}/{1}", healthDisplayValue, maxHealthDisplayValue), true);
                self.bossNameLabel.SetText(opponentParticipantData.GetBestMasterName(), true);
                self.bossSubtitleLabel.SetText("", true);
            }
        }

        /// <summary>
        /// The game's Update is skipped so it cannot overwrite what UpdateBossHealthBar writes in
        /// LateUpdate.
        /// </summary>
        void HUDBossHealthBarController_Update_Hook(On.RoR2.UI.HUDBossHealthBarController.orig_Update orig, RoR2.UI.HUDBossHealthBarController self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(self);
        }

        /// <summary>
        /// Gold pickups are not recorded in stats in the mode.
        /// </summary>
        void StatManager_OnGoldCollected_Hook(On.RoR2.Stats.StatManager.orig_OnGoldCollected orig, CharacterMaster characterMaster, ulong amount)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(characterMaster, amount);
        }

        /// <summary>
        /// Team indicators are never set up in the mode, so bodies show no team markers.
        /// </summary>
        void TeamComponent_SetupIndicator_Hook(On.RoR2.TeamComponent.orig_SetupIndicator orig, RoR2.TeamComponent self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(self);
        }

        /// <summary>
        /// Every master made by a summon loses all of its ExtraLife items, so minions cannot revive
        /// the way their owner can.
        /// </summary>
        CharacterMaster MasterSummon_Perform_Hook(On.RoR2.MasterSummon.orig_Perform orig, RoR2.MasterSummon self)
        {
            CharacterMaster characterMaster = orig(self);
            if(s_GAME_MODE_ACTIVE)
            {
                if(characterMaster != null && characterMaster.inventory != null)
                {
                    // Remove Extra Lives from minions
                    characterMaster.inventory.RemoveItem(RoR2Content.Items.ExtraLife.itemIndex, characterMaster.inventory.GetItemCount(RoR2Content.Items.ExtraLife));
                }
            }
            return characterMaster;
        }

        /// <summary>
        /// Equipment cannot be fired from the waiting area, whatever its cooldown.
        /// </summary>
        bool EquipmentSlot_ExecuteIfReady_Hook(On.RoR2.EquipmentSlot.orig_ExecuteIfReady orig, RoR2.EquipmentSlot self)
        {
            if(s_GAME_MODE_ACTIVE)
            {
                if(IsInWaitingArea(self.characterBody.gameObject))
                {
                    return false; // Equipment cant be used in Waiting Area, because it interferes with the mode
                }
            }
            return orig(self);
        }

        /// <summary>
        /// A cloaked body is invisible to every observer on every instance except the one with
        /// authority over it, so even teammates cannot see it.
        /// </summary>
        VisibilityLevel CharacterBody_GetVisibilityLevel_TeamIndex_Hook(On.RoR2.CharacterBody.orig_GetVisibilityLevel_TeamIndex orig, RoR2.CharacterBody self, TeamIndex observerTeam)
        {
            if(s_GAME_MODE_ACTIVE)
            {
                if(self.hasCloakBuff && !self.hasAuthority)
                {
                    return VisibilityLevel.Invisible;
                }
            }
            return orig(self, observerTeam);
        }

        /// <summary>
        /// Gold event processing is skipped completely in the mode.
        /// </summary>
        void StatManager_ProcessGoldEvents_Hook(On.RoR2.Stats.StatManager.orig_ProcessGoldEvents orig)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig();
        }
        /// <summary>
        /// Called through the utility plugin's delegate. Each component is added only if the body
        /// does not have it yet, so calling this again for the same body changes nothing.
        /// </summary>
        void AddGameModeComponents(GameObject characterBodyGO)
        {
            // This function is called every time a character is spawned in

            // Add LobbyShop
            if(characterBodyGO.GetComponent<LobbyShopHandler>() == null)
            {
                NS_KingModUtilities.MainPlugin.DebugLog("Added LobbyShopHandler To " + characterBodyGO.name);
                characterBodyGO.AddComponent<LobbyShopHandler>();
            }
            // Add Game Mode
            if(characterBodyGO.GetComponent<KingKombatArenaComponent>() == null)
            {
                NS_KingModUtilities.MainPlugin.DebugLog("Added KingKombatArenaComponent To " + characterBodyGO.name);
                characterBodyGO.AddComponent<KingKombatArenaComponent>();
            }
            // Add Betting
            if(characterBodyGO.GetComponent<BettingHandler>() == null)
            {
                NS_KingModUtilities.MainPlugin.DebugLog("Added BettingHandler To " + characterBodyGO.name);
                characterBodyGO.AddComponent<BettingHandler>();
            }
            // Add Traits
            if(characterBodyGO.GetComponent<TraitHandler>() == null)
            {
                NS_KingModUtilities.MainPlugin.DebugLog("Added TraitHandler To " + characterBodyGO.name);
                characterBodyGO.AddComponent<TraitHandler>();
            }
        }



        /// <summary>
        /// Runs each time character select opens. The setup options are refreshed, a fresh menu UI
        /// is built on this controller, and the server spawns a new character select manager from
        /// the registered prefab.
        /// </summary>
        void CharacterSelectController_OnEnable_Hook(On.RoR2.UI.CharacterSelectController.orig_OnEnable orig, RoR2.UI.CharacterSelectController self)
        {
            orig(self);
            s_kombatArenaRulesForSetup.RefreshOptions();
            s_gameModeMenuUI = new GameModeMenuUI(self.gameObject);
            s_gameModeMenuUI.SetupUI();
            if (NetworkServer.active)
            {
                NetworkServer.Spawn(GameObject.Instantiate(s_cachedNetworkedCharacterSelectManagerGO, new Vector3(0f, 0f, 0f), Quaternion.identity));
            }
        }

        /// <summary>
        /// Closing character select destroys the current game mode manager object, if there is one.
        /// </summary>
        void CharacterSelectController_OnDisable_Hook(On.RoR2.UI.CharacterSelectController.orig_OnDisable orig, RoR2.UI.CharacterSelectController self)
        {
            orig(self);
            if (NetworkedGameModeManager.instance != null)
            {
                Destroy(NetworkedGameModeManager.instance.gameObject);
            }
        }

        /// <summary>
        /// Skills are blocked for any body at or above the waiting area height, using the same y
        /// test as IsInWaitingArea.
        /// </summary>
        bool CanSkillBeUsed(GenericSkill genericSkill)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (genericSkill.characterBody.transform.position.y >= WAITING_AREA_POSITION.y)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The game's check runs first. This hook can only turn a ready skill into one that is not
        /// ready.
        /// </summary>
        bool GenericSkill_IsReady_Hook(On.RoR2.GenericSkill.orig_IsReady orig, RoR2.GenericSkill self)
        {
            return orig(self) && CanSkillBeUsed(self);
        }

        bool GenericSkill_CanExecute_Hook(On.RoR2.GenericSkill.orig_CanExecute orig, RoR2.GenericSkill self)
        {
            return orig(self) && CanSkillBeUsed(self);
        }

        /// <summary>
        /// In the mode, every node graph is emptied before its Awake runs, so AI has no ground or
        /// air nodes to path on. The farming skill drivers and the navigator hook below deal with
        /// the missing graph.
        /// </summary>
        void NodeGraph_Awake_Hook(On.RoR2.Navigation.NodeGraph.orig_Awake orig, NodeGraph self)
        {
            if(s_GAME_MODE_ACTIVE)
            {
                NodeGraph.Node[] emptyNodes = new NodeGraph.Node[0] {};
                R2API.Utils.Reflection.SetFieldValue<NodeGraph.Node[]>(self, "nodes", emptyNodes);

                NodeGraph.Link[] emptyLinks = new NodeGraph.Link[0] {};
                R2API.Utils.Reflection.SetFieldValue<NodeGraph.Link[]>(self, "links", emptyLinks);
            }
            orig(self);
        }

        /// <summary>
        /// AI navigators are never allowed to walk off ledges in the mode.
        /// </summary>
        void LocalNavigator_Update_Hook(On.RoR2.LocalNavigator.orig_Update orig, RoR2.LocalNavigator self, float deltaTime)
        {
            if(s_GAME_MODE_ACTIVE)
            {
                self.allowWalkOffCliff = false; // Stop getting confused in areas where they need to walk off a cliff
            }
            orig(self, deltaTime);
        }

        /// <summary>
        /// Zone triggers do nothing in the mode, so bodies that leave the built areas are not moved
        /// by the stage's zones.
        /// </summary>
        void MapZone_TryZoneStart_Hook(On.RoR2.MapZone.orig_TryZoneStart orig, RoR2.MapZone self, UnityEngine.Collider other)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(self, other);
        }
        /// <summary>
        /// Damage is dropped when a body hits itself, and when a Monster hits another Monster.
        /// Every other case, including Player against Neutral and damage with no attacker, goes to
        /// the game.
        /// </summary>
        void HealthComponent_TakeDamage_Hook(On.RoR2.HealthComponent.orig_TakeDamage orig, RoR2.HealthComponent self, DamageInfo damageInfo)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                if (self != null && self.body != null && damageInfo.attacker != null)
                {
                    if (self.body.gameObject == damageInfo.attacker)
                    {
                        return;                                 // If trying to hurt self
                    }
                    CharacterBody attackerCharacterBody = damageInfo.attacker.GetComponent<CharacterBody>();
                    if (attackerCharacterBody != null)
                    {
                        if (self.body.teamComponent.teamIndex == attackerCharacterBody.teamComponent.teamIndex)
                        {
                            if(self.body.teamComponent.teamIndex == TeamIndex.Monster)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            orig(self, damageInfo);
        }

        /// <summary>
        /// After the run ends, the server's arena instance is torn down and released, the arena
        /// music is stopped and the music override is turned off.
        /// </summary>
        void Run_OnDisable_Hook(On.RoR2.Run.orig_OnDisable orig, RoR2.Run self)
        {
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                NS_KingModUtilities.MainPlugin.DebugLog("Run_OnDisable_Hook()");
                if(AccessCurrentKombatArenaInstance() != null)
                {
                    AccessCurrentKombatArenaInstance().OnDestruction();
                    s_currentKombatArenaInstance = null;
                }
                NS_KingModUtilities.MainPlugin.StopSoundEvent(ref m_currentMusicID);

                if(s_GAME_MODE_ACTIVE)
                {
                    NS_KingModUtilities.MainPlugin.SetOverrideMusic(false);
                }
            }
        }

        /// <summary>
        /// After the game revives a body from an ExtraLife, the server moves it to the waiting area
        /// and rebuilds the participant data, so the revived player rejoins as someone waiting.
        /// </summary>
        void CharacterMaster_RespawnExtraLife_Hook(On.RoR2.CharacterMaster.orig_RespawnExtraLife orig, CharacterMaster self)
        {
            orig(self);
            if (s_GAME_MODE_ACTIVE)
            {
                if (NetworkServer.active)
                {
                    if(self.playerCharacterMasterController != null)
                    {
                        HackFixCharacterCollision(self.GetBody().transform);
                    }
                    TeleportBodyToWaitingArea(self.GetBody().gameObject);
                    NetworkedGameModeManager.instance.RebuildParticipantDatas(false);
                }
            }
        }

        /// <summary>
        /// Only the height is checked. A null object counts as outside, and any position with y of
        /// 500 or more counts as inside.
        /// </summary>
        public static bool IsInWaitingArea(GameObject bodyGO)
        {
            if (bodyGO != null)
            {
                if (bodyGO.transform.position.y >= WAITING_AREA_POSITION.y)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the server advances the arena instance. Every instance caches its local master and
        /// updates its own spectator camera, which keeps the camera local to each player.
        /// </summary>
        void Update()
        {
            if(s_GAME_MODE_ACTIVE && Run.instance)
            {
                if (NetworkServer.active)
                {
                    OnUpdateGameMode();
                }

                // Cache Local
                if (s_cachedLocalCharacterMaster == null)
                {
                    // Scans all network users and keeps the master of the last local one found.
                    // After that the cache is not looked at again until it becomes null.
                    ReadOnlyCollection<NetworkUser> networkUsers = NetworkUser.readOnlyInstancesList;
                    for (int i = 0; i < networkUsers.Count; i++)
                    {
                        NetworkUser networkUser = networkUsers[i];
                        if (networkUser != null)
                        {
                            if (networkUser.isLocalPlayer)
                            {
                                s_cachedLocalCharacterMaster = networkUser.master;
                            }
                        }
                    }
                }
                UpdateSpectatorCamera();
            }
        }

        /// <summary>
        /// The cover screen hides the spectator view unless a duel is running and every duelist
        /// with a body is connected, alive and out of the waiting area. During the intro, the
        /// camera is placed on the intro anchor. After the intro, it centres on the two duelists
        /// and turns slowly.
        /// </summary>
        void UpdateSpectatorCamera()
        {
            if (s_spectatorCameraHolder != null)
            {
                if(NetworkedGameModeManager.instance != null)
                {
                    NetworkedGameModeData networkedGameModeData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
                    
                    bool activeDuelsAllowedCamera = true;
                    if (networkedGameModeData.participantDataDuelIndexes != null && networkedGameModeData.participantDataDuelIndexes.Length > 0)
                    {
                        for (int i = 0; i < KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS; i++)
                        {
                            ParticipantData duelParticipantData = networkedGameModeData.GetDuelingParticipantData(i);
                            if (duelParticipantData.GetCharacterMaster() != null && duelParticipantData.GetCharacterMaster().GetBody() != null)
                            {
                                if (!duelParticipantData.IsConnectedAndAlive() || KingKombatArenaMainPlugin.IsInWaitingArea(duelParticipantData.GetCharacterMaster().GetBody().gameObject))
                                {
                                    activeDuelsAllowedCamera = false;
                                }
                            }
                        }
                    }

                    bool spectateCamActive = networkedGameModeData.IsDueling() && activeDuelsAllowedCamera;

                    s_spectatorCameraCoverGO.SetActive(!spectateCamActive);
                    if (spectateCamActive)
                    {
                        if (networkedGameModeData.IsIntroDuelActive())
                        {
                            s_spectatorCameraGO.transform.rotation = Quaternion.Euler(0, 0, 0);
                            s_spectatorCameraGO.transform.localPosition = new Vector3(0f, 0f, 0f);
                            s_spectatorCameraHolder.transform.position = s_duelIntroCamera.GetCameraAnchorTransform().position;
                            s_spectatorCameraHolder.transform.rotation = s_duelIntroCamera.GetCameraAnchorTransform().rotation;
                        }
                        else
                        {
                            Quaternion origCamRotation = s_spectatorCameraGO.transform.rotation;
                            origCamRotation = Quaternion.Euler(30f, origCamRotation.eulerAngles.y, origCamRotation.eulerAngles.z);
                            s_spectatorCameraGO.transform.rotation = origCamRotation;
                            ParticipantData participantDataA = networkedGameModeData.participantDatas[networkedGameModeData.participantDataDuelIndexes[0]];
                            ParticipantData participantDataB = networkedGameModeData.participantDatas[networkedGameModeData.participantDataDuelIndexes[1]];
                            if (participantDataA.characterBodyGO != null && participantDataA.GetCharacterMaster() != null && participantDataA.GetCharacterMaster().GetBody() != null)
                            {
                                if (participantDataB.characterBodyGO != null && participantDataB.GetCharacterMaster() != null && participantDataB.GetCharacterMaster().GetBody() != null)
                                {
                                    // The holder sits at the midpoint of the two duelists, and the
                                    // camera pulls back as they move apart. At 20 units apart the
                                    // offset is 1 + 20 × 0.35 = 8, so the camera sits at local (0,
                                    // 4, -8), pitched down 30 degrees.
                                    Vector3 position = (participantDataA.characterBodyGO.transform.position + participantDataB.characterBodyGO.transform.position) / 2f;
                                    s_spectatorCameraHolder.transform.position = position;
                                    float playerDist = Vector3.Distance(participantDataA.characterBodyGO.transform.position, participantDataB.characterBodyGO.transform.position);
                                    float offsetPosZ = 1f + (playerDist * 0.35f);
                                    s_spectatorCameraGO.transform.localPosition = new Vector3(0f, offsetPosZ * 0.5f, -offsetPosZ);
                                }
                            }

                            // Turns the holder 5 degrees per second around the vertical axis, so
                            // the view circles the fight.
                            s_spectatorCameraHolder.transform.Rotate(new Vector3(0f, 5f * Time.deltaTime, 0f));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The pop-up text is drawn every GUI pass. In debug mode, each participant with a body
        /// also gets a 25-pixel-high row showing its name, level and team.
        /// </summary>
        void OnGUI()
        {
            if (GetPopUpTextHandler() != null)
            {
                GetPopUpTextHandler().DrawGUI();
            }

            if (NS_KingModUtilities.MainPlugin.DEBUG_MODE && NS_KingModUtilities.MainPlugin.DEBUG_DISPLAY)
            {
                if (NetworkedGameModeManager.instance != null)
                {
                    var participantDatas = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas;
                    if (participantDatas != null)
                    {
                        for (int i = 0; i < participantDatas.Length; i++)
                        {
                            CharacterMaster characterMaster = participantDatas[i].GetCharacterMaster();
                            if (characterMaster != null)
                            {
                                CharacterBody characterBody = characterMaster.GetBody();
                                if (characterBody != null)
                                {
                                    GUI.Box(
                                        new Rect(300, 30 + (25 * i), 700, 25),
                                        string.Format(
                                        "{0} | lvl : {1} | teamIndex : {2}",
                                        participantDatas[i].GetBestMasterName(),
                                        characterBody.level,
                                        characterMaster.teamIndex
                                        ));
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Plays on the plugin's own object at volume 100, and only when the announcer setting is
        /// on.
        /// </summary>
        public static void PlayAnnouncerSoundEvent(uint soundID)
        {
            if(Configuration.EnableAnnouncer.Value)
            {
                NS_KingModUtilities.MainPlugin.PlaySoundEvent(instance.gameObject, soundID, 100);
            }
        }

        /// <summary>
        /// Returns the field by reference, so a caller could replace the current instance through
        /// this accessor.
        /// </summary>
        public static ref KombatArenaInstance AccessCurrentKombatArenaInstance()
        {
            return ref s_currentKombatArenaInstance;
        }

        /// <summary>
        /// The server check is repeated here because Update only calls this on the server.
        /// </summary>
        void OnUpdateGameMode()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("KingKombatArenaMainPlugin::OnUpdateGameMode(); Called on client, aborting...");
                return;
            }

            if (AccessCurrentKombatArenaInstance() != null)
            {
                AccessCurrentKombatArenaInstance().OnUpdate();
            }
        }

        /// <summary>
        /// On the server the body is cleansed and immune for one second. Its target is its own
        /// waiting slot, raised to the first free spot, and the move is sent through the body's
        /// NetworkHandler command.
        /// </summary>
        public static void TeleportBodyToWaitingArea(GameObject characterBodyGO)
        {
            CharacterBody characterBody = characterBodyGO.GetComponent<CharacterBody>();
            NS_KingModUtilities.MainPlugin.DebugLog("TeleportBodyToWaitingArea(); " + characterBodyGO.name + " | auth = " + characterBody.hasAuthority + " | effAuth = " + characterBody.hasEffectiveAuthority + " | server = " + NetworkServer.active);
            if (NetworkServer.active)
            {
                RoR2.Util.CleanseBody(characterBody, true, false, true, true, false, true);
                characterBody.AddTimedBuff(RoR2Content.Buffs.Immune, 1f);
            }
            Vector3 finalTeleportPosition = FindAvailablePosition(GetWaitingAreaSpawnPosition(characterBody.master));
            characterBodyGO.GetComponent<NS_KingModUtilities.NetworkHandler>().CmdTeleportBody(characterBodyGO, finalTeleportPosition, true);
        }

        /// <summary>
        /// The body is immune for the rule's duel start time, then moved to the combat spawn with
        /// that index. An invalid index moves it to the world origin.
        /// </summary>
        public static void TeleportBodyToCombatArea(GameObject characterBodyGO, int spawnIndex)
        {
            CharacterBody characterBody = characterBodyGO.GetComponent<CharacterBody>();
            NS_KingModUtilities.MainPlugin.DebugLog("TeleportBodyToCombatArea(); " + characterBodyGO.name + " | auth = " +characterBody.hasAuthority + " | effAuth = " + characterBody.hasEffectiveAuthority + " | server = " + NetworkServer.active);
            if (NetworkServer.active)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.Immune.buffIndex, AccessCurrentKombatArenaInstance().GetKombatArenaRules().duelStartImmunityTime);
            }
            characterBodyGO.GetComponent<NS_KingModUtilities.NetworkHandler>().CmdTeleportBody(characterBodyGO, GetCombatAreaSpawnPosition(spawnIndex), true);
        }

        /// <summary>
        /// Farming teleports grant three seconds of immunity, and the spawn index must point at an
        /// existing farming area.
        /// </summary>
        public static void TeleportBodyToFarmingArea(GameObject characterBodyGO, int spawnIndex)
        {
            CharacterBody characterBody = characterBodyGO.GetComponent<CharacterBody>();
            NS_KingModUtilities.MainPlugin.DebugLog("TeleportBodyToFarmingArea(); " + characterBodyGO.name + " | auth = " + characterBody.hasAuthority + " | effAuth = " + characterBody.hasEffectiveAuthority + " | server = " + NetworkServer.active);
            if (NetworkServer.active)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.Immune, 3f);
            }
            characterBodyGO.GetComponent<NS_KingModUtilities.NetworkHandler>().CmdTeleportBody(characterBodyGO, GetFarmingAreaSpawnPosition(spawnIndex), true);
        }

        // Controls preset hardcoded character positions for players that join.
        public static Vector3 GetWaitingAreaSpawnPosition(CharacterMaster characterMaster)
        {
            if(!s_characterMasters.Contains(characterMaster))
            {
                s_characterMasters.Add(characterMaster);
            }
            int charaIndex = s_characterMasters.FindIndex(delegate (CharacterMaster cm) { return (cm == characterMaster); });
            if (charaIndex < 0)
            {
                charaIndex = s_characterMasters.Count;
            }
            Vector3 slotOffset = new Vector3(0f, 4f * charaIndex, 0f);
            NS_KingModUtilities.MainPlugin.DebugLog(string.Format("GetWaitingAreaSpawnPosition() for {0}:{1} with offset={2}", characterMaster.name, characterMaster.bodyPrefab.name, slotOffset));
            return s_waitingSpawnGO.transform.position + slotOffset;
        }


        /// <summary>
        /// An index outside the spawn array is logged and gives Vector3.zero; no body is placed at
        /// a spawn point in that case.
        /// </summary>
        public static Vector3 GetCombatAreaSpawnPosition(int spawnIndex)
        {
            if(spawnIndex >= 0 && spawnIndex < s_combatSpawnGOs.Length)
            {
                return s_combatSpawnGOs[spawnIndex].transform.position;
            }
            else
            {
                NS_KingModUtilities.MainPlugin.DebugWarning("GetCombatAreaSpawnPosition(); Invalid Index: " + spawnIndex);
            }
            return Vector3.zero;
        }

        public static Vector3 GetFarmingAreaSpawnPosition(int spawnIndex)
        {
            return GetFarmingAreaSpawn(spawnIndex).position;
        }

        public static Transform GetFarmingAreaSpawn(int spawnIndex)
        {
            return s_farmingSpawnGOs[spawnIndex].transform;
        }

        void SceneDirector_PopulateScene_Hook(On.RoR2.SceneDirector.orig_PopulateScene orig, SceneDirector self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return; // Stop completely killing performance at start!
            }
            orig(self);
        }
        /// <summary>
        /// Local players are not respawned by the stage in the mode; SpawnAllCharacters handles
        /// that instead.
        /// </summary>
        void Stage_RespawnLocalPlayers_Hook(On.RoR2.Stage.orig_RespawnLocalPlayers orig, Stage self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return;
            }
            orig(self);
        }

        /// <summary>
        /// Runs after the game's AI tick. Arena AIs and summoned minions keep the game's targeting.
        /// Any other AI drops a current enemy that is invisible or cloaked to it, so monsters lose
        /// track of cloaked players.
        /// </summary>
        void BaseAI_FixedUpdate_Hook(On.RoR2.CharacterAI.BaseAI.orig_FixedUpdate orig, RoR2.CharacterAI.BaseAI self)
        {
            orig(self);
            if(s_GAME_MODE_ACTIVE == false)
            {
                return;
            }
            
            if(NS_KingModUtilities.MainPlugin.DEBUG_MODE)
            {
                NodeGraphNavigationSystem.Agent agentData = self.broadNavigationAgent;
                agentData.drawPath = NS_KingModUtilities.MainPlugin.DEBUG_DISPLAY;
            }

            // Cleanup Ai Target for both ally and enemies that become invisible
            if (self.master != null)
            {
                if(AccessCurrentKombatArenaInstance() != null)
                {
                    if(AccessCurrentKombatArenaInstance().m_currentAICharacterMasters.Contains(self.master))
                    {
                        return; // Do NOT do this for our AIs, use vanilla behaviour
                    }
                }
            }
            if (self.master != null)
            {
                if (self.master.minionOwnership != null && self.master.minionOwnership.ownerMaster != null)
                {

                    return; // Do not do this for summoned minions, use vanilla behaviour
                }
            }
            if (self.currentEnemy == null)
            {
                return;
            }
            if(self.currentEnemy.characterBody == null)
            {
                return;
            }
            VisibilityLevel visibility = self.currentEnemy.characterBody.GetVisibilityLevel(self.body);
            if (visibility == VisibilityLevel.Invisible || visibility == VisibilityLevel.Cloaked)
            {
                self.currentEnemy.gameObject = null;
            }
        }

        /// <summary>
        /// In the mode, every respawn the stage asks for goes to the waiting area through
        /// RespawnCharacter.
        /// </summary>
        void Stage_RespawnCharacter_Hook(On.RoR2.Stage.orig_RespawnCharacter orig, RoR2.Stage self, CharacterMaster characterMaster)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                RespawnCharacter(self, characterMaster);
                return;
            }

            orig(self, characterMaster);
        }

        /// <summary>
        /// The world is built and characters are spawned before the stage's own Start coroutine is
        /// even created.
        /// </summary>
        System.Collections.IEnumerator Stage_Start_Hook(On.RoR2.Stage.orig_Start orig, RoR2.Stage self)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                OnGameModePreStart();
            }
            return orig(self);
        }

        /// <summary>
        /// Instantiates the farming area prefab. Its root and every collision child get the terrain
        /// layer, and each collision child gets a surface provider copied from the terrain, so
        /// movement and footsteps work there. The child named "Spawn" is returned as the spawn
        /// point, and the living zone gets a LivingZone component.
        /// </summary>
        GameObject CreateFarmingArea(Vector3 location, out GameObject spawnOutputGO)
        {
            GameObject terrainReferenceGO = GameObject.Find(TERRAIN_MESH_REFERENCE);
            GameObject sceneInstanceGO = GameObject.Instantiate(KingKombatArenaAssets.FarmingArea, location, Quaternion.identity);
            sceneInstanceGO.layer = terrainReferenceGO.layer;
            Transform collisionHolder = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "Collisions");
            for (int i = 0; i < collisionHolder.childCount; i++)
            {
                GameObject currentCollisionGO = collisionHolder.GetChild(i).gameObject;
                currentCollisionGO.layer = terrainReferenceGO.layer;
                currentCollisionGO.AddComponent<SurfaceDefProvider>().surfaceDef = terrainReferenceGO.GetComponent<SurfaceDefProvider>().surfaceDef;
            }
            Transform spawnOutputTransform = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "Spawn");
            spawnOutputGO = spawnOutputTransform.gameObject;
            Transform livingZoneOutput = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "LivingZone");
            livingZoneOutput.gameObject.AddComponent<LivingZone>();
            NS_KingModUtilities.MainPlugin.DebugLog(string.Format("Creating Farming Area: Position={0} ", location));


            return sceneInstanceGO;
        }
        /// <summary>
        /// Unlike the other builders, this one first checks that the terrain object exists, and
        /// returns null with no spawn when it is missing. Its spawn point is the child named
        /// "WaitingSpawn".
        /// </summary>
        GameObject CreateWaitingArea(Vector3 location, out GameObject spawnOutputGO)
        {
            GameObject terrainReferenceGO = GameObject.Find(TERRAIN_MESH_REFERENCE);
            if(terrainReferenceGO == null)
            {
                Debug.LogError("terrainReferenceGO is NULL");
                spawnOutputGO = null;
                return null;
            }
            GameObject sceneInstanceGO = GameObject.Instantiate(KingKombatArenaAssets.WaitingArea, location, Quaternion.identity);

            sceneInstanceGO.layer = terrainReferenceGO.layer;

            Transform collisionHolder = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "Collisions");
            for(int i = 0; i < collisionHolder.childCount; i++)
            {
                GameObject currentCollisionGO = collisionHolder.GetChild(i).gameObject;
                currentCollisionGO.layer = terrainReferenceGO.layer;
                currentCollisionGO.AddComponent<SurfaceDefProvider>().surfaceDef = terrainReferenceGO.GetComponent<SurfaceDefProvider>().surfaceDef;
            }
            Transform spawnOutputTransform = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "WaitingSpawn");
            spawnOutputGO = spawnOutputTransform.gameObject;

            return sceneInstanceGO;
        }

        /// <summary>
        /// The number of spawn points is the child count of "Spawns". Each is then found by name,
        /// from Spawn_0 up to Spawn_{count-1}, so the order of the array follows the names, not the
        /// order of the children.
        /// </summary>
        GameObject CreateCombatArea(Vector3 location, out GameObject[] spawnOutputGOs)
        {
            GameObject terrainReferenceGO = GameObject.Find(TERRAIN_MESH_REFERENCE);
            GameObject sceneInstanceGO = GameObject.Instantiate(KingKombatArenaAssets.ArenaStage, location, Quaternion.identity);
            sceneInstanceGO.layer = terrainReferenceGO.layer;
            Transform collisionHolder = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "Collisions");
            for(int i = 0; i < collisionHolder.childCount; i++)
            {
                GameObject currentCollisionGO = collisionHolder.GetChild(i).gameObject;
                currentCollisionGO.layer = terrainReferenceGO.layer;
                currentCollisionGO.AddComponent<SurfaceDefProvider>().surfaceDef = terrainReferenceGO.GetComponent<SurfaceDefProvider>().surfaceDef;

            }
            Transform spawnHolderTransform = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "Spawns");
            int spawnHolderChildren = spawnHolderTransform.childCount;
            spawnOutputGOs = new GameObject[spawnHolderChildren];
            for(int i = 0; i < spawnHolderChildren; i++)
            {
                string spawnName = "Spawn_" + i;
                spawnOutputGOs[i] = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, spawnName).gameObject;
            }
            Transform livingZoneOutput = NS_KingModUtilities.MainPlugin.FindTransformRecursive(sceneInstanceGO.transform, "LivingZone");
            livingZoneOutput.gameObject.AddComponent<LivingZone>();

            return sceneInstanceGO;
        }
        /// <summary>
        /// The Seeker map is cleared on every instance. Only the server creates the arena instance,
        /// using the current rules and banned traits, and turns off artifacts. The world must be
        /// built before characters spawn, because spawning needs the waiting spawn point.
        /// </summary>
        void OnGameModePreStart()
        {
            s_seekerData.Clear();
            if (NetworkServer.active)
            {
                s_kombatArenaRulesForSetup.config_bannedTraits = Configuration.BannedTraits.Value;
                s_currentKombatArenaInstance = new KombatArenaInstance(s_kombatArenaRulesForSetup);
                DisableAllArtifacts();
            }

            NS_KingModUtilities.MainPlugin.SetOverrideMusic(true);

            SetupWorld();
            SpawnAllCharacters();
        }

        /// <summary>
        /// Every artifact in the catalog is turned off on the server, one index at a time.
        /// </summary>
        void DisableAllArtifacts()
        {
            int len = ArtifactCatalog.artifactCount;
            for (int i = 0; i < len; i++)
            {
                ArtifactDef ad = ArtifactCatalog.GetArtifactDef((ArtifactIndex)i);
                RunArtifactManager.instance.SetArtifactEnabledServer(ad, false);
            }
        }

        /// <summary>
        /// The previous track is always stopped. A new one starts only when music is enabled and
        /// the ID is valid, so an invalid ID simply silences the music.
        /// </summary>
        public void SetCurrentMusic(uint musicSoundID)
        {
            NS_KingModUtilities.MainPlugin.StopSoundEvent(ref m_currentMusicID);
            if (Configuration.EnableMusic.Value && musicSoundID != AK.Wwise.Event.INVALID_ID)
            {
                m_currentMusicID = NS_KingModUtilities.MainPlugin.PlaySoundEvent(this.gameObject, musicSoundID, 100);
            }
        }

        /// <summary>
        /// Clearing s_characterMasters restarts the waiting area slots for this stage. On the
        /// server, every user's master is recorded in the arena instance and given the starting
        /// money. Each client asks only for its own local player to respawn, and the server then
        /// adds the AI players.
        /// </summary>
        void SpawnAllCharacters()
        {
            s_characterMasters.Clear();
            ReadOnlyCollection<NetworkUser> networkUsers = NetworkUser.readOnlyInstancesList;
            for (int i = 0; i < networkUsers.Count; i++)
            {
                NetworkUser networkUser = networkUsers[i];
                CharacterMaster newMaster = null;
                if (networkUser.masterObject)
                {
                    newMaster = networkUser.masterObject.GetComponent<CharacterMaster>();
                }
                if (NetworkServer.active)
                {
                    AccessCurrentKombatArenaInstance().m_currentPlayerCharacterMasters.Add(newMaster);
                    newMaster.money = (uint)AccessCurrentKombatArenaInstance().GetKombatArenaRules().startingMoney;
                }
                if (networkUser.isLocalPlayer)
                {
                    newMaster.CallCmdRespawn("");
                }
                NS_KingModUtilities.MainPlugin.DebugLog("m_currentPlayerCharacterMasters; Added New Player Character Master : Auth = " + newMaster.hasAuthority);
            }
            if(NetworkServer.active)
            {
                SpawnAllAIPlayers();
            }
        }
        /// <summary>
        /// Builds the three kinds of area, hooks the spectator TV and cameras found in them, then
        /// lays out the farming grid. Leftover scene objects are then stripped out, and ambient
        /// light is switched to the skybox.
        /// </summary>
        void SetupWorld()
        {
            NS_KingModUtilities.MainPlugin.DebugLog("SetupWorld()");

            GameObject waitingAreaGO = CreateWaitingArea(WAITING_AREA_POSITION, out s_waitingSpawnGO);
            Transform spectatorTVUIHolderTransform = NS_KingModUtilities.MainPlugin.FindTransformRecursive(waitingAreaGO.transform, "CharacterDuelInfos_UIGO");
            spectatorTVUIHolderTransform.gameObject.AddComponent<SpectatorTVUI>(); // Seperate Script to keep Similar structure as other UI scripts
            GameObject combatAreaGO = CreateCombatArea(COMBAT_AREA_POSITION, out s_combatSpawnGOs);

            s_spectatorCameraHolder = NS_KingModUtilities.MainPlugin.FindTransformRecursive(combatAreaGO.transform, "SpectatorCameraHolder").gameObject;
            s_spectatorCameraGO = NS_KingModUtilities.MainPlugin.FindTransformRecursive(s_spectatorCameraHolder.transform, "SpectatorCamera").gameObject;
            s_spectatorCameraCoverGO = NS_KingModUtilities.MainPlugin.FindTransformRecursive(s_spectatorCameraGO.transform, "CoverScreen").gameObject;
            s_duelIntroCamera = NS_KingModUtilities.MainPlugin.FindTransformRecursive(combatAreaGO.transform, "ForcedCameraGO").gameObject.AddComponent<DuelIntroCamera>();

            s_farmingAreaGOs = new GameObject[NUMBER_OF_FARMING_AREAS];
            s_farmingSpawnGOs = new GameObject[NUMBER_OF_FARMING_AREAS];
            int counterRow = 0; int counterCol = 0;
            for(int i = 0; i < NUMBER_OF_FARMING_AREAS; i++)
            {
                counterCol += 1;
                // The index fills a column slot before the row counter moves. For example, i = 0
                // to 3 sit at x = 40 with the third coordinate at -60, -1060, -2060 and -3060, and
                // i = 4 starts the next row at x = -960, back at -60. All areas share the height y
                // = 197.
                float posX = 40 - (counterRow * FARMING_AREA_GAP_POSITION);
                float posY = -60 - (FARMING_AREA_GAP_POSITION * (i - (counterRow * NUMBER_OF_FARMING_AREAS_PER_ROW)));
                if(counterCol == NUMBER_OF_FARMING_AREAS_PER_ROW)
                {
                    counterCol = 0;
                    counterRow++;
                }

                GameObject farmingAreaGO = CreateFarmingArea(new Vector3(posX, FARMING_AREA_POSITION.y, posY), out s_farmingSpawnGOs[i]);
                s_farmingAreaGOs[i] = farmingAreaGO;
            }

            // Remove leftover misc. From Stage
            var all = GameObject.FindObjectsOfType<GameObject>();

            for (var i = 0; i < all.Length; i++)
            {
                GameObject markedGO = null;
                if (all[i].name.Contains("HOLDER: ") || all[i].name.Contains("FOLIAGE: "))
                {
                    markedGO = all[i];
                    if(markedGO.name.Equals("HOLDER: Zones"))
                    {
                        // Zones just remove children 1 by 1
                        for (int j = 0; j < markedGO.transform.childCount; j++)
                        {
                            Transform childTransform = markedGO.transform.GetChild(j);
                            if (childTransform != null)
                            {
                                if (!childTransform.name.Equals("TPBackZone"))
                                {
                                    NS_KingModUtilities.MainPlugin.DebugLog("DESTROYING " + childTransform.name);
                                    GameObject.Destroy(childTransform.gameObject);
                                }
                            }
                        }
                        continue;
                    }
                }
                if (markedGO != null)
                {
                    NS_KingModUtilities.MainPlugin.DebugLog("DESTROYING " + markedGO.name);
                    GameObject.Destroy(markedGO);
                }
            }
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;
        }

        /// <summary>
        /// Server only. The master is respawned at its waiting slot, then both master and body are
        /// forced onto the Player team, whatever team the game gave them.
        /// </summary>
        void RespawnCharacter(RoR2.Stage self, CharacterMaster characterMaster)
        {
            NS_KingModUtilities.MainPlugin.DebugWarning("RespawnCharacter(): " + characterMaster.bodyPrefab.name);

            if(!NetworkServer.active)
            {
                Debug.LogWarning("KingKombatArenaMainPlugin::RespawnCharacter(); Called on client, aborting...");
                return;
            }
            if(!characterMaster)
            {
                Debug.LogWarning("KingKombatArenaMainPlugin::RespawnCharacter(); CharacterMaster Null, aborting...");
                return;
            }
            if (!s_waitingSpawnGO)
            {
                Debug.LogWarning("KingKombatArenaMainPlugin::RespawnCharacter(); s_waitingSpawnGO Null, aborting...");
                return;
            }
            
            Vector3 position = GetWaitingAreaSpawnPosition(characterMaster);
            var rotation = Quaternion.identity;
            // Respawn goes through CharacterMaster_Respawn_Vector3_Quaternion_bool_Hook, which
            // raises the position to the first free spot above the slot.
            characterMaster.Respawn(position, rotation, false);
            characterMaster.teamIndex = CHARACTER_TEAM_INDEX;
            characterMaster.GetBody().teamComponent.teamIndex = CHARACTER_TEAM_INDEX;

            if(characterMaster.playerCharacterMasterController != null)
            {
                HackFixCharacterCollision(characterMaster.GetBody().transform);
            }
        }

        void HackFixCharacterCollision(Transform characterBodyTransform)
        {
        }

        /// <summary>
        /// In the mode, the next stage is always a new SceneDef built in code, with a fixed scene
        /// name and with the game's own player and NPC entry turned off. The weighted choices are
        /// ignored.
        /// </summary>
        void Run_PickNextStageScene_Hook(On.RoR2.Run.orig_PickNextStageScene orig, RoR2.Run self, WeightedSelection<SceneDef> choices)
        {
            if(s_GAME_MODE_ACTIVE)
            {
                NS_KingModUtilities.MainPlugin.DebugLog("Run_PickNextStageScene_Hook(); Custom Map Activated");
                SceneDef newSceneDef = ScriptableObject.CreateInstance<SceneDef>();
                newSceneDef.nameToken = "nameToken";
                newSceneDef.subtitleToken = "subtitleToken";
                newSceneDef.loreToken = "loreToken";
                newSceneDef.stageOrder = 1;
                newSceneDef.sceneType = SceneType.Stage;
                newSceneDef.isOfflineScene = false;
                newSceneDef.suppressPlayerEntry = true;
                newSceneDef.suppressNpcEntry = true;
                newSceneDef.cachedName = "golemplains2";
                newSceneDef.sceneNameOverrides = new List<string>();
                self.nextStageScene = newSceneDef;
                return;
            }
            orig(self, choices);
        }

        /// <summary>
        /// Keeps master prefabs that have a BaseAI and use a survivor body prefab, and skips banned
        /// master names unless includeBanned is set. The Contains check stops the same prefab from
        /// being added twice.
        /// </summary>
        public static List<GameObject> GenerateListOfAIMonsterMasterGOs(bool includeBanned)
        {
            List<GameObject> masterList = new List<GameObject>();
            List<string> bannedAIMastersList = Bans.GetBannedAIMasterNamesList();
            List<GameObject> survivorBodyPrefabs = new List<GameObject>();

            foreach(SurvivorDef survivorDef in ContentManager.survivorDefs)
            {
                survivorBodyPrefabs.Add(survivorDef.bodyPrefab);
            }

            foreach (GameObject masterGO in ContentManager.masterPrefabs)
            {
                CharacterMaster characterMaster = masterGO.GetComponent<CharacterMaster>();
                bool isMinion = characterMaster.GetComponent<RoR2.CharacterAI.BaseAI>() != null;

                if (includeBanned || !bannedAIMastersList.Contains(masterGO.name))
                {
                    if (!masterList.Contains(masterGO) && survivorBodyPrefabs.Contains(characterMaster.bodyPrefab) && isMinion)
                    {
                        masterList.Add(masterGO);
                    }
                }
            }

            return masterList;
        }
        /// <summary>
        /// Each AI picks a master at random from the list, so the same survivor can be picked more
        /// than once. The clone is used only to build a spawn card, and each spawn uses a fresh
        /// generator seeded with 0.
        /// </summary>
        void SpawnAllAIPlayers()
        {
            NS_KingModUtilities.MainPlugin.DebugLog("SpawnAllAIPlayers()");
            
            List<GameObject> availableCharacterMasters = GenerateListOfAIMonsterMasterGOs(false);
            int spawnsSucceeded = 0;
            
            int numberOfAI = AccessCurrentKombatArenaInstance().GetKombatArenaRules().aiCount;
            for (int i = 0; i < numberOfAI; i++)
            {
                // The clone is only read for its body prefab, so it is not registered with the network
                // and is destroyed once the spawn is done.
                GameObject characterMasterGO = PrefabAPI.InstantiateClone(availableCharacterMasters[UnityEngine.Random.Range(0, availableCharacterMasters.Count)], string.Format("{0}_{1}_{2}", "AI", i, "SurvivorMonsterMaster"), false);
                if (SpawnAIPlayer(characterMasterGO.GetComponent<CharacterMaster>(), i, new Xoroshiro128Plus(0)))
                {
                    spawnsSucceeded++;
                }
                GameObject.Destroy(characterMasterGO);
            }
        }

        /// <summary>
        /// Spawns directly on the waiting spawn point, on the Player team, ignoring team size
        /// limits. A single combat squad is made the first time a spawn succeeds and is
        /// network-spawned afterwards. The spawned AI is renamed, given long enemy attention and
        /// full vision, has one UseAmbientLevel removed, gets the starting money, gets a random
        /// loadout unless it is the utility plugin's own character, and is moved to a free waiting
        /// slot.
        /// </summary>
        bool SpawnAIPlayer(CharacterMaster srcCharacterMaster, int aiIndex, Xoroshiro128Plus rng)
        {
            NS_KingModUtilities.MainPlugin.DebugLog("SpawnAIPlayer(); srcCharacterMaster = " + srcCharacterMaster);
            SpawnCard spawnCard = CreateSpawnCard(srcCharacterMaster);
            if (!spawnCard)
            {
                NS_KingModUtilities.MainPlugin.DebugWarning("SpawnAIPlayer(); Failed to Generate Spawn Card");
                return false;
            }

            DirectorCore.MonsterSpawnDistance monsterSpawnDistance = DirectorCore.MonsterSpawnDistance.Standard;
            Transform spawnOnTarget = s_waitingSpawnGO.transform;
            DirectorPlacementRule placementRule = new DirectorPlacementRule()
            {
                spawnOnTarget = spawnOnTarget,
                placementMode = DirectorPlacementRule.PlacementMode.Direct
            };
            DirectorCore.GetMonsterSpawnDistance(monsterSpawnDistance, out placementRule.minDistance, out placementRule.maxDistance);
            DirectorSpawnRequest directorSpawnRequest = new DirectorSpawnRequest(spawnCard, placementRule, rng);
            directorSpawnRequest.teamIndexOverride = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;
            directorSpawnRequest.ignoreTeamMemberLimit = true;
            CombatSquad combatSquad = null;
            directorSpawnRequest.onSpawnedServer += result =>
            {
                if (!combatSquad)
                {
                    combatSquad = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/Encounters/ShadowCloneEncounter")).GetComponent<CombatSquad>();
                }
                combatSquad.AddMember(result.spawnedInstance.GetComponent<CharacterMaster>());
            };
            GameObject spawnedObject = DirectorCore.instance.TrySpawnObject(directorSpawnRequest);
            if ((bool)combatSquad)
            {
                NetworkServer.Spawn(combatSquad.gameObject);
            }
            GameObject.Destroy(spawnCard);
            CharacterMaster characterMasterCurrent = spawnedObject.GetComponent<CharacterMaster>();
            characterMasterCurrent.name = string.Format("{0}_{1}_{2}", "AI", aiIndex, "SurvivorMonsterMaster");
            characterMasterCurrent.teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;
            CharacterBody bodyCurrent = characterMasterCurrent.GetBody();
            bodyCurrent.teamComponent.teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;
            RoR2.CharacterAI.BaseAI baseAI = characterMasterCurrent.GetComponent<RoR2.CharacterAI.BaseAI>();
            baseAI.enemyAttentionDuration = 10.0f;
            baseAI.enemyAttention = 10.0f;
            baseAI.fullVision = true;
            baseAI.neverRetaliateFriendlies = false;
            characterMasterCurrent.inventory.RemoveItem(RoR2Content.Items.UseAmbientLevel);
            characterMasterCurrent.money = (uint)AccessCurrentKombatArenaInstance().GetKombatArenaRules().startingMoney;
            characterMasterCurrent.isBoss = false;
            bool shouldRandomLoadout = true;
            NS_KingModUtilities.NetworkHandler networkHandler = bodyCurrent.GetComponent<NS_KingModUtilities.NetworkHandler>();
            if (networkHandler != null)
            {
                if (networkHandler.m_isMyModCharacter)
                {
                    shouldRandomLoadout = false;
                }
            }
            if(shouldRandomLoadout)
            {
                RandomiseLoadout(characterMasterCurrent, bodyCurrent);
            }

            AccessCurrentKombatArenaInstance().m_currentAICharacterMasters.Add(characterMasterCurrent);
            TeleportBodyToWaitingArea(bodyCurrent.gameObject);
            return true;
        }

        /// <summary>
        /// Reads the body's prefab skill slots through the private static body info table of
        /// BodyLoadoutManager, using the body index and the slot's enum value as array positions.
        /// It then picks a variant uniformly from that slot's skill family; the upper bound of
        /// Random.Range is exclusive, so every variant can be chosen.
        /// </summary>
        void RandomiseSkillSlot(Loadout loadout, BodyIndex bodyIndex, SkillSlot skillSlot)
        {
            // Magic accessing private fields
            GenericSkill genericSkill = R2API.Utils.Reflection.GetFieldValue<GenericSkill[]>((typeof(Loadout.BodyLoadoutManager).GetField("allBodyInfos", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null) as Array)
                    .GetValue((int)bodyIndex), "prefabSkillSlots")[(int)skillSlot];
            int variantIndex = UnityEngine.Random.Range(0, genericSkill.skillFamily.variants.Length);
            string bodyDisplayToken = BodyCatalog.allBodyPrefabBodyBodyComponents.ToArray()[(int)bodyIndex].baseNameToken;

            loadout.bodyLoadoutManager.SetSkillVariant(bodyIndex, (int)skillSlot, (uint)variantIndex);
        }
        /// <summary>
        /// The current loadout is copied into a new one, the four skill slots are randomised, and
        /// the result is applied to both master and body so the live body changes at once.
        /// </summary>
        void RandomiseLoadout(CharacterMaster characterMaster, CharacterBody characterBody)
        {
            Loadout newLoadout = new Loadout();
            characterMaster.loadout.Copy(newLoadout);
            BodyIndex bodyIdx = BodyCatalog.FindBodyIndex(characterBody);
            RandomiseSkillSlot(newLoadout, bodyIdx, SkillSlot.Primary);
            RandomiseSkillSlot(newLoadout, bodyIdx, SkillSlot.Secondary);
            RandomiseSkillSlot(newLoadout, bodyIdx, SkillSlot.Utility);
            RandomiseSkillSlot(newLoadout, bodyIdx, SkillSlot.Special);
            characterMaster.SetLoadoutServer(newLoadout);
            characterBody.SetLoadoutServer(newLoadout);
        }
        /// <summary>
        /// Returns null when the master or its body prefab is missing. The prefab is the AI master
        /// the catalog gives for that body, and a lookup that throws falls back to
        /// MasterIndex.none. Flying bodies get the air node graph and others the ground graph, and
        /// an empty runtime loadout is set on the card.
        /// </summary>
        CharacterSpawnCard CreateSpawnCard(CharacterMaster srcCharacterMaster)
        {
            if (!srcCharacterMaster) return null;
            var CharacterBodyPrefab = srcCharacterMaster.bodyPrefab.GetComponent<CharacterBody>();
            if (!CharacterBodyPrefab) return null;
            MasterCatalog.MasterIndex masterIndex;
            try
            {
                masterIndex = MasterCatalog.FindAiMasterIndexForBody(CharacterBodyPrefab.bodyIndex);
            }
            catch
            {
                masterIndex = MasterCatalog.MasterIndex.none;
            }
            var spawnCard = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            spawnCard.hullSize = CharacterBodyPrefab.hullClassification;
            spawnCard.nodeGraphType = CharacterBodyPrefab.isFlying ? RoR2.Navigation.MapNodeGroup.GraphType.Air : RoR2.Navigation.MapNodeGroup.GraphType.Ground;
            spawnCard.prefab = MasterCatalog.GetMasterPrefab(masterIndex);
            spawnCard.sendOverNetwork = true;
            R2API.Utils.Reflection.SetFieldValue<Loadout>(spawnCard, "runtimeLoadout", new Loadout());
            return spawnCard;
        }

        /// <summary>
        /// The combat director never spawns anything in the mode, so the only monsters are the ones
        /// this mode places.
        /// </summary>
        bool CombatDirector_AttemptSpawnOnTarget_Hook(On.RoR2.CombatDirector.orig_AttemptSpawnOnTarget orig, RoR2.CombatDirector self, Transform spawnTarget, DirectorPlacementRule.PlacementMode placementMode)
        {
            if (s_GAME_MODE_ACTIVE)
            {
                return false;
            }
            return orig(self, spawnTarget, placementMode);
        }
        /// <summary>
        /// Builds a skill definition with one stock that consumes none. Its private entity state
        /// type name is set by reflection, because the serializable type does not expose it. The
        /// definition is then added to the game's content.
        /// </summary>
        public void CreateNullSkillDef()
        {
            string NullSkillDefName = "NullSkill";
            RoR2.Skills.SkillDef NullSkillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            NullSkillDef.activationState = new EntityStates.SerializableEntityStateType();
            System.Reflection.FieldInfo typeNameField = typeof(EntityStates.SerializableEntityStateType)?.GetField("_typeName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (typeNameField != null)
            {
                typeNameField.SetValue(NullSkillDef.activationState, NullSkillDefName);
            }
            NullSkillDef.baseRechargeInterval = 1f;
            NullSkillDef.baseMaxStock = 1;
            NullSkillDef.rechargeStock = 1;
            NullSkillDef.skillName = NullSkillDefName;
            NullSkillDef.skillNameToken = NullSkillDefName;
            NullSkillDef.skillDescriptionToken = "";
            NullSkillDef.activationStateMachineName = "Body";
            NullSkillDef.beginSkillCooldownOnSkillEnd = true;
            NullSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            NullSkillDef.isCombatSkill = true;
            NullSkillDef.canceledFromSprinting = false;
            NullSkillDef.mustKeyPress = false;
            NullSkillDef.requiredStock = 1;
            NullSkillDef.stockToConsume = 0;
            NullSkillDef.icon = null;

            R2API.ContentAddition.AddSkillDef(NullSkillDef);
        }


        /// <summary>
        /// The waiting slot order used by GetWaitingAreaSpawnPosition; created in Awake and cleared
        /// at each stage start.
        /// </summary>
        static List<CharacterMaster> s_characterMasters = null;
        /// <summary>
        /// Bonus life tracking per Seeker master; created in Awake and cleared in
        /// OnGameModePreStart.
        /// </summary>
        static Dictionary<CharacterMaster, SeekerData> s_seekerData = null;
        public static KingKombatArenaMainPlugin instance = null;
        /// <summary>
        /// A value type, so every change must be written back into s_seekerData to last.
        /// </summary>
        private struct SeekerData
        {
            public int BonusLivesGained;
            public bool AlreadyGainedExtraLifeThisLifecyle;
        }
    }
}
