/*
 * Runs one farming round, in which each round participant clears their own group of monsters for
 * money. StartRound gives each participant a farm at the same index in m_roundCharacterMasters and
 * queues that farm's spawns. OnUpdate then spawns the queue one monster at a time at a configured
 * interval, teleports players into their farming areas and restarts the timer. Each monster death
 * pays the farm's owner, and clearing a farm pays a time bonus. When the timer runs out, overtime
 * begins with half the time and stronger monsters, and players who still haven't finished when it
 * runs out are killed. The hooks added in OnEnter and removed in OnExit filter damage, track
 * summoned monsters and pay money directly in place of a money-pack drop.
 */
using NS_KingModUtilities;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using R2API;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Networking;

namespace NS_KingKombatArena {
    
    /// <summary>
    /// A value type, so changes must be written through the array element, as in
    /// m_monsterFarms[i].finishedFarm = true. A copy from foreach still shares the same
    /// monsterMasters list, because the list is a reference.
    /// </summary>
    public struct MonsterFarm {
        
        public CharacterMaster owningCharacterMaster;
        public List<CharacterMaster> monsterMasters;
        public bool finishedFarm;
        
        /// <summary>
        /// A default struct has a null monsterMasters list, so every farm must go through this
        /// before its list is read or added to.
        /// </summary>
        public void Initialise() {
            this.owningCharacterMaster = null;
            this.monsterMasters = new List<CharacterMaster>();
            this.finishedFarm = false;
        }
    }
    
    public class FarmingCombatState : CombatBaseState {
        
        /// <summary>
        /// Pending spawns, filled all at once by RequestSpawnMonsters and then taken from the
        /// front, one per spawn interval, by ProcessFarmMonsterSpawnRequests.
        /// </summary>
        private List<FarmMonsterSpawnRequest> m_farmMonsterSpawnRequests = new List<FarmMonsterSpawnRequest>();
        /// <summary>
        /// Parallel to m_roundCharacterMasters: farm i belongs to participant i and spawns into
        /// farming area i, which is where OnFinishedSpawningMonsters teleports participant i.
        /// </summary>
        private MonsterFarm[] m_monsterFarms;
        private bool m_startedSpawningMonsters;
        /// <summary>
        /// Counts down to the next spawn. It starts at 0, so the first queued monster spawns on the
        /// first update.
        /// </summary>
        private float m_spawnMonsterTimer;
        private bool m_finishedSpawningMonsters;
        /// <summary>
        /// Added per farming level. At level 4 the earning multiplier is 1 + 0.05 * 4 = 1.2.
        /// </summary>
        private const float MONEY_BONUS_MULT_PER_ROUND = 0.05f;
        /// <summary>
        /// Becomes true once, when the normal timer first reaches zero after spawning has finished.
        /// It then zeroes the time bonus and adds the monster boost.
        /// </summary>
        private bool m_overtimeActive;
        
        public override string GetDisplayName() {
            if (!this.m_finishedSpawningMonsters)
                return "Spawning In...";
            
            if (this.m_overtimeActive)
                return "Farming Overtime";
            
            return "Farming";
        }
        
        protected override float GetMaxRoundTime() {
            // Boss rounds double the configured limit, so a limit of 60 becomes 120.
            return (AccessKombatArenaInstance().GetKombatArenaRules().farmingTimeLimit *  (GetCurrentFarmingRoundData().isBossRound ? 2f : 1f));
        }
        
        public override bool CanAIPlayersBeActive() {
            return false;
        }
        
        private float GetMoneyEarningMult() {
            return (1f + MONEY_BONUS_MULT_PER_ROUND * AccessKombatArenaInstance().GetFarmingLevel());
        }
        
        private uint MultiplyMoneyEarnt(uint moneyEarnt) {
            // Rounds to the nearest whole amount after scaling: a reward of 50 at level 4 gives
            // round(50 * 1.2) = 60.
            return (uint)Mathf.RoundToInt(moneyEarnt * GetMoneyEarningMult());
        }
        
        /// <summary>
        /// A farm counts as valid only if its owner is set and their participant data reports them
        /// connected and alive. A null owner is logged and treated as invalid.
        /// </summary>
        private bool IsMonsterFarmOwnerValid(int index) {
            MonsterFarm monsterFarm = m_monsterFarms[index];
            if (monsterFarm.owningCharacterMaster != null) {
                ParticipantData participantData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(monsterFarm.owningCharacterMaster);
                if (participantData.IsConnectedAndAlive()) {
                    return true;
                }
            }
            else {
                MainPlugin.DebugWarning("monsterFarm.owningCharacterMaster is NULL : index = " + index);
            }
            return false;
        }
        
        /// <summary>
        /// The timer is first set to cover only the spawn phase: 10 queued requests at a 0.5 second
        /// interval give 5 seconds. OnFinishedSpawningMonsters resets it to the full round time.
        /// </summary>
        protected override void StartRound() {
            m_monsterFarms = new MonsterFarm[m_roundCharacterMasters.Count];
            for (int i = 0; i < m_monsterFarms.Length; i++) {
                m_monsterFarms[i].Initialise();
            }
            
            for (int i = 0; i < m_roundCharacterMasters.Count; i++) {
                CharacterMaster characterMaster = m_roundCharacterMasters[i];
                m_monsterFarms[i].owningCharacterMaster = characterMaster;
            }
            
            // Set before the queue is filled, because AreAllMonstersSpawned needs this flag as
            // well as an empty queue.
            this.m_startedSpawningMonsters = true;
            RequestSpawnMonsters();
            SetRoundTimer(m_farmMonsterSpawnRequests.Count * Configuration.FarmingSpawnDelayInterval.Value);
        }
        
        /// <summary>
        /// Requests are queued farm by farm, so all of farm 0's monsters spawn before farm 1's. A
        /// farm whose owner is invalid gets no requests and keeps an empty list, which
        /// AreAllMonstersDead treats as cleared.
        /// </summary>
        private void RequestSpawnMonsters() {
            for (int i = 0; i < m_monsterFarms.Length; i++) {
                if (IsMonsterFarmOwnerValid(i)) {
                    List<FarmableMonsterData> farmableMonsterDatas = GetCurrentFarmingRoundData().farmableMonsterDatas;
                    foreach (FarmableMonsterData farmMonsterData in farmableMonsterDatas) {
                        uint spawnCount = farmMonsterData.count;
                        // One request per unit of count. Entries with counts 3 and 1 queue 4
                        // spawns for this farm.
                        for(int spawnIndex = 0; spawnIndex < spawnCount; spawnIndex++) {
                            FarmMonsterSpawnRequest farmMonsterSpawnRequest = new FarmMonsterSpawnRequest() {
                                farmableMonsterData = farmMonsterData,
                                monsterFarmIndex = i
                            };
                            m_farmMonsterSpawnRequests.Add(farmMonsterSpawnRequest);
                        }
                    }
                }
                else {
                    MainPlugin.DebugWarning("Monster Farm Invalid, likely a disconnected player was assigned to this farm");
                }
            }
        }
        
        private FarmingRoundData GetCurrentFarmingRoundData() {
            return FarmingDataContainer.GetCurrentFarmingRoundData(AccessKombatArenaInstance().GetFarmingLevel());
        }
        
        /// <summary>
        /// Called from the death listener that ProcessFarmMonsterSpawnRequest attaches to each
        /// monster. Money is paid only while the owner's body is alive. The farm-cleared check runs
        /// even if the owner is dead, and OnPlayerFinishedFarming then plays the losing sound.
        /// </summary>
        private void OnMonsterBodyDeath(CharacterMaster owningCharacterMaster, uint moneyReward) {
            if (owningCharacterMaster.GetBody() != null) {
                if (owningCharacterMaster.GetBody().healthComponent.alive) {
                    AccessKombatArenaInstance().GrantMoney(owningCharacterMaster, MultiplyMoneyEarnt(moneyReward));
                }
                // The farm index is the owner's position in m_roundCharacterMasters, because the
                // two collections are parallel.
                int index = m_roundCharacterMasters.FindIndex(x => x == owningCharacterMaster);
                if (index != -1) {
                    if (AreAllMonstersDead(m_monsterFarms[index].monsterMasters)) {
                        OnPlayerFinishedFarming(owningCharacterMaster);
                    }
                }
            }
        }
        
        /// <summary>
        /// An argument of -1 means "use the live timer": the remaining-timer ratio, or 0 during
        /// overtime. With a ratio of 0.25 and a total round reward of 400, the bonus is 100 before
        /// the level multiplier.
        /// </summary>
        private uint GetBonusMoneyFromTime(float multOverride = -1f) {
            float mult = multOverride;
            if (mult == -1f) {
                mult = GetRoundTimerRatio();
                if (m_overtimeActive)
                    mult = 0f;
            }
            return (uint)Mathf.RoundToInt(mult * GetCurrentFarmingRoundData().GetTotalMoneyReward());
        }
        
        /// <summary>
        /// The finishedFarm flag makes the bonus and announcement happen once per farm. If the
        /// owner has no body, the flag stays unset and a later call can still finish the farm.
        /// </summary>
        private void OnPlayerFinishedFarming(CharacterMaster owningCharacterMaster) {
            int index = m_roundCharacterMasters.FindIndex(x => x == owningCharacterMaster);
            if (!m_monsterFarms[index].finishedFarm) {
                CharacterBody characterBody = owningCharacterMaster.GetBody();
                if (characterBody != null) {
                    if (characterBody.healthComponent.alive) {
                        // Moving the player to the waiting area takes them out of their farm as
                        // soon as they have cleared it.
                        KingKombatArenaMainPlugin.TeleportBodyToWaitingArea(characterBody.gameObject);
                        uint bonusMoney = MultiplyMoneyEarnt(GetBonusMoneyFromTime());
                        AccessKombatArenaInstance().GrantMoney(owningCharacterMaster, bonusMoney);
                        
                        object[] msgStrFormatData = { 
                            MainPlugin.GetBestMasterName(owningCharacterMaster),
                            Util.GenerateColoredString(bonusMoney.ToString("n0"), ColorCatalog.GetColor(ColorCatalog.ColorIndex.Money))
                        };
                        MainPlugin.SendChatMessageToAll(string.Format("{0} has finished farming and earnt a bonus ${1}", msgStrFormatData));
                    
                        NetworkedGameModeManager.instance.CallCmdPlayExclusiveAnnouncerSoundEvent(characterBody.gameObject, KombatArenaSounds.ka_announcer_farm_win);

                    }
                    else {
                        NetworkedGameModeManager.instance.CallCmdPlayExclusiveAnnouncerSoundEvent(characterBody.gameObject, KombatArenaSounds.ka_announcer_farm_lose);
                    }
                    m_monsterFarms[index].finishedFarm = true;
                }
            }
        }

        /// <summary>
        /// Owners who are dead or have no body count as dead, and their farm's monsters are
        /// removed. A missing body only removes them if some are still alive. The round ends when
        /// every living owner's farm is cleared or every owner is dead, but only after the spawn
        /// queue is empty, so early checks with nothing spawned yet don't end the round.
        /// </summary>
        protected override bool IsRoundOver() {
            bool allMonstersDefeated = true;
            int diedPlayerCount = 0;
            for (int i = 0; i < m_roundCharacterMasters.Count; i++) {
                CharacterBody playerBody = m_roundCharacterMasters[i].GetBody();
                if (playerBody != null) {
                    if (playerBody.healthComponent.alive == false) {
                        diedPlayerCount++;
                        TrueKillAllMonsters(m_monsterFarms[i].monsterMasters);
                    }
                    else {
                        if (AreAllMonstersDead(m_monsterFarms[i].monsterMasters) == false) {
                            allMonstersDefeated = false;
                        }
                    }
                }
                else {
                    diedPlayerCount++;
                    if (AreAllMonstersDead(m_monsterFarms[i].monsterMasters) == false) {
                        MainPlugin.DebugWarning("FarmingCombatState::IsRoundOver(); Owner Body Missing, Killing off monsters...");
                        TrueKillAllMonsters(m_monsterFarms[i].monsterMasters);
                    }
                }
            }
            bool allPlayersDead = (diedPlayerCount == m_roundCharacterMasters.Count);
            if (allMonstersDefeated || allPlayersDead) {
                if (AreAllMonstersSpawned()) {
                    MainPlugin.DebugWarning("FarmingCombatState::IsRoundOver(); allMonstersDefeated = " + allMonstersDefeated + " | allPlayersDead = " + allPlayersDead);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing the list afterwards makes AreAllMonstersDead return true for this farm on later
        /// checks.
        /// </summary>
        private void TrueKillAllMonsters(List<CharacterMaster> monsterMasters) {
            foreach (CharacterMaster characterMaster in monsterMasters) {
                if (characterMaster != null && characterMaster.GetBody() != null && characterMaster.GetBodyObject() != null) {
                    characterMaster.TrueKill();
                }
            }
            monsterMasters.Clear();
        }
        
        /// <summary>
        /// Null entries count as dead, and an empty list returns true.
        /// </summary>
        private bool AreAllMonstersDead(List<CharacterMaster> monsterMasters) {
            bool allMonstersDead = true;
            foreach (CharacterMaster cm in monsterMasters) {
                if (cm != null && !cm.IsDeadAndOutOfLivesServer()) {
                    allMonstersDead = false;
                }
            }
            return allMonstersDead;
        }

        /// <summary>
        /// Each AI player gets the round's full money reward plus a random 20 to 80 percent time
        /// bonus, both scaled. With a reward of 400, a roll of 0.5 and level 4, that is (400 + 200)
        /// * 1.2 = 720.
        /// </summary>
        protected override void OnRoundEnd() {
            for (int i = 0; i < AccessKombatArenaInstance().m_currentAICharacterMasters.Count; i++) {
                CharacterMaster aiMaster = AccessKombatArenaInstance().m_currentAICharacterMasters[i];
                uint bonusMoney = FarmingDataContainer.GetCurrentFarmingRoundData(AccessKombatArenaInstance().GetFarmingLevel()).GetTotalMoneyReward();
                bonusMoney += GetBonusMoneyFromTime(UnityEngine.Random.Range(0.2f, 0.8f));
                AccessKombatArenaInstance().GrantMoney(aiMaster, MultiplyMoneyEarnt(bonusMoney));
            }

            TeleportAllCombatantsBackToWaitingArea();

            AccessKombatArenaInstance().ReturnToLobbyWaitDuelState();
        }

        /// <summary>
        /// Runs every frame for farms whose owner still has a body. Each living monster gets a
        /// BonusStatHandler if it lacks one, plus a damage bundle scaled by the farming difficulty
        /// rule.
        /// </summary>
        private void UpdateCurrentMonsters() {
            foreach (MonsterFarm monsterFarm in m_monsterFarms) {
                if (monsterFarm.owningCharacterMaster != null && monsterFarm.owningCharacterMaster.GetBody() != null) {
                    foreach (CharacterMaster monsterMaster in monsterFarm.monsterMasters) {
                        if (monsterMaster != null) {
                            CharacterBody monsterBody = monsterMaster.GetBody();
                            if (monsterBody != null) {
                                BonusStatHandler statHandler = monsterBody.gameObject.GetComponent<BonusStatHandler>();
                                if (statHandler == null)
                                    statHandler = monsterBody.gameObject.AddComponent<BonusStatHandler>();
                                
                                int rank = 0;
                                if (NetworkedGameModeManager.instance != null)
                                    rank = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.farmingDifficulty;
                                
                                // A difficulty of 0 leaves damage at 1x. Each step adds
                                // FARMING_DIFFICULTY_DAMAGE_MULT_INTERVAL.
                                float statMult = 1f + rank * KingKombatArenaMainPlugin.FARMING_DIFFICULTY_DAMAGE_MULT_INTERVAL;
                                
                                statHandler.m_forceStatChanges = true;
                                BonusStatBundle bsb = new BonusStatBundle("FARMINGDIFFICULTY_BSB", null, 0f);
                                
                                BonusStat bonusStat = new BonusStat("damage", 0f, statMult);
                                bsb.AddBonusStat(ref bonusStat);
                                
                                statHandler.AddBonusStatBundle(bsb);

                                if (m_overtimeActive) {
                                    // The multiplier is 1 when the timer ratio is 0.5 and 2 when
                                    // it reaches 0. The three boosted stats therefore scale by 2
                                    // to 4 times.
                                    float mult = 1f + 2f * (0.5f - GetRoundTimerRatio());
                                    statHandler.m_forceStatChanges = true;
                                    BonusStatBundle bsb2 = new BonusStatBundle("MONSTERBOOST_BSB", BaseAssets.Aura_KK_FX, 0f);
                                    
                                    bonusStat = new BonusStat("moveSpeed", 0f, 2f * mult);
                                    bsb2.AddBonusStat(ref bonusStat);
                                    
                                    bonusStat = new BonusStat("attackSpeed", 0f, 2f * mult);
                                    bsb2.AddBonusStat(ref bonusStat);
                                    
                                    bonusStat = new BonusStat("damage", 0f, 2f * mult);
                                    bsb2.AddBonusStat(ref bonusStat);
                                    
                                    statHandler.AddBonusStatBundle(bsb2);
                                }
                                
                                // A monster that the owner's body can see has its AI enemy set to
                                // that owner, which keeps it on its own farm's player.
                                if (monsterFarm.owningCharacterMaster.GetBody().GetVisibilityLevel(monsterBody) == VisibilityLevel.Visible) {
                                    monsterMaster.GetComponent<BaseAI>().currentEnemy.gameObject = monsterFarm.owningCharacterMaster.GetBody().gameObject;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These three hooks stay active only while this state runs. OnExit must remove each one.
        /// </summary>
        public override void OnEnter() {
            base.OnEnter();           
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage_Hook;
            On.RoR2.MasterSummon.Perform += MasterSummon_Perform_Hook;
            IL.RoR2.GlobalEventManager.OnCharacterDeath += GlobalEventManager_OnCharacterDeath_GhorsTome_ILHook;
        }
        
        /// <summary>
        /// Finds the load of the money-pack prefab path, removes 15 instructions from the cursor,
        /// and passes local 16 as a CharacterMaster to a delegate. That delegate pays 25 + round(2
        /// * farming level), so level 5 pays 35. This sum is granted directly and does not go
        /// through MultiplyMoneyEarnt.
        /// </summary>
        private void GlobalEventManager_OnCharacterDeath_GhorsTome_ILHook(ILContext il) {
            ILCursor c = MainPlugin.CreateILHook(il, x => x.MatchLdstr("Prefabs/NetworkedObjects/BonusMoneyPack"));
            c.RemoveRange(15);
            
            c.Emit(OpCodes.Ldloc, 16);
            c.EmitDelegate<Action<CharacterMaster>>(characterMaster => {
                if (characterMaster != null) {
                    AccessKombatArenaInstance().GrantMoney(characterMaster, (uint)(25 + Mathf.RoundToInt(2f * AccessKombatArenaInstance().GetFarmingLevel())));
                }
            });
        }
        
        /// <summary>
        /// Monster-team masters produced by a summon, and their bodies, are registered through
        /// AddSpawnedGameObject alongside this round's other spawned objects.
        /// </summary>
        private CharacterMaster MasterSummon_Perform_Hook(On.RoR2.MasterSummon.orig_Perform orig, MasterSummon self) {
            CharacterMaster characterMaster = orig.Invoke(self);
            if (characterMaster != null) {
                if (characterMaster.teamIndex == TeamIndex.Monster) {
                    AddSpawnedGameObject(characterMaster.gameObject);
                    AddSpawnedGameObject(characterMaster.GetBody().gameObject);
                }
            }
            return characterMaster;
        }

        /// <summary>
        /// Returning before orig.Invoke drops the hit entirely. That happens when both sides are on
        /// CHARACTER_TEAM_INDEX, or when a farm's monster is hit by anyone other than that farm's
        /// owner or a minion the owner holds. Attackers without a body, team or master pass
        /// straight through.
        /// </summary>
        private void HealthComponent_TakeDamage_Hook(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo) {
            if (self != null && self.body != null && self.body.teamComponent != null && self.body.master != null && damageInfo.attacker != null) {
                CharacterBody other = damageInfo.attacker.GetComponent<CharacterBody>();
                if (other != null && other.teamComponent != null && other.master != null) {
                    if (self.body.teamComponent.teamIndex == KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX && other.teamComponent.teamIndex == KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX) {
                        return;
                    }
                    if (self.body.teamComponent.teamIndex == TeamIndex.Monster) {
                        // prevent player attack others target
                        foreach (MonsterFarm monsterFarm in this.m_monsterFarms) {
                            if (monsterFarm.monsterMasters.Contains(self.body.master)) {
                                // See if what attacked the monster is the owner of the farm, or a minion owned by the owner of the farm
                                MinionOwnership minionOwnership = other.master.minionOwnership;
                                CharacterMaster attackerOwnerMaster = null;
                                if (minionOwnership != null) {
                                    attackerOwnerMaster = minionOwnership.ownerMaster;
                                }
                                bool isActualAttacker = (other.master == monsterFarm.owningCharacterMaster);
                                bool isActualAttackerOwner = ((attackerOwnerMaster != null) && (attackerOwnerMaster == monsterFarm.owningCharacterMaster));
                                // The break only leaves the farm search. Allowed damage still
                                // reaches orig.Invoke below.
                                if (isActualAttacker || isActualAttackerOwner)
                                    break; // allow attack and break out
                                return; // banish attacker
                            }
                        }
                    }

                    if (other.teamComponent.teamIndex == TeamIndex.Monster) {
                        damageInfo.damage *= 1f;
                    }
                }
            }

            orig.Invoke(self, damageInfo);
        }
        
        /// <summary>
        /// Rolls one boss-tier pickup and gives its item to the body's inventory, or to the
        /// master's inventory if the body has none. The winnings are announced to all players.
        /// </summary>
        private void RewardBossItemsToPlayer(CharacterMaster characterMaster) {
            if (characterMaster != null) {
                CharacterBody characterBody = characterMaster.GetBody();
                if (characterBody != null) {
                    Inventory inventory = characterBody.inventory;
                    if (inventory == null) {
                        inventory = characterMaster.inventory;
                    }
                    ItemDef itemDef = ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(LobbyShopHandler.GeneratePickupIndexes(EChestType.BOSS, 1)[0]).itemIndex);
                    inventory.GiveItem(itemDef, 1);
                    MainPlugin.SendChatMessageToAll(MainPlugin.GetBestMasterName(characterMaster) + " was granted a boss item: " + Util.GenerateColoredString(Language.GetString(itemDef.nameToken), ColorCatalog.GetColor(ColorCatalog.ColorIndex.BossItem)));
                }
            }
        }

        /// <summary>
        /// Spawning is processed each frame until the queue empties. The first frame it is empty,
        /// players are teleported in and the timer is restarted. After that, the timer reaching
        /// exactly zero starts overtime once, with half the round time.
        /// </summary>
        public override void OnUpdate() {
            base.OnUpdate();
            if (MainPlugin.DEBUG_MODE) {
                if (Input.GetKeyDown(KeyCode.Keypad1)) {
                    foreach (MonsterFarm monsterFarm in m_monsterFarms) {
                        TrueKillAllMonsters(monsterFarm.monsterMasters);
                    }
                }
            }
            if (this.m_startedSpawningMonsters) {
                ProcessFarmMonsterSpawnRequests();
                if (AreAllMonstersSpawned() == true) {
                    if (this.m_finishedSpawningMonsters == false) {
                        this.m_finishedSpawningMonsters = true;
                        OnFinishedSpawningMonsters();
                    }
                    if (m_finishedSpawningMonsters) {
                        if (this.m_overtimeActive == false) {
                            if (GetRoundTimerRatio() == 0f) {
                                this.m_overtimeActive = true;
                                SetRoundTimer(GetMaxRoundTime() / 2f);
                            }
                        }
                    }
                }
            }
            // Both run every frame, during spawning and after.
            UpdateCurrentPlayers();
            UpdateCurrentMonsters();
        }
        
        /// <summary>
        /// Only during overtime and only once its timer hits zero: every farm owner who hasn't
        /// finished is forced to die. The round can then end through IsRoundOver's all-players-dead
        /// branch.
        /// </summary>
        private void UpdateCurrentPlayers() {
            if (m_overtimeActive) {
                if (GetRoundTimerRatio() == 0f) {
                    for (int i = 0; i < m_monsterFarms.Length; i++) {
                        if (!m_monsterFarms[i].finishedFarm) {
                            CharacterMaster owningCharacterMaster = m_monsterFarms[i].owningCharacterMaster;
                            if (owningCharacterMaster != null) {
                                CharacterBody body = owningCharacterMaster.GetBody();
                                if (body != null) {
                                    HealthComponent healthComponent = body.healthComponent;
                                    if (healthComponent != null) {
                                        healthComponent.Suicide(null, null, default(DamageTypeCombo));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Participant i goes to farming area i, the same area that ProcessFarmMonsterSpawnRequest
        /// used for farm i's monsters. The timer reset makes the farming time start only after
        /// spawning.
        /// </summary>
        private void OnFinishedSpawningMonsters() {
            for (int i = 0; i < m_roundCharacterMasters.Count; i++) {
                CharacterMaster characterMaster = m_roundCharacterMasters[i];
                if (characterMaster != null) {
                    CharacterBody body = characterMaster.GetBody();
                    if (body != null) {
                        KingKombatArenaMainPlugin.TeleportBodyToFarmingArea(body.gameObject, i);
                    }
                }
            }

            ResetRoundTimer();
        }

        /// <summary>
        /// Requires the started flag, so the empty queue before StartRound isn't taken as a
        /// finished spawn phase.
        /// </summary>
        private bool AreAllMonstersSpawned() {
            return (m_farmMonsterSpawnRequests.Count == 0) && this.m_startedSpawningMonsters;
        }

        /// <summary>
        /// At most one request is spawned per call. The timer is then refilled from the configured
        /// interval and counted down by frame time.
        /// </summary>
        private void ProcessFarmMonsterSpawnRequests() {
            if (m_farmMonsterSpawnRequests.Count > 0) {
                if (m_spawnMonsterTimer <= 0f) {
                    ProcessFarmMonsterSpawnRequest(m_farmMonsterSpawnRequests[0]);
                    m_farmMonsterSpawnRequests.RemoveAt(0);
                    m_spawnMonsterTimer = Configuration.FarmingSpawnDelayInterval.Value;
                }  
            }
            m_spawnMonsterTimer -= Time.deltaTime;
            // Clamping between 0 and itself keeps the countdown from going below zero, so a long
            // frame doesn't build up spare spawns.
            m_spawnMonsterTimer = Mathf.Clamp(m_spawnMonsterTimer, 0f, m_spawnMonsterTimer);
        }

        /// <summary>
        /// A failed spawn is dropped, because the caller has already removed the request. That farm
        /// then holds fewer monsters than planned.
        /// </summary>
        private void ProcessFarmMonsterSpawnRequest(FarmMonsterSpawnRequest farmMonsterSpawnRequest) {
            CharacterMaster owningCharacterMaster = m_monsterFarms[farmMonsterSpawnRequest.monsterFarmIndex].owningCharacterMaster;
            GameObject monsterObject = AccessKombatArenaInstance().SpawnEnemyMonster(farmMonsterSpawnRequest.farmableMonsterData.monsterSpawnCard, KingKombatArenaMainPlugin.GetFarmingAreaSpawn(farmMonsterSpawnRequest.monsterFarmIndex));
            
            if (monsterObject == null) {
                MainPlugin.DebugError("FarmignCombatState::ProcessFarmMonsterSpawnRequest(); Failed to spawn monster; something went wrong");
                return;
            }
            MainPlugin.DebugLog($"FarmignCombatState::ProcessFarmMonsterSpawnRequest(); Spawned Monster transform.position={monsterObject.transform.position}");

            CharacterMaster monsterMaster = monsterObject.GetComponent<CharacterMaster>();
            // The closure captures the owner and reward at spawn time, so each death pays the farm
            // that spawned this monster.
            monsterMaster.onBodyDeath.AddListener(() => OnMonsterBodyDeath(owningCharacterMaster, farmMonsterSpawnRequest.farmableMonsterData.moneyReward));
            
            m_monsterFarms[farmMonsterSpawnRequest.monsterFarmIndex].monsterMasters.Add(monsterMaster);
            
            // Elite status comes from giving the monster the elite's equipment, when the elite
            // definition has one.
            if (farmMonsterSpawnRequest.farmableMonsterData.eliteDef != null) {
                EquipmentDef eliteEquipmentDef = farmMonsterSpawnRequest.farmableMonsterData.eliteDef.eliteEquipmentDef;
                EquipmentIndex eliteEquipmentIndex = (eliteEquipmentDef != null ? eliteEquipmentDef.equipmentIndex : EquipmentIndex.None);
                if (eliteEquipmentIndex != EquipmentIndex.None) {
                    monsterMaster.inventory.SetEquipmentIndex(eliteEquipmentIndex);
                }
            }
        }
        
        /// <summary>
        /// The monster team levels up after every farming round, and the player team only when the
        /// farming level is even. Boss rounds reward each master returned by
        /// GenerateAvailableCharacterMasters. base.OnExit runs last.
        /// </summary>
        public override void OnExit() {
            LevelUpMonsterTeam();
            if (AccessKombatArenaInstance().GetFarmingLevel() % 2 == 0) {
                LevelUpPlayerTeam();
            }
            On.RoR2.HealthComponent.TakeDamage -= HealthComponent_TakeDamage_Hook;
            On.RoR2.MasterSummon.Perform -= MasterSummon_Perform_Hook;
            IL.RoR2.GlobalEventManager.OnCharacterDeath -= GlobalEventManager_OnCharacterDeath_GhorsTome_ILHook;
            
            if (GetCurrentFarmingRoundData().isBossRound) {
                List<CharacterMaster> aliveCharacters = GenerateAvailableCharacterMasters();
                for (int i = 0; i < aliveCharacters.Count; i++) {
                    this.RewardBossItemsToPlayer(aliveCharacters[i]);
                }
            }
            base.OnExit();
        }

        public override void OnGUI() {
            base.OnGUI();
        }
    }
}
