using System;
using UnityEngine;

namespace NS_KingKombatArena
{
    /// <summary>
    /// The match setup that the host edits in the options menu. It is a struct of plain fields, so
    /// every arena instance and the networked data hold their own copy, and it is sent to clients
    /// as it is. Times are in seconds.
    /// </summary>
    [Serializable]
    public struct KombatArenaRules
    {
        public int aiCount;
        public int lifeCount;
        public int startingMoney;
        public int rerollCount;
        public int peaceRounds;
        public float duelTimeLimit;
        public float farmingTimeLimit;
        public float lobbyWaitTimeLimit;
        public float duelStartImmunityTime;
        public float hardAIMult;
        public int farmingDifficulty;

        /// <summary>
        /// The host's trait bans as a comma list. It is stamped from the config at stage start, so
        /// clients offer the same traits as the host.
        /// </summary>
        public string config_bannedTraits;

        /// <summary>
        /// There are 16 farming areas, one per participant, so at least one of them is left for a
        /// player.
        /// </summary>
        private const int MAX_AI_COUNT = 15;

        /// <summary>
        /// Step of the time limits in the menu; no limit goes below one step.
        /// </summary>
        private const float TIME_LIMIT_STEP = 5f;

        /// <summary>
        /// Runs in the plug-in's Awake before the config is bound, so it reads no config entry.
        /// </summary>
        public void SetupDefault()
        {
            aiCount = 3;
            lifeCount = 3;
            // Enough for one small chest.
            startingMoney = 120;
            rerollCount = 3;
            // Peace rounds are off; turning them on raises the rounds needed for lunar coins.
            peaceRounds = 0;
            duelTimeLimit = 60f;
            farmingTimeLimit = 60f;
            lobbyWaitTimeLimit = 20f;
            // The duel starts one second before the immunity ends, so 7 starts it at 6 s, right
            // after the 5.8 s intro.
            duelStartImmunityTime = 7f;
            hardAIMult = 0f;
            farmingDifficulty = 0;
            config_bannedTraits = "";
        }

        /// <summary>
        /// Keeps every option inside what the match can run with. Called whenever the lobby opens
        /// and after each change.
        /// </summary>
        public void RefreshOptions()
        {
            aiCount = Mathf.Clamp(aiCount, 0, MAX_AI_COUNT);
            // The first life is the body itself, so 1 means no extra life.
            lifeCount = Mathf.Max(lifeCount, 1);
            startingMoney = Mathf.Max(startingMoney, 0);
            rerollCount = Mathf.Max(rerollCount, 0);
            peaceRounds = Mathf.Max(peaceRounds, 0);
            // A duel must outlast its immunity, or it would time out before it starts.
            duelTimeLimit = Mathf.Max(duelTimeLimit, duelStartImmunityTime + TIME_LIMIT_STEP);
            farmingTimeLimit = Mathf.Max(farmingTimeLimit, TIME_LIMIT_STEP);
            lobbyWaitTimeLimit = Mathf.Max(lobbyWaitTimeLimit, TIME_LIMIT_STEP);
            // 0 is normal stats (the menu shows it as NORMAL and every other value as a bonus).
            hardAIMult = Mathf.Max(hardAIMult, 0f);
            farmingDifficulty = Mathf.Max(farmingDifficulty, 0);
        }

        public void AddAICount(int val) { aiCount += val; RefreshOptions(); }
        public void AddLifeCount(int val) { lifeCount += val; RefreshOptions(); }
        public void AddStartingMoney(int val) { startingMoney += val; RefreshOptions(); }
        public void AddRerollCount(int val) { rerollCount += val; RefreshOptions(); }
        public void AddPeaceRounds(int val) { peaceRounds += val; RefreshOptions(); }
        public void AddDuelTimeLimit(float val) { duelTimeLimit += val; RefreshOptions(); }
        public void AddFarmingTimeLimit(float val) { farmingTimeLimit += val; RefreshOptions(); }
        public void AddLobbyWaitTimeLimit(float val) { lobbyWaitTimeLimit += val; RefreshOptions(); }
        public void AddHardAIMult(float val) { hardAIMult += val; RefreshOptions(); }
        public void AddFarmingDifficulty(int val) { farmingDifficulty += val; RefreshOptions(); }
    }
}
