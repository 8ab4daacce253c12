/*
 * Runs one arena duel as a combat state. StartRound puts the listed masters into the arena on
 * opposing teams. IsRoundOver reports the round over once any duelist is down or missing, or the
 * timer has run out. OnRoundEnd then picks a winner: the living duelist, or on timeout the one
 * with the most health. It pays a reward from the round number and bet pool, records each result
 * and stamps the end time, and three seconds later OnUpdate sends the winner to the waiting area
 * and returns the arena to its lobby state. Between OnEnter and OnExit, global hooks change
 * healing, stun and shock durations and several item effects for every body.
 */
using NS_KingModUtilities;
using NS_KingKombatArena;
using RoR2;
using MonoMod.Cil;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
    /// <summary>
    /// Also keeps a set of shock zones so that the static shock frequency it changes can be put
    /// back when those zones end or the duel exits.
    /// </summary>
    public class DuelCombatState : CombatBaseState
    {
        public DuelCombatState() { }

        /// <summary>
        /// Entry i is set once countdown number i + 1 has been announced, so each number plays at
        /// most once per duel.
        /// </summary>
        private bool[] m_announcerSaidCountdown = new bool[COUNTDOWN_COUNT];

        /// <summary>
        /// A value of -1 means the duel has not ended. OnRoundEnd stores Time.time here, and
        /// HasDuelEnded and the three-second exit delay read it.
        /// </summary>
        private float m_timeDuelEnded = -1f;

        /// <summary>
        /// Base payout to the winner before the per-round growth, the bet dividend, the trait bonus
        /// and the jackpot doubling are applied.
        /// </summary>
        public const uint DUEL_WINNER_BASE_REWARD = 100;

        /// <summary>
        /// Adds 5% of the base reward for each round after the first. In round 5 the base becomes
        /// 100 × 1.2 = 120.
        /// </summary>
        public const float DUEL_WINNER_BASE_REWARD_MULT_PER_ROUND = 0.05f;

        /// <summary>
        /// Share of the total bet pool added to the winner's reward. The razor wire and healing
        /// ward hooks also use this 0.25 as their heal factor, so changing it changes those too.
        /// </summary>
        private const float DUEL_WINNER_BET_DIVIDEND_MULT = 0.25f;

        /// <summary>
        /// Becomes true the first time CanAIPlayersBeActive holds. OnUpdate then switches from the
        /// intro phase to the countdown and end-of-duel phase.
        /// </summary>
        private bool m_duelStarted;

        /// <summary>
        /// Cached in StartRound. It picks the arena music in OnDuelStarted and suppresses the
        /// winner's above-head effect in OnRoundEnd.
        /// </summary>
        private bool m_isFinalBattle;

        private bool m_announcerSaidDuelIntroSound;

        private const int COUNTDOWN_COUNT = 10;

        /// <summary>
        /// Set only when a winner exists. OnUpdate moves this body to the waiting area after the
        /// post-duel delay if it is still alive.
        /// </summary>
        private RoR2.CharacterBody m_winnerBody;

        /// <summary>
        /// Seconds between the stamped end of the duel and the teleport and return to the lobby
        /// state.
        /// </summary>
        private const float TIME_AFTER_DUEL = 3f;

        /// <summary>
        /// Internal wrappers that give other types in the assembly the round-over and duel-ended
        /// checks, which are protected or private here.
        /// </summary>
        internal bool IsDuelRoundOver()
        {
            return IsRoundOver();
        }
        internal bool HasDuelEndedForAI()
        {
            return HasDuelEnded();
        }

        /// <summary>
        /// Made in OnEnter and cleared in OnExit. Every call through it uses ?., so calls made
        /// while it is null do nothing.
        /// </summary>
        private DuelCombatAIController m_duelAIController;

        // Shock zones whose OnEnter halved shockFrequency during this duel and have not exited yet.
        private readonly HashSet<EntityStates.CaptainSupplyDrop.ShockZoneMainState> m_halvedShockZones = new HashSet<EntityStates.CaptainSupplyDrop.ShockZoneMainState>();


        public override string GetDisplayName()
        {
            return "Dueling";
        }

        /// <summary>
        /// The duel's round length comes from the arena rules' duelTimeLimit, not from a constant
        /// here.
        /// </summary>
        protected override float GetMaxRoundTime()
        {
            return AccessKombatArenaInstance().GetKombatArenaRules().duelTimeLimit;
        }

        /// <summary>
        /// Turns true one second before the configured start immunity time ends. With an immunity
        /// time of 5, this holds once m_stateTime passes 4, which is also when OnUpdate starts the
        /// duel and removes immunity.
        /// </summary>
        public override bool CanAIPlayersBeActive()
        {
            return m_stateTime > NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.duelStartImmunityTime - 1f;
        }

        /// <summary>
        /// Teleports each duelist's body to a combat spot by its list index and readies its AI. It
        /// then splits the first two masters onto two teams and sends the updated game mode data.
        /// </summary>
        protected override void StartRound()
        {
            MainPlugin.DebugLog("StartRound()");
            // A null master is logged and skipped. A master without a body is still given AI
            // preparation but is not teleported.
            for(int i = 0; i < m_roundCharacterMasters.Count; i++)
            {
                var master = m_roundCharacterMasters[i];
                if (master == null)
                {
                    MainPlugin.DebugWarning("StartRound(); Round Character Master is null?!?!?");
                }

                if (master != null)
                {
                    MainPlugin.DebugLog(master.name + " | IsDeadAndOutOfLivesServer() = " + master.IsDeadAndOutOfLivesServer());
                    var body = master.GetBody();
                    if(body == null)
                    {
                        MainPlugin.DebugWarning("StartRound(); Round Character Master Has No Body?!?!?");
                    }
                    else
                    {
                        KingKombatArenaMainPlugin.TeleportBodyToCombatArea(body.gameObject, i);
                    }

                    // GetComponent gives null when the master has no BaseAI, and that null is
                    // passed on to PrepareDuelistAI.
                    RoR2.CharacterAI.BaseAI duelistAI = master.GetComponent<RoR2.CharacterAI.BaseAI>();
                    m_duelAIController?.PrepareDuelistAI(duelistAI);
                }
            }
            // Indexes 0 and 1 assume at least two masters; a master without a body is left for
            // IsRoundOver to count as down. Putting them on separate teams makes the two duelists
            // hostile to each other.
            m_roundCharacterMasters[0].teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;
            if (m_roundCharacterMasters[0].GetBody() != null)
                m_roundCharacterMasters[0].GetBody().teamComponent.teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM_INDEX;
            m_roundCharacterMasters[1].teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM2_INDEX;
            if (m_roundCharacterMasters[1].GetBody() != null)
                m_roundCharacterMasters[1].GetBody().teamComponent.teamIndex = KingKombatArenaMainPlugin.CHARACTER_TEAM2_INDEX;
            // Read once here so the whole duel uses the same final-battle value.
            m_isFinalBattle = NetworkedGameModeManager.instance.IsFinalBattle();

            // Called after the team changes so the data sent reflects the new teams.
            NetworkedGameModeManager.instance.ForcePrepareAndSendData();
        }

        /// <summary>
        /// Counts a duelist as down when its body is dead or missing, so a disconnected player ends
        /// the round just as a death would.
        /// </summary>
        protected override bool IsRoundOver()
        {
            int downedCount = 0;
            for(int i = 0; i < m_roundCharacterMasters.Count; i++)
            {
                RoR2.CharacterBody currCharacterBody = m_roundCharacterMasters[i].GetBody();
                if (currCharacterBody != null)
                {
                    if (!currCharacterBody.healthComponent.alive)
                    {
                        downedCount++;
                    }
                }
                else
                {
                    downedCount++;
                    MainPlugin.DebugWarning("DuelCombatState::IsRoundOver(); Duelist Body Missing, probably dead/disconnected...");
                }
            }
            
            // A single downed duelist is enough; the round does not wait for the others to fall.
            return downedCount > 0 || HasRoundTimerElapsed();
        }

        
        /// <summary>
        /// Decides the result and pays out. The HasDuelEnded guard makes later calls return at
        /// once, because the end time is stamped at the bottom.
        /// </summary>
        protected override void OnRoundEnd()
        {
            // Returns early once m_timeDuelEnded has been stamped, so rewards and history are not
            // applied twice.
            if(HasDuelEnded())
            {
                return;
            }

            MainPlugin.DebugLog("OnRoundEnd()");

            EDuelResult duelResult = EDuelResult.KO;
            RoR2.CharacterBody winnerBody = null;

            // The winner here is the last living duelist in list order. If none are alive,
            // winnerBody stays null and the result is a draw, still counted as a KO.
            int livingDuelistCount = 0;
            for (int i = 0; i < m_roundCharacterMasters.Count; i++)
            {
                RoR2.CharacterBody currCharacterBody = m_roundCharacterMasters[i].GetBody();
                if (currCharacterBody != null && currCharacterBody.healthComponent.alive)
                {
                    livingDuelistCount++;
                    winnerBody = currCharacterBody;
                }
            }

            // A timeout decision happens only when every duelist is still alive and the timer has
            // elapsed. Inside this branch every body is therefore non-null, which the loops below
            // rely on.
            if (livingDuelistCount == m_roundCharacterMasters.Count && HasRoundTimerElapsed())
            {
                duelResult = EDuelResult.TIMEOUT;
                winnerBody = null;
                MainPlugin.DebugLog("OnRoundEnd(); Result: Timer Ran Out | Deciding Winner by Health");
                List<float> healthList = new List<float>();
                float maxRemainingHealthFraction = 0f;
                for (int i = 0; i < m_roundCharacterMasters.Count;i++)
                {
                    RoR2.CharacterBody currCharacterBody = m_roundCharacterMasters[i].GetBody();
                    // Every duelist's fraction is recorded for the equality check below. A later
                    // body replaces the pick only when its combined health fraction is strictly
                    // higher. A body at fraction 0 is never picked here.
                    if (currCharacterBody != null)
                        healthList.Add(currCharacterBody.healthComponent.combinedHealthFraction);
                    if(currCharacterBody != null && currCharacterBody.healthComponent.combinedHealthFraction > maxRemainingHealthFraction)
                    {
                        maxRemainingHealthFraction = currCharacterBody.healthComponent.combinedHealthFraction;
                        winnerBody = currCharacterBody;
                    }
                }

                // Falls back to raw health if any later fraction equals the first one. With two
                // duelists at 0.5 and 0.5, the winner is reset to null here.
                for (int i = 1; i < healthList.Count; i++)
                {
                    if (healthList[i] == healthList[0])
                    {
                        winnerBody = null;
                        MainPlugin.DebugLog("OnRoundEnd(); All Health Fractions are the same; calculate winner based on health value");
                        break;
                    }
                }

                // This is reached when no body was picked by fraction, or when the fractions are
                // equal. The highest raw health
                // wins; if every body has zero health, winnerBody stays null and the round is a
                // draw.
                if (winnerBody == null)
                {
                    float maxRemainingHealth = 0f;
                    for (int i = 0; i < m_roundCharacterMasters.Count; i++)
                    {
                        RoR2.CharacterBody currCharacterBody = m_roundCharacterMasters[i].GetBody();
                        if (currCharacterBody != null && currCharacterBody.healthComponent.health > maxRemainingHealth)
                        {
                            maxRemainingHealth = currCharacterBody.healthComponent.health;
                            winnerBody = currCharacterBody;
                        }
                    }
                }

                // Kills every body except the chosen winner, so a timeout ends like a KO. If no
                // winner was found, every duelist is killed.
                for (int i = 0; i < m_roundCharacterMasters.Count; i++)
                {
                    RoR2.CharacterBody currCharacterBody = m_roundCharacterMasters[i].GetBody();
                    if (currCharacterBody != winnerBody)
                    {
                        currCharacterBody.healthComponent.Suicide(null, null, DamageType.Generic);
                    }
                }
            }
            else
            {
                MainPlugin.DebugLog("OnRoundEnd(); Result: Opponent Died");
            }

            if(winnerBody != null)
            {
                MainPlugin.DebugLog("ROUND WINNER:  " + winnerBody.GetUserName() + " | " + winnerBody.master.name);
                // A ref local, so AddDuelResult and the trait check act on the stored participant
                // entry.
                ref ParticipantData participantData = ref NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(winnerBody.master);
                
                // Example: a bet pool of 400 gives a dividend of round(400 × 0.25) = 100.
                uint betDividendRewardAmount = (uint)(Mathf.RoundToInt(NetworkedGameModeManager.instance.m_betManager.GetTotalBetPool() * DUEL_WINNER_BET_DIVIDEND_MULT));
                // Continuing the example in round 5: round(100 × 1.2) = 120, plus the 100
                // dividend, gives 220. RoundToInt yields an int, which is cast to uint.
                uint winnerReward = (uint)(Mathf.RoundToInt(DUEL_WINNER_BASE_REWARD * (1f + DUEL_WINNER_BASE_REWARD_MULT_PER_ROUND * (NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.currentRound - 1)))) + betDividendRewardAmount;
                string winMessage;
                if (participantData.HasTrait("DuelistTrait"))
                {
                    // The bonus is the reward scaled by DUEL_MONEY_WIN_MULT minus the reward
                    // itself, so only the extra part is added.
                    uint traitBonus = (uint)(Mathf.RoundToInt(((float)winnerReward) * DuelistTrait.DUEL_MONEY_WIN_MULT - winnerReward));
                    winnerReward += traitBonus;

                }

                winMessage = $"{participantData.GetBestMasterName()} won the Duel and ";

                // A winner who placed no bet gets double: the 220 from the example becomes 440,
                // announced as a jackpot. Otherwise the amount is announced as bet dividends.
                if (NetworkedGameModeManager.instance.m_betManager.GetTotalBetAmount(winnerBody.master) == 0)
                {
                    winnerReward *= 2;
                    winMessage += "earned Jackpot: $" + RoR2.Util.GenerateColoredString(winnerReward.ToString("n0"), ColorCatalog.GetColor(ColorCatalog.ColorIndex.Money));
                }
                else
                {
                    winMessage += "earned bet dividends: $" + RoR2.Util.GenerateColoredString(winnerReward.ToString("n0"), ColorCatalog.GetColor(ColorCatalog.ColorIndex.Money));
                }

                MainPlugin.SendChatMessageToAll(winMessage);

                AccessKombatArenaInstance().GrantMoney(winnerBody.master, winnerReward);

                // Bets are settled after the direct reward has been granted.
                NetworkedGameModeManager.instance.m_betManager.ProcessWinnings(winnerBody.master);

                participantData.AddDuelResult(true);
                NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.lastWinnerParticipantDataIndex = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.FindParticipantDataIndex(winnerBody.master);

                // The above-head effect is skipped in the final battle and when IsLastOneStanding
                // holds. The fanfare, cleanse and immunity below apply in every win.
                if (!m_isFinalBattle && !IsLastOneStanding())
                {
                    NetworkedGameModeManager.instance.CallCmdSpawnAboveHeadFX(winnerBody.gameObject, KingKombatArenaAssets.WinnerDuelFXGO.name, 5f);
                }
                NetworkedGameModeManager.instance.CallCmdPlaySoundEvent(winnerBody.gameObject, KombatArenaSounds.ka_duelwinfanfare);
                // Cleanses the winner and makes it immune, so it cannot be hurt during the three
                // seconds before it is moved to the waiting area.
                RoR2.Util.CleanseBody(winnerBody, true, false, true, true, false, true);
                winnerBody.AddBuff(RoR2.RoR2Content.Buffs.Immune);
                m_winnerBody = winnerBody;
            }
            else
            {
                MainPlugin.DebugLog("ROUND DRAW! : duelResult = " + duelResult);
                // No duelist won, so no bet pays out, but the bets are still cleared.
                NetworkedGameModeManager.instance.m_betManager.ProcessWinnings(null);
            }

            //Process participant history
            List<RoR2.CharacterMaster> duelLosers = new List<RoR2.CharacterMaster>();
            // Every round master except the winner gets a loss recorded. On a draw, all of them
            // do.
            duelLosers.AddRange(m_roundCharacterMasters);
            if(winnerBody != null)
            {
                duelLosers.Remove(winnerBody.master);
            }
            foreach(RoR2.CharacterMaster loser in duelLosers)
            {
                NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(loser).AddDuelResult(false);
            }

            // A KO, including a double-KO draw, plays the KO announcer line and video. A timeout
            // plays only the timeout line.
            switch (duelResult)
            {
                case EDuelResult.KO:
                    OnRoundEnd_KO();
                    break;
                case EDuelResult.TIMEOUT:
                    NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_timeout);
                    break;
                default:
                    break;
            }

            // Stamps the end time that HasDuelEnded and the OnUpdate delay read, then pauses the
            // round timer.
            m_timeDuelEnded = Time.time;
            SetPauseTimer(true);
        }

        private void OnRoundEnd_KO()
        {
            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_ko);
            NetworkedGameModeManager.instance.CallRpcAllPlayVideoClip("KO");
        }

        /// <summary>
        /// The AI controller is created before base.OnEnter, then started after the intro music.
        /// The hooks are installed last.
        /// </summary>
        public override void OnEnter()
        {
            m_duelAIController = new DuelCombatAIController(this);
            base.OnEnter();
            NetworkedGameModeManager.instance.CallCmdPlayMusicEvent(NetworkedGameModeManager.instance.gameObject, KombatArenaSounds.ka_duel_intro_anthem);
            m_duelAIController.OnEnter();
            EnableHooks();
        }

        /// <summary>
        /// Subscribes static MonoMod hooks, so while this state is active they change behaviour for
        /// every body in the run, not just the duelists. The plain stun hook is added only when the
        /// stuns-and-shocks setting is on.
        /// </summary>
        private void EnableHooks()
        {
            if (Configuration.EnableStunsAndShocksDuringDuels.Value)
            {
                On.RoR2.SetStateOnHurt.OnTakeDamageServer += SetStateOnHurt_OnTakeDamageServer_Hook;
            }
            // Every HealthComponent.Heal call is scaled, including heals issued by the healing
            // ward delegate below.
            On.RoR2.HealthComponent.Heal += HealthComponent_Heal_Hook;
            IL.RoR2.HealthComponent.TakeDamageProcess += HealthComponent_TakeDamageProcess_Planula_ILHook;
            IL.RoR2.HealthComponent.ServerFixedUpdate += HealthComponent_ServerFixedUpdate_NkuhanasOpinion_ILHook;
            IL.RoR2.Items.MushroomBodyBehavior.FixedUpdate += MushroomBodyBehavior_FixedUpdate_ILHook;
            IL.RoR2.CharacterBody.RemoveBuffInternal += CharacterBody_RemoveBuff_BuffIndex_Medkit_ILHook;
            On.RoR2.CharacterBody.AddTimedBuff_BuffDef_float += CharacterBody_AddTimedBuff_BuffDef_float_Hook;
            IL.RoR2.SetStateOnHurt.OnTakeDamageServer += SetStateOnHurt_OnTakeDamageServer_ILHook;
            IL.RoR2.SetStateOnHurt.OnTakeDamageServer += SetStateOnHurt_OnTakeDamageServer_StunGrenade_ILHook;
            IL.RoR2.HealingWard.HealOccupants += HealingWard_HealOccupants_ILHook;
            IL.RoR2.HealthComponent.TakeDamageProcess += HealthComponent_TakeDamageProcess_RazorWire_ILHook;
            On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.OnEnter += ShockZoneMainState_OnEnter_Hook;
            On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.OnExit += ShockZoneMainState_OnExit_Hook;
            IL.EntityStates.CaptainDefenseMatrixItem.DefenseMatrixOn.DeleteNearbyProjectile += DefenseMatrixOn_DeleteNearbyProjectile_ILHook;
        }

        /// <summary>
        /// Removes the hooks EnableHooks added. For each shock zone still active, it doubles the
        /// static frequency once, undoing that zone's halving, and then empties the set.
        /// </summary>
        private void DisableHooks()
        {
            if(Configuration.EnableStunsAndShocksDuringDuels.Value)
            {
                On.RoR2.SetStateOnHurt.OnTakeDamageServer -= SetStateOnHurt_OnTakeDamageServer_Hook;
            }

            On.RoR2.HealthComponent.Heal -= HealthComponent_Heal_Hook;
            IL.RoR2.HealthComponent.TakeDamageProcess -= HealthComponent_TakeDamageProcess_Planula_ILHook;
            IL.RoR2.HealthComponent.ServerFixedUpdate -= HealthComponent_ServerFixedUpdate_NkuhanasOpinion_ILHook;
            IL.RoR2.Items.MushroomBodyBehavior.FixedUpdate -= MushroomBodyBehavior_FixedUpdate_ILHook;
            IL.RoR2.CharacterBody.RemoveBuffInternal -= CharacterBody_RemoveBuff_BuffIndex_Medkit_ILHook;
            On.RoR2.CharacterBody.AddTimedBuff_BuffDef_float -= CharacterBody_AddTimedBuff_BuffDef_float_Hook;
            IL.RoR2.SetStateOnHurt.OnTakeDamageServer -= SetStateOnHurt_OnTakeDamageServer_ILHook;
            IL.RoR2.SetStateOnHurt.OnTakeDamageServer -= SetStateOnHurt_OnTakeDamageServer_StunGrenade_ILHook;
            IL.RoR2.HealingWard.HealOccupants -= HealingWard_HealOccupants_ILHook;
            IL.RoR2.HealthComponent.TakeDamageProcess -= HealthComponent_TakeDamageProcess_RazorWire_ILHook;
            On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.OnEnter -= ShockZoneMainState_OnEnter_Hook;
            On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.OnExit -= ShockZoneMainState_OnExit_Hook;
            IL.EntityStates.CaptainDefenseMatrixItem.DefenseMatrixOn.DeleteNearbyProjectile -= DefenseMatrixOn_DeleteNearbyProjectile_ILHook;
            foreach (var zone in m_halvedShockZones)
                EntityStates.CaptainSupplyDrop.ShockZoneMainState.shockFrequency *= 2f;
            m_halvedShockZones.Clear();
        }

        /// <summary>
        /// Replaces 24 instructions, starting five back from where CreateILHook leaves the cursor,
        /// with a delegate. The delegate is given local 14 as the ProjectileController and local 0
        /// as the Vector3 position.
        /// </summary>
        private void DefenseMatrixOn_DeleteNearbyProjectile_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdloc(14),
            x => x.MatchCallOrCallvirt<Component>("get_transform"),
            x => x.MatchCallOrCallvirt<Transform>("get_position"),
            x => x.MatchStloc(15),
            x => x.MatchLdloc(0),
            x => x.MatchStloc(16),
            }, debug: false);
            // The removed block is replaced whole. If the target method changes shape, the count
            // of 24 has to be checked again.
            c.Index -= 5;
            c.RemoveRange(24);

            c.Emit(Mono.Cecil.Cil.OpCodes.Ldloc, 14);
            c.Emit(Mono.Cecil.Cil.OpCodes.Ldloc, 0);
            // Grapple projectiles, meaning those with a ProjectileGrappleController, are left
            // untouched. Any other projectile gets a tracer effect, if the prefab is set, from its
            // position to the given point, and is then destroyed.
            c.EmitDelegate<Action<RoR2.Projectile.ProjectileController, Vector3>>((projectileController, vector) =>
            {
                bool createEffectAndDestroy = true;
                if (projectileController.GetComponent<RoR2.Projectile.ProjectileGrappleController>() != null)
                {
                    createEffectAndDestroy = false;
                }
                if (createEffectAndDestroy)
                {
                    Vector3 position = projectileController.transform.position;
                    Vector3 slowAreaPosition = vector;
                    if ((bool)EntityStates.CaptainDefenseMatrixItem.DefenseMatrixOn.tracerEffectPrefab)
                    {
                        EffectData effectData = new EffectData
                        {
                            origin = position,
                            start = slowAreaPosition
                        };
                        EffectManager.SpawnEffect(EntityStates.CaptainDefenseMatrixItem.DefenseMatrixOn.tracerEffectPrefab, effectData, transmit: true);
                    }
                    UnityEngine.Object.Destroy(projectileController.gameObject);
                }
            });
        }

        /// <summary>
        /// The original OnEnter runs first, and then this zone is recorded and the shared frequency
        /// is halved.
        /// </summary>
        private void ShockZoneMainState_OnEnter_Hook(On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.orig_OnEnter orig, EntityStates.CaptainSupplyDrop.ShockZoneMainState self)
        {
            orig(self);
            // shockFrequency is static and shared by every zone. Two zones active at once leave it
            // at a quarter until both exit. Each halving is recorded, and undone by that zone's
            // OnExit or, for a zone that outlives the duel, by DisableHooks.
            m_halvedShockZones.Add(self);
            EntityStates.CaptainSupplyDrop.ShockZoneMainState.shockFrequency *= 1f / 2f;
        }

        /// <summary>
        /// Doubles the frequency only for zones this state halved, keeping the static value
        /// balanced. For example, f becomes f/4 with two zones open and returns to f after both
        /// exit.
        /// </summary>
        private void ShockZoneMainState_OnExit_Hook(On.EntityStates.CaptainSupplyDrop.ShockZoneMainState.orig_OnExit orig, EntityStates.CaptainSupplyDrop.ShockZoneMainState self)
        {
            orig(self);
            // A zone placed before the duel was never halved, so it is not doubled.
            if (m_halvedShockZones.Remove(self))
                EntityStates.CaptainSupplyDrop.ShockZoneMainState.shockFrequency *= 2f;
        }

        /// <summary>
        /// Changes a constant inside TakeDamageProcess. The matched pattern holds a parentEgg item
        /// count multiplied by 15.
        /// </summary>
        private void HealthComponent_TakeDamageProcess_Planula_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdfld("RoR2.HealthComponent/ItemCounts", "parentEgg"),
            x => x.MatchConvR4(),
            x => x.MatchLdcR4(15f),
            x => x.MatchMul(),
            x => x.OpCode == Mono.Cecil.Cil.OpCodes.Ldloca || x.OpCode == Mono.Cecil.Cil.OpCodes.Ldloca_S,
            }, debug: false);
            // Steps back two instructions from where CreateILHook leaves the cursor and halves
            // that float operand. The cast requires it to be an ldc.r4; with the matched pattern,
            // 15 would become 7.5.
            c.Index -= 2;
            c.Next.Operand = (float)c.Next.Operand * 0.5f;
        }

        /// <summary>
        /// Scales a float constant in TakeDamageProcess that is matched as 1.6 followed by ldarg.0.
        /// </summary>
        private void HealthComponent_TakeDamageProcess_RazorWire_ILHook(ILContext il)
        {
            float healMult = DUEL_WINNER_BET_DIVIDEND_MULT;

            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[]
                    {
                        x => x.MatchLdcR4(1.6f),
                        x => x.MatchLdarg(0),
                    }
                );

            // Multiplies the operand one instruction back by 0.25. When that operand is the
            // matched 1.6, it becomes 0.4.
            c.Index -= 1;
            c.Next.Operand = (float)c.Next.Operand * healMult;
        }

        private void GlobalEventManager_OnCrit_Scythe_ILHook(ILContext il)
        {
            float healMult = 0.5f;

            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[]
            {
                x => x.MatchLdcR4(4f),
                x => x.MatchLdloc(2),
                x => x.MatchConvR4(),
                x => x.MatchLdcR4(4f),
            },
            debug: false);

            c.Next.Operand = ((float)c.Next.Operand) * 20f * 0.5f * healMult;
            c.Index -= 3;
            c.Next.Operand = ((float)c.Next.Operand) * 20f * 0.5f * healMult;
        }

        /// <summary>
        /// Swaps the ward's heal call for a delegate that takes the component, amount, proc chain
        /// mask and nonRegen flag from the stack.
        /// </summary>
        private void HealingWard_HealOccupants_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdloc(5),
            x => x.MatchLdloc(6),
            x => x.MatchLdloca(7),
            }, debug: false);
            // Skips the three matched loads plus one more instruction, then removes the next two
            // before emitting the delegate.
            c.Index += 4;
            c.RemoveRange(2);
            c.EmitDelegate<Action<RoR2.HealthComponent, float, RoR2.ProcChainMask, bool>>((healthComponent, healValue, procChainMask, nonRegen) =>
            {
                // The amount is quartered and then passed through the hooked Heal, so
                // HealingWardMult's 0.25 and HealingMultDuringDuels both apply. A 40-point ward
                // heal becomes 10 before the configured multiplier, and a null component gets no
                // heal.
                float healingWardMult = DUEL_WINNER_BET_DIVIDEND_MULT;
                healValue *= healingWardMult;
                if (healthComponent != null)
                {
                    healthComponent.Heal(healValue, procChainMask, nonRegen);
                }
            });
        }

        /// <summary>
        /// Replaces the 2-second SetStun argument in OnTakeDamageServer with the plugin's stun
        /// grenade duration.
        /// </summary>
        private void SetStateOnHurt_OnTakeDamageServer_StunGrenade_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdarg(0),
            x => x.MatchLdcR4(2f),
            x => x.MatchCallOrCallvirt<SetStateOnHurt>("SetStun"),
            }, debug: false);
            c.Index -= 1;
            c.Next.Operand = KingKombatArenaMainPlugin.S_STUN_GRENADE_DURATION;
        }

        /// <summary>
        /// Replaces the 5-second float loaded in OnTakeDamageServer, right after ldarg.0, with the
        /// plugin's PvP shock duration. The pattern requires ldarg.1 to follow it.
        /// </summary>
        private void SetStateOnHurt_OnTakeDamageServer_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdarg(0),
            x => x.MatchLdcR4(5f),
            x => x.MatchLdarg(1),
            }, debug: false);
            c.Index -= 1;
            c.Next.Operand = KingKombatArenaMainPlugin.S_PVP_SHOCK_DURATION;
        }

        /// <summary>
        /// After the original adds the buff, the PvP stun buff also gets a stun visual effect that
        /// is timed to the buff's duration.
        /// </summary>
        private void CharacterBody_AddTimedBuff_BuffDef_float_Hook(On.RoR2.CharacterBody.orig_AddTimedBuff_BuffDef_float orig, RoR2.CharacterBody self, RoR2.BuffDef buffDef, float duration)
        {
            orig(self, buffDef, duration);
            if (buffDef == KingKombatArenaMainPlugin.s_pvpStunBuffDef)
            {
                // The effect is parented to the body so it follows it. Its scale component and
                // every child particle system are set to the buff duration, and the object is
                // destroyed when that duration ends.
                GameObject stunVFX = GameObject.Instantiate(EntityStates.StunState.stunVfxPrefab, self.transform);
                var scalePS = stunVFX.GetComponent<RoR2.ScaleParticleSystemDuration>();
                scalePS.newDuration = duration;
                var particleSystems = stunVFX.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    ParticleSystem.MainModule main = particleSystems[i].main;
                    main.duration = duration;
                }
                GameObject.Destroy(stunVFX, duration);
            }
        }

        private void GlobalEventManager_OnHitEnemy_LeechingSeed_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdloc(20),
            x => x.MatchLdloc(19),
            x => x.MatchConvR4(),
            x => x.MatchLdarg(1),
            }, debug: false);
            c.Index -= 3;
            c.RemoveRange(10);
            c.Emit(Mono.Cecil.Cil.OpCodes.Ldloc, 20);
            c.Emit(Mono.Cecil.Cil.OpCodes.Ldloc, 19);
            c.Emit(Mono.Cecil.Cil.OpCodes.Ldarg_1);
            var procCoefficientField = typeof(RoR2.DamageInfo).GetField("procCoefficient");
            c.Emit(Mono.Cecil.Cil.OpCodes.Ldfld, procCoefficientField);
            c.Emit(Mono.Cecil.Cil.OpCodes.Ldloc, 21);
            c.EmitDelegate<Action<RoR2.HealthComponent, int, float, RoR2.ProcChainMask>>((healthComponent, itemCount, procCoeffecient, procChainMask) =>
            {
                float healMult = 0.9f;
                float healAmount = itemCount * procCoeffecient;
                healAmount *= 10 * healMult;

                if (healthComponent != null)
                {
                    healthComponent.Heal(healAmount, procChainMask, true);
                }
            });
        }

        /// <summary>
        /// Matches a divide by 10 that is stored to a local and followed by a load of 2.5, inside
        /// ServerFixedUpdate.
        /// </summary>
        private void HealthComponent_ServerFixedUpdate_NkuhanasOpinion_ILHook(ILContext il)
        {
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdcR4(10f),
            x => x.MatchDiv(),
            x => x.OpCode == Mono.Cecil.Cil.OpCodes.Stloc || x.OpCode == Mono.Cecil.Cil.OpCodes.Stloc_S || x.OpCode == Mono.Cecil.Cil.OpCodes.Stloc_0
            || x.OpCode == Mono.Cecil.Cil.OpCodes.Stloc_1 || x.OpCode == Mono.Cecil.Cil.OpCodes.Stloc_2 || x.OpCode == Mono.Cecil.Cil.OpCodes.Stloc_3,
            x => x.MatchLdcR4(2.5f),
            }, debug: false);

            // Divides the float operand at the cursor by 20. The expression evaluates as (operand
            // × 1) / 20, so 2.5 would become 0.125.
            c.Next.Operand = (float)c.Next.Operand * 1f / 20f;
        }

        /// <summary>
        /// Matches the two float constants 0.045 and 0.0225 in a row and scales two operands by 0.5
        /// × 0.83 = 0.415.
        /// </summary>
        private void MushroomBodyBehavior_FixedUpdate_ILHook(ILContext il)
        {
            float healMult = 0.83f;
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchLdcR4(0.045f),
            x => x.MatchLdcR4(0.0225f),
            }, debug: false);
            // Scales the operand at the cursor, then the one just before it. Applied to the
            // matched values, 0.045 becomes 0.018675 and 0.0225 becomes 0.0093375.
            c.Next.Operand = (float)c.Next.Operand * 0.5f * healMult;
            c.Index -= 1;
            c.Next.Operand = (float)c.Next.Operand * 0.5f * healMult;
        }

        /// <summary>
        /// Targets RemoveBuffInternal, using a pattern that stores local 0, loads 20, stores local
        /// 1 and then loads arg 0.
        /// </summary>
        private void CharacterBody_RemoveBuff_BuffIndex_Medkit_ILHook(ILContext il)
        {
            float healMult = 1f;
            ILCursor c = MainPlugin.CreateILHook(il, new Func<Mono.Cecil.Cil.Instruction, bool>[] {
            x => x.MatchStloc(0),
            x => x.MatchLdcR4(20f),
            x => x.MatchStloc(1),
            x => x.MatchLdarg(0),
            }, debug: false);
            c.Index -= 2;
            // Two ldc.r4 operands, four instructions apart, are each halved; healMult is 1.
            c.Next.Operand = (float)c.Next.Operand * 0.5f * healMult;
            c.Index += 4;
            c.Next.Operand = (float)c.Next.Operand * 0.5f * healMult;
        }

        /// <summary>
        /// Scales the amount of every heal by the configured duel healing multiplier before the
        /// original Heal runs, for regen and non-regen heals alike.
        /// </summary>
        private float HealthComponent_Heal_Hook(On.RoR2.HealthComponent.orig_Heal orig, RoR2.HealthComponent self, float amount, RoR2.ProcChainMask procChainMask, bool nonRegen)
        {
            amount *= Configuration.HealingMultDuringDuels.Value;
            if (!nonRegen)
            {
                amount *= 1f;
            }
            return orig(self, amount, procChainMask, nonRegen);
        }

        /// <summary>
        /// Lets bodies that normally cannot be stunned take stuns during duels. It turns
        /// canBeStunned on only for the original call and then restores the false value.
        /// </summary>
        private void SetStateOnHurt_OnTakeDamageServer_Hook(On.RoR2.SetStateOnHurt.orig_OnTakeDamageServer orig, RoR2.SetStateOnHurt self, RoR2.DamageReport damageReport)
        {
            bool disableStun = false;
            // The flag is restored only when this hook changed it, so bodies that were already
            // stunnable stay that way.
            if (!self.canBeStunned)
            {
                self.canBeStunned = true;
                disableStun = true;
            }
            orig(self, damageReport);
            if (disableStun)
            {
                self.canBeStunned = false;
            }
        }

        /// <summary>
        /// Has two phases. Before the duel starts, it waits for the start time and plays the intro
        /// line. After that, it runs the countdown and, three seconds after the duel ends, moves
        /// the winner and returns to the lobby state.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            m_duelAIController?.OnUpdate();
            if (!m_duelStarted)
            {
                // OnDuelStarted runs exactly once because m_duelStarted is set in the same step.
                if(CanAIPlayersBeActive())
                {
                    m_duelStarted = true;
                    OnDuelStarted();
                }

                // The intro line plays once after 2.5 seconds, but only while the duel has not
                // started. If the immunity time is below 3.5 seconds, the duel starts first and
                // this line never plays.
                if (!m_announcerSaidDuelIntroSound && m_stateTime > 2.5f)
                {
                    m_announcerSaidDuelIntroSound = true;
                    NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duelintro);
                }
            }
            else
            {
                UpdateCountdownAnnouncement();
                // The winner is teleported only if it is still alive. The return to the lobby
                // state then happens whether or not a winner exists.
                if (HasDuelEnded() && Time.time > m_timeDuelEnded + TIME_AFTER_DUEL)
                {
                    if (m_winnerBody != null && m_winnerBody.healthComponent.alive)
                    {
                        KingKombatArenaMainPlugin.TeleportBodyToWaitingArea(m_winnerBody.gameObject);
                    }
                    AccessKombatArenaInstance().ReturnToLobbyWaitFarmingState();
                }
            }
        }

        /// <summary>
        /// Relies on the -1 sentinel. Time.time is never negative, so any stamped end time counts
        /// as ended.
        /// </summary>
        private bool HasDuelEnded()
        {
            return m_timeDuelEnded != -1f;
        }

        /// <summary>
        /// Checks the numbers 1 to 10 against the round timer and plays each one the first time the
        /// timer is at or below it.
        /// </summary>
        private void UpdateCountdownAnnouncement()
        {
            for (int i = 0; i < COUNTDOWN_COUNT; i++)
            {
                int countdownNumber = i + 1;

                // Several numbers can fire in the same frame. If the first check sees a timer of
                // 3.5, the lines for 4 through 10 all play at once.
                if (GetRoundTimer() <= countdownNumber && !m_announcerSaidCountdown[i])
                {
                    switch(countdownNumber)
                    {
                        case 1:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_1);
                            break;
                        case 2:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_2);
                            break;
                        case 3:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_3);
                            break;
                        case 4:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_4);
                            break;
                        case 5:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_5);
                            break;
                        case 6:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_6);
                            break;
                        case 7:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_7);
                            break;
                        case 8:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_8);
                            break;
                        case 9:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_9);
                            break;
                        case 10:
                            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duel_countdown_10);
                            break;
                        default:
                            break;
                    }

                    m_announcerSaidCountdown[i] = true;
                }
            }
        }

        /// <summary>
        /// Runs once when the start immunity ends. In the final battle it switches the music, and
        /// it removes the Immune buff from each duelist body that exists.
        /// </summary>
        private void OnDuelStarted()
        {
            if(m_isFinalBattle)
            {
                NetworkedGameModeManager.instance.CallCmdSetCurrentMusic(KombatArenaSounds.ka_duel_arena_music);
            }
            NetworkedGameModeManager.instance.CallCmdPlayAnnouncerSoundEvent(KombatArenaSounds.ka_announcer_duelstart);
            foreach (RoR2.CharacterMaster activeBattler in m_roundCharacterMasters)
            {
                if (activeBattler != null)
                {
                    RoR2.CharacterBody characterBody = activeBattler.GetBody();
                    if (characterBody != null)
                    {
                        characterBody.RemoveBuff(RoR2.RoR2Content.Buffs.Immune);
                    }
                }
            }
        }

        protected override void OnCombatMinionDiscovered(CharacterMaster minionMaster, CharacterMaster ownerMaster)
        {
            m_duelAIController?.OnCombatMinionDiscovered(minionMaster);
        }

        /// <summary>
        /// Stops the AI controller and drops it, runs the base exit, resets the music, and then
        /// removes the hooks and restores the shock frequency.
        /// </summary>
        public override void OnExit()
        {
            m_duelAIController?.OnExit();
            m_duelAIController = null;
            base.OnExit();
            NetworkedGameModeManager.instance.CallCmdSetCurrentMusic(0);
            DisableHooks();
        }

        public override void OnGUI()
        {
            base.OnGUI();
        }
    }
}
