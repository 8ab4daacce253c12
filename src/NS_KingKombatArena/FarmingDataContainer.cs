/*
 * Builds the table of farming levels once and serves it by level; each level says which monsters
 * spawn, how many, and what each kill pays. SetupFarmingRounds fills levels 0 to 19 by hand
 * through AddFarmableMonsterData and marks some of them as boss levels. It then copies those
 * twenty levels four more times as elite variants with larger counts, for 100 levels in all. Spawn
 * cards come from MonsterSpawnCards, which loads them from game resources.
 * GetCurrentFarmingRoundData returns a level's FarmingRoundData, whose GetTotalMoneyReward sums
 * the payout; SetupFarmingRounds must run first, since the list is null until then.
 */
using HG;
using RoR2;
using System.Collections.Generic;
using NS_KingModUtilities;

namespace NS_KingKombatArena
{
    public static class FarmingDataContainer
    {
        /// <summary>
        /// The list index is the farm level, and the list is grown only by AddFarmableMonsterData,
        /// so levels must be added in ascending order without gaps.
        /// </summary>
        private static List<FarmingRoundData> s_farmingRoundDatas;
        /// <summary>
        /// Number of hand-built base levels, and also the stride between elite sets: set n occupies
        /// levels n × 20 to n × 20 + 19.
        /// </summary>
        public const int s_NUMBER_FARMING_ROUNDS_SET = 20;

        public static void SetupFarmingRounds()
        {
            // The null check makes setup run once; later calls leave the table as it was built.
            if (s_farmingRoundDatas == null)
            {
                s_farmingRoundDatas = new List<FarmingRoundData>();

                // Round 1
                {
                    // Each braced block builds one level. Its first call must use a level equal to
                    // the list's current count, and any further call in the block reuses that
                    // level, because AddFarmableMonsterData appends at most one level per call.
                    int farmLevelGroup = 0;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.beetle;
                    data.count = 5;
                    data.moneyReward = 10;
                    // The reward is per kill, because GetTotalMoneyReward multiplies it by count:
                    // this level pays 5 × 10 = 50.
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 1;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lesserWisp;
                    data.count = 6;
                    data.moneyReward = 8;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 2;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.beetle;
                    data.count = 4;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    // The second call finds level 2 already present (the count is now 3), so both
                    // entries share it; the level pays 4 × 10 + 6 × 8 = 88.
                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lesserWisp;
                    data.count = 6;
                    data.moneyReward = 8;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                // Round 2
                {
                    int farmLevelGroup = 3;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lemurian;
                    data.count = 6;
                    data.moneyReward = 15;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 4;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lemurian;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lesserWisp;
                    data.count = 4;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                // Boss 1
                {
                    int farmLevelGroup = 5;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.golem;
                    data.count = 2;
                    data.moneyReward = 50;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                // Round 3
                {
                    int farmLevelGroup = 6;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lemurian;
                    data.count = 10;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 7;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.golem;
                    data.count = 4;
                    data.moneyReward = 50;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 8;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.jellyfish;
                    data.count = 10;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                // Boss 2
                {
                    int farmLevelGroup = 9;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.bossBeetleQueen;
                    data.count = 1;
                    data.moneyReward = 150;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    // Marking a level as a boss needs that level to exist, so this comes after the
                    // block's AddFarmableMonsterData call.
                    SetFarmingRoundAsBoss(9);
                }

                // Round 4
                {
                    int farmLevelGroup = 10;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.imp;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 11;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.imp;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lemurian;
                    data.count = 4;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 12;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lesserWisp;
                    data.count = 12;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                // Round 5
                {
                    int farmLevelGroup = 13;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.beetle;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.jellyfish;
                    data.count = 4;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 14;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.bossVagrant;
                    data.count = 1;
                    data.moneyReward = 200;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    SetFarmingRoundAsBoss(14);
                }

                // Round 6
                {
                    int farmLevelGroup = 15;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.vulture;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 16;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.vulture;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lesserWisp;
                    data.count = 4;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 17;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.lemurian;
                    data.count = 6;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.jellyfish;
                    data.count = 4;
                    data.moneyReward = 10;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }

                {
                    int farmLevelGroup = 18;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.greaterWisp;
                    data.count = 2;
                    data.moneyReward = 50;
                    AddFarmableMonsterData(farmLevelGroup, data);
                }


                {
                    int farmLevelGroup = 19;
                    FarmableMonsterData data;

                    data = new FarmableMonsterData();
                    data.monsterSpawnCard = MonsterSpawnCards.bossTitanGolemPlains;
                    data.count = 1;
                    data.moneyReward = 300;
                    AddFarmableMonsterData(farmLevelGroup, data);

                    SetFarmingRoundAsBoss(19);
                }


                // Replicate previous rounds as Overloading Elites
                GenerateEliteFarmingRounds(RoR2Content.Elites.Lightning, 1, 2);

                // Replicate previous rounds as Ice Elites
                GenerateEliteFarmingRounds(RoR2Content.Elites.Ice, 2, 3);

                // Replicate previous rounds as Fire Elites
                GenerateEliteFarmingRounds(RoR2Content.Elites.Fire, 3, 4);

                //Replicate previous rounds as Haunted
                GenerateEliteFarmingRounds(RoR2Content.Elites.Haunted, 4, 5);

                // Runs after the elite copies are in place, so all 100 levels are checked, not
                // just the base twenty.
                ValidateFarmingRounds();
            }
        }

        /// <summary>
        /// Copies each entry of base levels 0–19 to level roundSetCount × 20 + roundIndex, with
        /// eliteDef set and count multiplied by countMult. It reads only the base range, never the
        /// sets built by earlier calls. Example: roundSetCount 2 with countMult 3 sends level 9's
        /// entry to level 49, with its count multiplied by 3 before it is added. Sets must be
        /// generated as 1, 2, 3, 4 in turn, because each level can only be appended when it equals
        /// the list count.
        /// </summary>
        private static void GenerateEliteFarmingRounds(EliteDef eliteDef, int roundSetCount, uint countMult = 1)
        {
            for (int roundIndex = 0; roundIndex < s_NUMBER_FARMING_ROUNDS_SET; roundIndex++)
            {
                // Walks every entry of the base level, so a two-monster level becomes a
                // two-monster elite level.
                for (int monsterDataIndex = 0; monsterDataIndex < s_farmingRoundDatas[roundIndex].farmableMonsterDatas.Count; monsterDataIndex++)
                {
                    FarmableMonsterData data = s_farmingRoundDatas[roundIndex].farmableMonsterDatas[monsterDataIndex];
                    data.eliteDef = eliteDef;
                    data.count *= countMult;
                    // For roundSetCount 1, roundIndex 0 maps to level 20, which equals the list
                    // count on that pass, so the first entry of each base level appends exactly
                    // one new level.
                    AddFarmableMonsterData(roundSetCount * s_NUMBER_FARMING_ROUNDS_SET + roundIndex, data);
                }
            }
        }

        /// <summary>
        /// Logs, only in debug mode, each entry with a null spawn card together with the list index
        /// of its level; it changes no data.
        /// </summary>
        private static void ValidateFarmingRounds()
        {
            // Only do the checking when debugging is enabled.
            if (MainPlugin.DEBUG_MODE)
            {
                // Print out which monsters do and do not have monster data
                int roundIndex = 0;
                foreach (FarmingRoundData farmingRoundData in s_farmingRoundDatas)
                {
                    foreach (FarmableMonsterData farmableMonsterData in farmingRoundData.farmableMonsterDatas)
                    {
                        if (farmableMonsterData.monsterSpawnCard == null)
                        {
                            MainPlugin.DebugError("ValidateFarmingRounds(); Invalid farmableMonsterData; monsterSpawnCard is NULL : s_farmingRoundDatas's Index =" + roundIndex);
                        }
                    }

                    roundIndex++;
                }
            }
        }

        /// <summary>
        /// The level must already exist; an index at or above the list count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void SetFarmingRoundAsBoss(int farmLevel)
        {
            s_farmingRoundDatas[farmLevel].isBossRound = true;
        }

        /// <summary>
        /// Grows the list by at most one level per call. farmLevel may equal the count, which
        /// appends a new level, or be below it, which adds to an existing level. A larger jump
        /// throws: with a count of 3, farmLevel 5 appends one level and then indexes 5 in a list of
        /// 4.
        /// </summary>
        private static void AddFarmableMonsterData(int farmLevel, in FarmableMonsterData farmableMonsterData)
        {
            if (farmLevel >= s_farmingRoundDatas.Count)
            {
                s_farmingRoundDatas.Add(new FarmingRoundData());
            }

            s_farmingRoundDatas[farmLevel].farmableMonsterDatas.Add(farmableMonsterData);
        }

        /// <summary>
        /// Levels past the end fall back to the last one, which is level 99 once setup has built
        /// all 100, so play can run beyond the table and keep getting that level. A negative level
        /// throws, and so does any call made before SetupFarmingRounds, because the list is still
        /// null.
        /// </summary>
        public static FarmingRoundData GetCurrentFarmingRoundData(int farmingLevel)
        {
            if (farmingLevel < s_farmingRoundDatas.Count)
            {
                return s_farmingRoundDatas[farmingLevel];
            }
            else
            {
                return s_farmingRoundDatas[s_farmingRoundDatas.Count - 1];
            }
        }

    }

    /// <summary>
    /// The static fields load their spawn cards from game resources no later than the first access
    /// to one of them.
    /// </summary>
    public static class MonsterSpawnCards
    {
        private const string spawnCardsPath = "spawncards/characterspawncards/";
        /// <summary>
        /// Prefixes the shared folder to a file name, giving for example
        /// spawncards/characterspawncards/cscBeetle.
        /// </summary>
        private static string ConstructPath(string spawnCardFileName)
        {
            return spawnCardsPath + spawnCardFileName;
        }

        public static CharacterSpawnCard beetle = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscBeetle"));
        public static CharacterSpawnCard golem = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscGolem"));
        public static CharacterSpawnCard lemurian = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscLemurian"));
        public static CharacterSpawnCard lesserWisp = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscLesserWisp"));
        public static CharacterSpawnCard greaterWisp = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscGreaterWisp"));
        public static CharacterSpawnCard imp = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscImp"));
        public static CharacterSpawnCard vulture = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscVulture"));
        public static CharacterSpawnCard jellyfish = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscJellyfish"));

        public static CharacterSpawnCard bossVagrant = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscVagrant"));
        public static CharacterSpawnCard bossBeetleQueen = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("cscBeetleQueen"));
        /// <summary>
        /// The titan card sits in a subfolder, so its file name carries the titan/ prefix.
        /// </summary>
        public static CharacterSpawnCard bossTitanGolemPlains = LegacyResourcesAPI.Load<CharacterSpawnCard>(ConstructPath("titan/cscTitanGolemPlains"));
    }

    /// <summary>
    /// One farm level: its monster entries and whether it is a boss level. A new instance starts
    /// with an empty list and isBossRound set to false.
    /// </summary>
    public class FarmingRoundData
    {
        public List<FarmableMonsterData> farmableMonsterDatas = new List<FarmableMonsterData>();
        public bool isBossRound = false;
        /// <summary>
        /// Sums moneyReward × count over every entry in uint arithmetic, so an empty level pays 0.
        /// Example: level 9 pays 1 × 150 = 150.
        /// </summary>
        public uint GetTotalMoneyReward()
        {
            uint rewardAmount = 0;

            foreach (FarmableMonsterData farmableMonsterData in farmableMonsterDatas)
            {
                rewardAmount += farmableMonsterData.moneyReward * farmableMonsterData.count;
            }

            return rewardAmount;
        }
    }

}
