/*
 * Declares plain data carriers and enumerations for the arena mode. The structs only bundle
 * related references and numbers and hold no behaviour. Each enum ends with a MAX entry equal to
 * its count of real values.
 */
using RoR2;
using System;
using UnityEngine;

namespace NS_KingKombatArena
{
    /// <summary>
    /// Marked Serializable so .NET and Unity serializers can include this struct.
    /// </summary>
    [Serializable]
    public struct SkipRequest
    {
        public GameObject characterMasterGO;
    }

    public struct OptionElement
    {
        public GameObject uiElementGO;

        /// <summary>
        /// A delegate rather than a stored string, so the shown value is recomputed each time it is
        /// called.
        /// </summary>
        public Func<string> valueFunc;
    }

    public struct FarmableMonsterData
    {
        public CharacterSpawnCard monsterSpawnCard;

        /// <summary>
        /// Unsigned, so count and reward can never be negative.
        /// </summary>
        public uint count;

        public uint moneyReward;

        public EliteDef eliteDef;
    }

    public struct WeightedMaster
    {
        public CharacterMaster characterMaster;

        public int weight;
    }

    public struct FarmMonsterSpawnRequest
    {
        public FarmableMonsterData farmableMonsterData;

        public int monsterFarmIndex;
    }

    public struct Bet
    {
        public uint amount;

        public CharacterMaster ownerMaster;

        public CharacterMaster targetMaster;
    }

    public struct AIMovementChoice
    {
        public int Choice;
        public float TimeLeft;
    }

    public enum EChestType
    {
        SMALL = 0,
        LARGE = 1,
        LEGENDARY = 2,
        LUNAR = 3,
        BOSS = 4,
        EQUIPMENT = 5,
        VOID = 6,

        /// <summary>
        /// MAX equals the number of entries before it (seven, numbered 0 to 6), so it can serve as
        /// an array length or loop bound.
        /// </summary>
        MAX = 7
    }

    public enum EItemType
    {
        WHITE = 0,
        GREEN = 1,
        RED = 2,
        LUNAR = 3,
        BOSS = 4,
        EQUIPMENT = 5,
        VOID = 6,

        MAX = 7
    }

    public enum EShopState
    {
        MAIN = 0,
        CHOOSE_ITEM = 1,

        MAX = 2
    }

    public enum EOptionType
    {
        PLUSMINUS = 0,
        BUTTON = 1,

        MAX = 2
    }

    public enum EDuelResult
    {
        KO = 0,
        TIMEOUT = 1,

        MAX = 2
    }
}
