/*
 * Keeps three ban lists, for traits, AI masters and extra items or equipment, as comma-separated
 * strings in configuration entries, and turns them into lists for the rest of the mod. Each toggle
 * method parses its string, removes the name or appends it, and writes the string back; an append
 * first goes through a CanBan check that keeps a minimum number of choices unbanned. Fixed base
 * lists of items, equipment and AI masters are merged into the returned ban lists. The Validate
 * methods clear a whole setting when the remaining choices fall below the minimum, and
 * ProcessDropTableBans strips the merged item and equipment bans from a run's drop lists.
 */
using System.Collections.Generic;
using RoR2;
using BepInEx.Configuration;
using UnityEngine;
using static NS_KingKombatArena.Configuration;

namespace NS_KingKombatArena
{
    public static class Bans
    {
        /// <summary>
        /// Least number of unbanned choices the rules keep. CanBan checks refuse a new ban when the
        /// count is already at or below 3, and Validate checks clear a list only when the count is
        /// below 3. Exactly 3 is therefore a valid state that accepts no further bans.
        /// </summary>
        public const int MINIMUM_ITEMS = 3;

        /// <summary>
        /// Splits the BannedTraits setting on commas without trimming, so names must match exactly
        /// and a space after a comma becomes part of the next name.
        /// </summary>
        public static List<string> GetBannedTraitsList()
        {
            List<string> retVal = new List<string>();
            string[] bannedTraitList = BannedTraits.Value.Split(',');
            foreach (var traitDBName in bannedTraitList)
                retVal.Add(traitDBName);
            return retVal;
        }

        /// <summary>
        /// Exact, case-sensitive match through List.Contains.
        /// </summary>
        public static bool IsTraitBanned(string traitDBName, List<string> bannedList)
        {
            return bannedList.Contains(traitDBName);
        }

        public static void ToggleBanTrait(string traitDBName)
        {
            List<string> refBannedTraits = GetBannedTraitsList();
            // Removing a ban is not limited by CanBanTrait; only adding is.
            if (refBannedTraits.Contains(traitDBName))
            {
                // List.Remove drops only the first copy, so a name stored twice stays banned after
                // one toggle.
                refBannedTraits.Remove(traitDBName);
                // Rebuilds the setting from what is left. Example: "A,B,C" with B toggled becomes
                // "A,C," and then "A,C" once the trailing comma is cut.
                string bannedString = "";
                foreach (string dbName in refBannedTraits)
                    bannedString += dbName + ",";
                // When the last name was removed the string is empty, and Remove(-1) would throw,
                // so the trim only runs on a non-empty string.
                if (bannedString.Length > 0)
                    bannedString = bannedString.Remove(bannedString.Length - 1);
                BannedTraits.Value = bannedString;
            }
            // otherwise add
            else
            {
                // Adding is refused silently once only MINIMUM_ITEMS traits are left unbanned.
                if (CanBanTrait())
                    BannedTraits.Value += "," + traitDBName;
            }
        }

        public static bool CanBanTrait()
        {
            // Example: with 10 traits and 6 banned, 4 are unbanned, so one more ban is allowed.
            // After it 3 remain, and the next ban is refused.
            if (GetUnbannedTraitsCount() <= MINIMUM_ITEMS)
                return false;
            return true;
        }

        public static int GetUnbannedTraitsCount()
        {
            // Counts the traits in TraitBank whose DB name appears in the ban setting. Names in
            // the setting that match no trait do not lower the result.
            int bannedCount = 0;
            for (int i = 0; i < TraitBank.Traits.GetCount(); ++i)
            {
                // The ban setting is parsed again on every pass of this loop.
                if (IsTraitBanned(TraitBank.GetTrait(i).GetDBName(), GetBannedTraitsList()))
                    ++bannedCount;
            }
            return (TraitBank.Traits.GetCount() - bannedCount);
        }

        public static void ValidateBans_Traits()
        {
            // Uses a strict < while CanBanTrait uses <=, so a count of exactly MINIMUM_ITEMS is
            // left alone. Below it, the whole trait setting is wiped rather than trimmed.
            if (GetUnbannedTraitsCount() < MINIMUM_ITEMS)
            {
                ClearAllTraitBans();
            }
        }

        public static void ClearAllTraitBans()
        {
            BannedTraits.Value = "";
        }

        /// <summary>
        /// The result starts from the fixed base list, so the two base names are always reported as
        /// banned whatever the setting holds. The setting's entries follow them.
        /// </summary>
        public static List<string> GetBannedAIMasterNamesList()
        {
            List<string> bannedBaseList = GetBannedBaseAIMonsterMasterList();
            string[] bannedAIMasterList = BannedAIMasters.Value.Split(',');
            foreach (var aiMasterName in bannedAIMasterList)
                bannedBaseList.Add(aiMasterName);
            return bannedBaseList;
        }

        public static void ToggleBanAIMaster(string characterMasterName)
        {
            List<string> refBannedAIMasters = GetBannedAIMasterNamesList();
            if (refBannedAIMasters.Contains(characterMasterName))
            {
                refBannedAIMasters.Remove(characterMasterName);
                string bannedString = "";
                foreach (string masterName in refBannedAIMasters)
                    bannedString += masterName + ",";
                if (bannedString.Length > 0)
                    bannedString = bannedString.Remove(bannedString.Length - 1);
                BannedAIMasters.Value = bannedString;
            }
            // otherwise add
            else
            {
                // Adding needs CanBanAISurvivors to report more than one AI master left.
                if (CanBanAISurvivors())
                    BannedAIMasters.Value += "," + characterMasterName;
            }
        }

        /// <summary>
        /// A new list is built on each call, so callers may append to it without changing later
        /// results.
        /// </summary>
        public static List<string> GetBannedBaseAIMonsterMasterList()
        {
            return new List<string>() 
            {
                "HereticMonsterMaster",
                "SeekerMonsterMaster"
            };
        }

        /// <summary>
        /// Collects the nameToken of each non-null base item and equipment. Null entries, such as
        /// those from token lookups that found no catalog match, are logged and skipped.
        /// </summary>
        public static List<string> GetAllBaseBannedItemAndEquipmentNamesList()
        {
            List<string> retVal = new List<string>();
            List<ItemDef> baseBannedItemsDefs = GetBaseBannedItemsList();
            List<EquipmentDef> baseBannedEquipmentDefs = GetBaseBannedEquipmentList();
            foreach (var itemDef in baseBannedItemsDefs)
            {
                if (itemDef == null)
                {
                    Debug.LogWarning("NULL ItemDef in base ban list");
                    continue;
                }
                retVal.Add(itemDef.nameToken);
            }

            foreach (var equipmentDef in baseBannedEquipmentDefs)
            {
                if (equipmentDef != null)
                {
                    retVal.Add(equipmentDef.nameToken);
                }
                else
                    Debug.LogWarning("NULL EquipmentDef being added???");
            }

            return retVal;
        }

        /// <summary>
        /// Entries are returned as split, with no trimming and no check against the catalogs. Item
        /// tokens and equipment tokens share this one setting.
        /// </summary>
        public static List<string> GetAdditionalBannedItemAndEquipmentNamesList()
        {
            List<string> retVal = new List<string>();
            string[] bannedItemEquipList = AdditionalBannedItemsAndEquipmentNames.Value.Split(',');
            foreach (var itemEquipName in bannedItemEquipList)
                retVal.Add(itemEquipName);
            return retVal;
        }

        /// <summary>
        /// Scans the whole item catalog on each call and returns the first def whose nameToken
        /// matches. On no match it logs an error and returns null.
        /// </summary>
        private static ItemDef GetItemDefByNameToken(string nameToken)
        {
            foreach (var itemIndex in ItemCatalog.allItems)
            {
                var itemDef = ItemCatalog.GetItemDef(itemIndex);
                if (itemDef.nameToken == nameToken)
                    return itemDef;
            }
            Debug.LogError("Item with name " + nameToken + " does not exist");
            return null;

        }

        /// <summary>
        /// Same scan over the equipment catalog, except that a missing token returns null without
        /// logging.
        /// </summary>
        private static EquipmentDef GetEquipmentDefByNameToken(string nameToken)
        {
            foreach (var equipmentIndex in EquipmentCatalog.allEquipment)
            {
                var equipDef = EquipmentCatalog.GetEquipmentDef(equipmentIndex);
                if (equipDef.nameToken == nameToken)
                    return equipDef;
            }
            return null;
        }

        /// <summary>
        /// Built fresh on each call, so each token entry rescans the equipment catalog. An entry
        /// whose token is not in the catalog is null.
        /// </summary>
        private static List<EquipmentDef> GetBaseBannedEquipmentList()
        {
            return new List<EquipmentDef>
            {
                RoR2Content.Equipment.Meteor,
                RoR2Content.Equipment.Gateway,
                RoR2Content.Equipment.Scanner,
                RoR2Content.Equipment.Recycle,
                RoR2Content.Equipment.QuestVolatileBattery,
                RoR2Content.Equipment.AffixBlue,
                RoR2Content.Equipment.AffixHaunted,
                RoR2Content.Equipment.AffixLunar,
                RoR2Content.Equipment.AffixPoison,
                RoR2Content.Equipment.AffixRed,
                RoR2Content.Equipment.AffixWhite,
                RoR2Content.Equipment.BurnNearby,
                RoR2Content.Equipment.LunarPotion,
                GetEquipmentDefByNameToken("EQUIPMENT_BOSSHUNTERCONSUMED_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_BOSSHUNTER_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXEARTH_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXSECRETSPEED_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXVOID_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_GUMMYCLONE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_LUNARPORTALONUSE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_MULTISHOPCARD_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_ORBONUSE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_VENDINGMACHINE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXBEAD_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXAURELIONITE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXCOLLECTIVE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXDEATH_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_HEALANDREVIVE_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_GROUNDENEMIES_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_AFFIXGOLD_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_GHOSTGUN_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_ORBITALLASER_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_SOULCORRUPTOR_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_SOULJAR_NAME"),
                GetEquipmentDefByNameToken("EQUIPMENT_SPAWNALTAR_NAME")
            };
        }

        public static List<EquipmentDef> GetBannedEquipmentList(List<string> additionalBannedItemAndEquipmentList)
        {
            // The base list is a new instance, so adding user entries to it leaves the base list
            // seen by other calls unchanged.
            var baseBannedEquipmentList = GetBaseBannedEquipmentList();
            // add any equipment added by users
            // Only user names that match an equipment token are added. Item names in the shared
            // list are ignored here. A name also in the base list appears twice, which Contains
            // tolerates.
            foreach (var equipmentIndex in EquipmentCatalog.allEquipment)
            {
                var equipDef = EquipmentCatalog.GetEquipmentDef(equipmentIndex);
                // if banned add
                if (additionalBannedItemAndEquipmentList.Contains(equipDef.nameToken))
                    baseBannedEquipmentList.Add(equipDef);
            }
            return baseBannedEquipmentList;
        }

        /// <summary>
        /// Built fresh on each call, with a full item catalog scan for each token entry. A missing
        /// token gives a null entry and logs an error.
        /// </summary>
        private static List<ItemDef> GetBaseBannedItemsList()
        {
            return new List<ItemDef>()
            {
                RoR2Content.Items.Bandolier,
                RoR2Content.Items.Firework,
                RoR2Content.Items.WardOnLevel,
                RoR2Content.Items.TPHealingNova,
                RoR2Content.Items.Squid,
                RoR2Content.Items.Dagger,
                RoR2Content.Items.Plant,
                RoR2Content.Items.TreasureCache,
                RoR2Content.Items.ExtraLife,
                RoR2Content.Items.FocusConvergence,
                RoR2Content.Items.LunarTrinket,
                RoR2Content.Items.MonstersOnShrineUse,
                RoR2Content.Items.RandomDamageZone,
                RoR2Content.Items.HeadHunter,
                RoR2Content.Items.SprintOutOfCombat,
                RoR2Content.Items.HealWhileSafe,
                RoR2Content.Items.TitanGoldDuringTP,
                RoR2Content.Items.ScrapWhite,
                RoR2Content.Items.ScrapGreen,
                RoR2Content.Items.ScrapRed,
                RoR2Content.Items.ScrapYellow,
                RoR2Content.Items.ArtifactKey,
                RoR2Content.Items.ExtraLifeConsumed,
                RoR2Content.Items.TonicAffliction,
                RoR2Content.Items.CrippleWardOnLevel,
                RoR2Content.Items.RoboBallBuddy,
                GetItemDefByNameToken("ITEM_DRONEWEAPONS_NAME"),
                GetItemDefByNameToken("ITEM_PERMANENTDEBUFFONHIT_NAME"),
                GetItemDefByNameToken("ITEM_RANDOMLYLUNAR_NAME"),
                GetItemDefByNameToken("ITEM_MINORCONSTRUCTONKILL_NAME"),
                GetItemDefByNameToken("ITEM_WARCRYONCOMBAT_NAME"),
                GetItemDefByNameToken("ITEM_BURNNEARBY_NAME"),
                GetItemDefByNameToken("ITEM_TEMPESTONKILL_NAME"),
                GetItemDefByNameToken("ITEM_HEALINGPOTIONCONSUMED_NAME"),
                GetItemDefByNameToken("ITEM_EXTRALIFEVOIDCONSUMED_NAME"),
                GetItemDefByNameToken("ITEM_SCRAPWHITESUPPRESSED_NAME"),
                GetItemDefByNameToken("ITEM_REGENERATINGSCRAPCONSUMED_NAME"),
                GetItemDefByNameToken("ITEM_CRITHEAL_NAME"),
                GetItemDefByNameToken("ITEM_ANCESTRALINCUBATOR_NAME"),
                GetItemDefByNameToken("ITEM_SCRAPGREENSUPPRESSED_NAME"),
                GetItemDefByNameToken("ITEM_SKULLCOUNTER_NAME"),
                GetItemDefByNameToken("ITEM_FRAGILEDAMAGEBONUSCONSUMED_NAME"),
                GetItemDefByNameToken("ITEM_SCRAPREDSUPPRESSED_NAME"),
                GetItemDefByNameToken("ITEM_TREASURECACHEVOID_NAME"),
                GetItemDefByNameToken("ITEM_CRITGLASSESVOID_NAME"),
                GetItemDefByNameToken("ITEM_EXTRALIFEVOID_NAME"),
                GetItemDefByNameToken("ITEM_CLOVERVOID_NAME"),
                GetItemDefByNameToken("ITEM_VOIDMEGACRABITEM_NAME"),
                GetItemDefByNameToken("ITEM_REGENERATINGSCRAP_NAME"),
                GetItemDefByNameToken("ITEM_RANDOMEQUIPMENTTRIGGER_NAME"),
                GetItemDefByNameToken("ITEM_SPEEDBOOSTPICKUP_NAME"),
                GetItemDefByNameToken("ITEM_FREECHEST_NAME"),
                GetItemDefByNameToken("ITEM_LOWERPRICEDCHESTS_NAME"),
                GetItemDefByNameToken("ITEM_BARRAGEONBOSS_NAME"),
                GetItemDefByNameToken("ITEM_CAPTAINDEFENSEMATRIX_NAME"),
                GetItemDefByNameToken("ITEM_ITEMDROPCHANCEONKILL_NAME"),
                GetItemDefByNameToken("ITEM_LUNARSUN_NAME"),
                GetItemDefByNameToken("ITEM_SHINYPEARL_NAME"),
                GetItemDefByNameToken("ITEM_PEARL_NAME"),
                GetItemDefByNameToken("ITEM_ONLEVELUPFREEUNLOCK_NAME"),
                GetItemDefByNameToken("ITEM_BEETLEGLAND_NAME"),
                GetItemDefByNameToken("ITEM_LOWERPRICEDCHESTSCONSUMED_NAME"),
                GetItemDefByNameToken("ITEM_TELEPORTONLOWHEALTHCONSUMED_NAME"),
                GetItemDefByNameToken("ITEM_LEMURIANHARNESS_NAME"),
                GetItemDefByNameToken("ITEM_TELEPORTONLOWHEALTH_NAME"),
                GetItemDefByNameToken("ITEM_EXTRASHRINEITEM_NAME"),
                GetItemDefByNameToken("ITEM_EXTRASTATSONLEVELUP_NAME"),
                GetItemDefByNameToken("ITEM_DUPLICATOR_NAME"),
                GetItemDefByNameToken("ITEM_PHYSICSPROJECTILE_NAME"),
                GetItemDefByNameToken("ITEM_HELPWAKE_NAME"),
                GetItemDefByNameToken("ITEM_MUSHSHOT_NAME"),
                GetItemDefByNameToken("ITEM_MASTERCORE_NAME"),
                GetItemDefByNameToken("ITEM_MASTERBATTERY_NAME"),
                GetItemDefByNameToken("ITEM_TRANSFERDEBUFFONHIT_NAME")
            };
        }

        public static List<ItemDef> GetBannedItemsList(List<string> additionalBannedItemAndEquipmentList)
        {
            // Mirrors GetBannedEquipmentList. User names that match an item nameToken are added to
            // a fresh copy of the base list, and equipment tokens are ignored. A name already in
            // the base list is added a second time.
            var baseBannedItemList = GetBaseBannedItemsList();
            // add any items added by users
            
            foreach (var itemIndex in ItemCatalog.allItems)
            {
                var itemDef = ItemCatalog.GetItemDef(itemIndex);
                // if banned add
                if (additionalBannedItemAndEquipmentList.Contains(itemDef.nameToken))
                    baseBannedItemList.Add(itemDef);
            }
            return baseBannedItemList;
        }

        public static void ToggleBanItemAndEquipment(string itemEquipmentName)
        {
            // get list, see if item is in banned, if not add it
            List<string> bannedItemEquipments = GetAdditionalBannedItemAndEquipmentNamesList();
            // Only the user setting is searched. A base-banned name is not found here, so it takes
            // the add path and cannot be unbanned by this method.
            if (bannedItemEquipments.Contains(itemEquipmentName))
            {
                bannedItemEquipments.Remove(itemEquipmentName);
                string bannedString = "";
                foreach (string name in bannedItemEquipments)
                    bannedString += name + ",";
                if (bannedString.Length > 0)
                    bannedString = bannedString.Remove(bannedString.Length - 1);
                AdditionalBannedItemsAndEquipmentNames.Value = bannedString;
            }
            // otherwise add
            else
            {
                // CanBanItemAndEquipment decides for any name. A name that matches no item passes
                // the item check and is appended if the equipment check passes.
                if (CanBanItemAndEquipment(itemEquipmentName))
                    AdditionalBannedItemsAndEquipmentNames.Value += "," + itemEquipmentName;
            }
        }

        /// <summary>
        /// Counts catalog items of one tier, skipping base and user bans unless includeBanned is
        /// set. Bans are matched by ItemDef, so a user name only counts once it resolves to a
        /// catalog item.
        /// </summary>
        private static int GetTierCount(ItemTier targetItemTier, bool includeBanned)
        {
            int tierCount = 0;
            // The ban list is rebuilt here on every call, which includes a catalog scan for each
            // base token.
            var bannedItems = GetBannedItemsList(GetAdditionalBannedItemAndEquipmentNamesList());
            foreach (var itemIndex in ItemCatalog.allItems)
            {
                var item = ItemCatalog.GetItemDef(itemIndex);
                if (!includeBanned && bannedItems.Contains(item))
                    continue;

                if (item.tier == targetItemTier)
                    ++tierCount;
            }
            return tierCount;
        }

        /// <summary>
        /// Counts only non-lunar equipment, so lunar equipment never counts toward the equipment
        /// minimum, whether banned or not.
        /// </summary>
        private static int GetEquipmentCount(bool includeBanned)
        {
            int count = 0;
            var bannedEquipments = GetBannedEquipmentList(GetAdditionalBannedItemAndEquipmentNamesList());
            foreach (var equipmentIndex in EquipmentCatalog.allEquipment)
            {
                var eqDef = EquipmentCatalog.GetEquipmentDef(equipmentIndex);
                if (!includeBanned && bannedEquipments.Contains(eqDef))
                    continue;
                if (eqDef != null && !eqDef.isLunar)
                    count += 1;
            }
            return count;
        }

        /// <summary>
        /// Each lambda maps a PickupIndex to its pickup def, then to its item or equipment def. The
        /// pickup is removed when that def is in the given ban list.
        /// </summary>
        public static void ProcessDropTableBans(RoR2.Run run, List<ItemDef> bannedItems, List<EquipmentDef> bannedEquipment)
        {
            run.availableTier1DropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            run.availableTier2DropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            run.availableTier3DropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            run.availableLunarItemDropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            run.availableBossDropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            // The lunar item and lunar equipment lists must be filtered before the combined lunar
            // list, because that list is trimmed by membership in these two. Done the other way
            // round, banned lunar pickups would stay in the combined list.
            run.availableLunarEquipmentDropList.RemoveAll(x => bannedEquipment.Contains(EquipmentCatalog.GetEquipmentDef(PickupCatalog.GetPickupDef(x).equipmentIndex)));
            // The combined lunar list keeps only what is left in the two lunar lists above.
            run.availableLunarCombinedDropList.RemoveAll(x => !run.availableLunarItemDropList.Contains(x) && !run.availableLunarEquipmentDropList.Contains(x));
            run.availableEquipmentDropList.RemoveAll(x => bannedEquipment.Contains(EquipmentCatalog.GetEquipmentDef(PickupCatalog.GetPickupDef(x).equipmentIndex)));
            run.availableVoidTier1DropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            run.availableVoidTier2DropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
            run.availableVoidTier3DropList.RemoveAll(x => bannedItems.Contains(ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(x).itemIndex)));
        }

        /// <summary>
        /// Takes the count of the list from GenerateListOfAIMonsterMasterGOs(false) and allows a
        /// ban only while that count is above 1.
        /// </summary>
        public static bool CanBanAISurvivors()
        {
            int unbannedCount = KingKombatArenaMainPlugin.GenerateListOfAIMonsterMasterGOs(false).Count;
            if (unbannedCount <= 1)
                return false;
            return true;
        }

        /// <summary>
        /// Works like GetItemDefByNameToken, but it skips null defs and returns null without
        /// logging, so CanBanItem(string) can pass it names that may be equipment tokens.
        /// </summary>
        private static ItemDef FindItemDef(string itemName)
        {
            foreach (var item in ItemCatalog.allItems)
            {
                ItemDef itemDef = ItemCatalog.GetItemDef(item);
                if (itemDef != null && itemDef.nameToken == itemName)
                    return itemDef;
            }
            return null;
        }

        /// <summary>
        /// Refuses a ban when the tier already has MINIMUM_ITEMS or fewer unbanned items. Example:
        /// 4 unbanned allows one more ban, leaving 3.
        /// </summary>
        public static bool CanBanItem(ItemTier itemTier)
        {
            bool passedChecks = true;
            if (GetTierCount(itemTier, false) <= MINIMUM_ITEMS)
                passedChecks = false;
            return passedChecks;
        }

        /// <summary>
        /// A name that resolves to no item, such as an equipment token, passes and leaves the
        /// decision to the equipment check.
        /// </summary>
        public static bool CanBanItem(string itemAndEquipmentName)
        {
            bool passedChecks = true;
            ItemDef itemDef = FindItemDef(itemAndEquipmentName);
            if (itemDef != null && !CanBanItem(itemDef.tier))
                passedChecks = false;
            return passedChecks;
        }

        /// <summary>
        /// Applies the same rule as the item tiers to the non-lunar equipment count from
        /// GetEquipmentCount.
        /// </summary>
        public static bool CanBanEquipment()
        {
            bool passedChecks = true;
            if (GetEquipmentCount(false) <= MINIMUM_ITEMS)
                passedChecks = false;
            return passedChecks;
        }

        /// <summary>
        /// Both checks always run. An item ban also needs the equipment count above the minimum,
        /// while an equipment name passes the item check and rests on the equipment count alone.
        /// Example: with 3 unbanned non-lunar equipment, no item of any tier can be banned through
        /// ToggleBanItemAndEquipment.
        /// </summary>
        private static bool CanBanItemAndEquipment(string itemAndEquipmentName)
        {
            bool passedChecks = true;
            if (!CanBanItem(itemAndEquipmentName))
                passedChecks = false;
            if (!CanBanEquipment())
                passedChecks = false;
            return passedChecks;
        }

        public static void ClearAllAISurvivorBans()
        {
            BannedAIMasters.Value = "";
        }

        public static void ValidateBans_AISurvivors()
        {
            int unbannedCount = KingKombatArenaMainPlugin.GenerateListOfAIMonsterMasterGOs(false).Count;
            // Uses a strict < 1 while CanBanAISurvivors uses <= 1, so one remaining AI master is
            // valid. A count of 0 clears the whole AI ban setting.
            if (unbannedCount < 1)
                ClearAllAISurvivorBans();
        }

        /// <summary>
        /// Clears only the user setting. Base item and equipment bans stay in force through the
        /// list builders.
        /// </summary>
        public static void ClearAllItemAndEquipmenBans()
        {
            AdditionalBannedItemsAndEquipmentNames.Value = "";
        }

        public static void ValidateBan_ItemsAndEquipment()
        {
            bool tiersValid = true;
            // Checks the ItemTier values 0 through 4. tiersValid ends false when any of them falls
            // below MINIMUM_ITEMS.
            for (int i = 0; i < 5; ++i)
            {
                if (GetTierCount((ItemTier)i, false) < MINIMUM_ITEMS)
                    tiersValid = false;
            }

            bool equipmentValid = true;
            if (GetEquipmentCount(false) < MINIMUM_ITEMS)
                equipmentValid = false;

            // One failing tier or a low equipment count wipes the entire shared item and equipment
            // setting, not just the entries of that tier.
            if (!equipmentValid || !tiersValid)
                ClearAllItemAndEquipmenBans();
        }

        /// <summary>
        /// Runs the AI, the item and equipment, and the trait checks in turn. Each clears only its
        /// own setting.
        /// </summary>
        public static void ValidateAll()
        {
            ValidateBans_AISurvivors();
            ValidateBan_ItemsAndEquipment();
            ValidateBans_Traits();
        }
    }
}
