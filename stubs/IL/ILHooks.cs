// Stand-in for the IL.* hook events: each keeps the manipulators added to it and never applies them,
// since the game stand-in has no IL to rewrite.
using MonoMod.Cil;

namespace IL.RoR2
{
    public static class CharacterBody
    {
        public static event ILContext.Manipulator RecalculateStats;
        public static event ILContext.Manipulator RemoveBuffInternal;
    }

    public static class GlobalEventManager
    {
        public static event ILContext.Manipulator OnCharacterDeath;
    }

    public static class HealingWard
    {
        public static event ILContext.Manipulator HealOccupants;
    }

    public static class HealthComponent
    {
        public static event ILContext.Manipulator ServerFixedUpdate;
        public static event ILContext.Manipulator TakeDamageProcess;
    }

    public static class SetStateOnHurt
    {
        public static event ILContext.Manipulator OnTakeDamageServer;
    }
}

namespace IL.RoR2.Items
{
    public static class MushroomBodyBehavior
    {
        public static event ILContext.Manipulator FixedUpdate;
    }
}

namespace IL.EntityStates.CaptainDefenseMatrixItem
{
    public static class DefenseMatrixOn
    {
        public static event ILContext.Manipulator DeleteNearbyProjectile;
    }
}
