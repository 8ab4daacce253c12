using BepInEx.Configuration;

namespace NS_KingKombatArena
{
    public static class Configuration
    {

        public static ConfigEntry<bool> EnableAnnouncer { get; set; }
        public static ConfigEntry<string> BannedAIMasters { get; set; }
        public static ConfigEntry<string> AdditionalBannedItemsAndEquipmentNames { get; set; }
        public static ConfigEntry<string> BannedTraits { get; set; }
        public static ConfigEntry<bool> EnableStunsAndShocksDuringDuels { get; set; }
        public static ConfigEntry<bool> EnableMusic { get; set; }
        public static ConfigEntry<float> HealingMultDuringDuels { get; set; }
        public static ConfigEntry<float> FarmingSpawnDelayInterval { get; set; }
        public static ConfigEntry<bool> EnableMajorityVotingForSkip { get; set; }

        public static void Initialise(BepInEx.BaseUnityPlugin baseUnityPlugin)
        {
            //Sounds Category
            EnableAnnouncer = baseUnityPlugin.Config.Bind<bool>("Sound",
                "Enable Announcer Voice",
                true,
                "Enable/Disable Announcer voice lines!");

            EnableMusic = baseUnityPlugin.Config.Bind<bool>("Sound",
                "Enable Music",
                true,
                "Enable/Disable Music!");

            BannedAIMasters = baseUnityPlugin.Config.Bind<string>("Bans",
                "Ban AI Survivors",
                "",
                "DO NOT EDIT; You can edit this via an in-game option"); // leave it empty

            AdditionalBannedItemsAndEquipmentNames = baseUnityPlugin.Config.Bind<string>("Bans",
                "Ban Items and Equipment",
                "",
                "DO NOT EDIT; You can edit this via an in-game option"); // leave it empty

            BannedTraits = baseUnityPlugin.Config.Bind<string>("Bans",
                "Ban Traits",
                "",
                "DO NOT EDIT; You can edit this via an in-game option"); // leave it empty

            EnableStunsAndShocksDuringDuels = baseUnityPlugin.Config.Bind<bool>("Gameplay",
                "Enable Stuns/Shocks During Duels",
                true,
                "Enable/Disable stuns/shocks during duels");

            HealingMultDuringDuels = baseUnityPlugin.Config.Bind<float>("Gameplay",
                "Healing Multiplier During Duels",
                1,
                "Multiplies the healing amount during duels (Both Regen & Non-Regen)");

            FarmingSpawnDelayInterval = baseUnityPlugin.Config.Bind<float>("Performance",
               "Farming Spawn Delay Interval",
               0,
               "The time delay between spawning each monster (in seconds) for the farming phase, if your game freezes when spawning in monsters, increase this value.");

            EnableMajorityVotingForSkip = baseUnityPlugin.Config.Bind<bool>("Tweaks",
                "Enable Majority Voting For Round Time Skipping",
                true,
                "Enable/Disable Majority Voting For Round Time Skipping");
        }
    }

}
