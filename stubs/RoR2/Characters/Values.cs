// Stand-in for the game's character-side value types (teams, indexes, tiers, damage flags, proc masks).
using System;

namespace RoR2
{
    public enum TeamIndex : sbyte { None = -1, Neutral = 0, Player = 1, Monster = 2, Lunar = 3, Void = 4, Count = 5 }
    public enum ItemIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum BuffIndex { None = -1 }
    public enum EliteIndex { None = -1 }
    public enum BodyIndex { None = -1 }
    public enum SurvivorIndex { None = -1 }
    public enum ItemTier { Tier1, Tier2, Tier3, Lunar, Boss, NoTier, VoidTier1, VoidTier2, VoidTier3, VoidBoss }
    public enum DamageColorIndex : byte { Default, Poison, Bleed, Heal, DeathMark, Item }
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    [Flags]
    public enum DamageType : uint
    {
        Generic = 0,
        NonLethal = 1,
        BypassArmor = 2,
        Shock5s = 4,
        Stun1s = 8,
        BypassOneShotProtection = 16,
        BypassBlock = 32,
        Silent = 64,
        FallDamage = 128,
    }

    /// <summary>
    /// In this stub the struct carries only damageType. The game's DamageTypeCombo also holds an
    /// extended damage type and a damage source, and these conversions and operators drop both.
    /// </summary>
    public struct DamageTypeCombo
    {
        public DamageType damageType;
        public static implicit operator DamageTypeCombo(DamageType t) => new DamageTypeCombo { damageType = t };
        public static implicit operator DamageType(DamageTypeCombo c) => c.damageType;
        public static DamageTypeCombo operator |(DamageTypeCombo a, DamageType b) => a.damageType | b;
        public static DamageType operator &(DamageTypeCombo a, DamageType b) => a.damageType & b;
    }

    public struct ProcChainMask
    {
        public uint mask;
    }

    public struct TeamMask
    {
        public byte a;
        public static TeamMask none => default;
        public static TeamMask all => new TeamMask { a = 0xFF };
        public bool HasTeam(TeamIndex teamIndex) => teamIndex >= 0 && (a & (1 << (int)teamIndex)) != 0;
        public void AddTeam(TeamIndex teamIndex) { if (teamIndex >= 0) a |= (byte)(1 << (int)teamIndex); }
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) { var m = all; if (teamIndex >= 0) m.a &= (byte)~(1 << (int)teamIndex); return m; }
    }
}
