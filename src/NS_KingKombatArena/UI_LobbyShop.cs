/*
 * Runs the arena's lobby chest shop and per-character trait selection over UNet. On the owning
 * client, LobbyShopHandler opens and closes the shop, and UI_LobbyShop shows the chests and three
 * rolled offers. A pick travels as CmdSpendMoney and then CmdPurchaseItem or CmdPurchaseEquipment.
 * The server takes the money, records each paid chest price in m_unclaimedChestPrices, and grants
 * a pick only when ClaimPaidChest can use up a matching price. TraitHandler lets the server prompt
 * clients by RPC and takes the choice back through CmdSetTrait into shared participant data, from
 * which every peer builds its own trait instance.
 */
using HG;
using NS_KingKombatArena;
using NS_KingModUtilities;
using R2API;
using RoR2;
using RoR2.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
    /// <summary>
    /// Sits on the character next to KingKombatArenaComponent, which SetIsOpenShop asks about other
    /// open UIs. The open flag reaches the HUD only through the three Action events that
    /// UI_LobbyShop.Init subscribes to, never through direct calls.
    /// </summary>
    public class LobbyShopHandler : CharacterModComponent
    {
        /// <summary>
        /// Runs once for the type before its first use. Each number is paired here with its
        /// handler, and the matching Call method writes the same number into outgoing messages, so
        /// a number and its handler must always change together.
        /// </summary>
        static LobbyShopHandler()
        {
            // Commands
            LobbyShopHandler.kCmdCmdPurchaseItem        = 2130527218;
            LobbyShopHandler.kCmdCmdPurchaseEquipment   = 234999823;
            LobbyShopHandler.kCmdCmdSpendMoney          = -1180497472;
            NetworkBehaviour.RegisterCommandDelegate(typeof(LobbyShopHandler), LobbyShopHandler.kCmdCmdPurchaseItem, new NetworkBehaviour.CmdDelegate(LobbyShopHandler.InvokeCmdCmdPurchaseItem));
            NetworkBehaviour.RegisterCommandDelegate(typeof(LobbyShopHandler), LobbyShopHandler.kCmdCmdPurchaseEquipment, new NetworkBehaviour.CmdDelegate(LobbyShopHandler.InvokeCmdCmdPurchaseEquipment));
            NetworkBehaviour.RegisterCommandDelegate(typeof(LobbyShopHandler), LobbyShopHandler.kCmdCmdSpendMoney, new NetworkBehaviour.CmdDelegate(LobbyShopHandler.InvokeCmdCmdSpendMoney));

            // RPCs
            LobbyShopHandler.kRpcRpcForceBossItemSelection = 1390678965;
            // RPCs register with the same delegate type as commands. On clients
            // InvokeRpcRpcForceBossItemSelection dispatches them.
            NetworkBehaviour.RegisterRpcDelegate(typeof(LobbyShopHandler), LobbyShopHandler.kRpcRpcForceBossItemSelection, new NetworkBehaviour.CmdDelegate(LobbyShopHandler.InvokeRpcRpcForceBossItemSelection));

            // Network CRC
            NetworkCRC.RegisterBehaviour("LobbyShopHandler", 0);
        }
        /// <summary>
        /// Any type without a case, such as MAX, falls through and keeps the white default.
        /// </summary>
        private static Color GetItemTypeColor(EItemType itemType)
        {
            Color color = Color.white;
            switch (itemType)
            {
                case EItemType.WHITE:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.Tier1Item);
                    break;

                case EItemType.GREEN:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.Tier2Item);
                    break;

                case EItemType.RED:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.Tier3Item);
                    break;

                case EItemType.LUNAR:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarItem);
                    break;

                case EItemType.BOSS:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.BossItem);
                    break;

                case EItemType.EQUIPMENT:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.Equipment);
                    break;

                case EItemType.VOID:
                    color = ColorCatalog.GetColor(ColorCatalog.ColorIndex.VoidItem);
                    break;
            }
            return color;
        }
        /// <summary>
        /// Built once per chest by the UI_LobbyShop constructor as that chest's tooltip body. Only
        /// types with a nonzero chance get a line, so under the grid the row commented Small lists
        /// just WHITE and GREEN. Each line holds the type name in its rarity colour and then a %
        /// sign with the chance passed through KingUtil.MultToPercent and shown with no decimals.
        /// </summary>
        public static string GenerateChestDescription(EChestType chestType)
        {
            string desc = "";

            desc += "Pick an Item from a selection of " + CHEST_ITEM_SELECTION_COUNT.ToString() + "\n";
            desc += MainPlugin.ColorText("Item Rarity Chances:\n", "#C7B96A");

            for (int i = 0; i < (int)EItemType.MAX; ++i)
            {
                EItemType itemType = (EItemType)i;
                float chance = GetChestItemChance(chestType, itemType);
                if (chance != 0)
                {
                    desc += string.Format("{0} : {1}",
                        Util.GenerateColoredString(itemType.ToString(), GetItemTypeColor(itemType)),
                        MainPlugin.ColorText("%" + KingUtil.MultToPercent(chance).ToString("n0"), "#999999")
                        ) + "\n";
                }
            }

            return desc;
        }
        /// <summary>
        /// Indexes s_costArray by chest type value, so MAX or any other out-of-range cast throws.
        /// ClaimPaidChest also uses these prices as keys, so chests with equal prices are
        /// interchangeable there.
        /// </summary>
        public static uint GetCostOfChest(EChestType chestType)
        {
            return s_costArray[(int)chestType];
        }

        /// <summary>
        /// Opening is refused while KingKombatArenaComponent reports another UI open, but closing
        /// is always allowed. The events fire only when the flag really changes, so repeated opens
        /// never make OnShopOpen_Hook add extra CursorOpener components.
        /// </summary>
        public void SetIsOpenShop(bool val)
        {
            if (val == true)
            {
                if (GetComponent<KingKombatArenaComponent>().HasUIOpen())
                {
                    // can not open the shop when other UI's are open
                    return;
                }
            }

            if (m_isShopOpen != val)
            {
                m_isShopOpen = val;
                if (m_isShopOpen == true)
                {
                    m_onShopOpen?.Invoke();
                }
                else
                {
                    m_onShopClose?.Invoke();
                }
            }
        }
        public bool GetIsShopOpen()
        {
            return m_isShopOpen;
        }


        /// <summary>
        /// Does the work only on the authoritative instance, and only once the networked game mode
        /// data is built. In the waiting area, player input button 9 toggles the shop. Anywhere
        /// else the shop is forced shut every frame.
        /// </summary>
        protected override void InternalUpdate()
        {
            base.InternalUpdate();
            if (!hasAuthority)
            {
                return;
            }

            if (NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.isBuiltAndReady == false)
            {
                return;
            }

            if (KingKombatArenaMainPlugin.IsInWaitingArea(gameObject))
            {
                if (GetPlayerInput().GetButtonDown(9))
                {
                    // A toggle is ignored while an item choice is pending, so this path never
                    // closes over a paid, unpicked chest. ForceCloseShop settles that case by
                    // taking the first offer.
                    if (m_ui.IsChoosingItem() == false)
                    {
                        SetIsOpenShop(!GetIsShopOpen());
                    }
                }
            }
            else
            {
                // Runs every frame outside the waiting area. ForceCloseShop does nothing unless
                // the shop is open, so after the first close each call only checks the flag.
                m_ui.ForceCloseShop();
            }

            if (GetIsShopOpen())
            {
                // Fires every frame while open. OnShopActive_Hook uses it to restore a lost
                // selection and to regrey chests as money changes.
                m_onShopActive?.Invoke();
            }
        }

        /// <summary>
        /// Returns false when the HUD element is missing or its Init fails. AddUIElement_Hook
        /// creates the element only while the game mode is active.
        /// </summary>
        protected override bool InitUI()
        {
            m_ui = UIManager.Get().FindHUDUIElement("UI_LobbyShop") as UI_LobbyShop;
            if (m_ui != null && m_ui.Init(this))
            {
                return true;
            }
            return false;
        }

        public RoR2.CharacterMaster GetCharacterMaster()
        {
            return GetCharacterBody().master;
        }


        #region Chest Drop
        /// <summary>
        /// Adds up one row of s_chanceGrid and compares it with exactly 1 in float arithmetic. It
        /// only feeds a debug warning in GeneratePickupIndex, so a row that fails the check still
        /// rolls normally.
        /// </summary>
        private static bool IsValidChance(EChestType chestType)
        {
            float totalChance = 0;
            for (int i = 0; i < (int)EItemType.MAX; ++i)
            {
                totalChance += GetChestItemChance(chestType, (EItemType)i);
            }

            return totalChance == 1;
        }
        /// <summary>
        /// The row is the chest type value and the column is the item type value, in the order of
        /// the grid's header comment. Any value past the grid's seven rows or columns throws.
        /// </summary>
        public static float GetChestItemChance(EChestType chestType, EItemType eItemType)
        {
            return s_chanceGrid[(int)chestType, (int)eItemType];
        }
        /// <summary>
        /// Rolls a rarity by walking the chest's row and subtracting each weight from a uniform
        /// number in [0, 1]. For the row commented Small (0.9 WHITE, 0.1 GREEN), a roll of 0.5
        /// drops to -0.4 at WHITE and stops there. A roll of 0.95 leaves 0.05 after WHITE and
        /// reaches -0.05 at GREEN, so GREEN is picked. A row with no positive weight leaves MAX
        /// selected, and the list lookup then throws.
        /// </summary>
        public static PickupIndex GeneratePickupIndex(EChestType chestType, ref List<PickupIndex>[] itemPickupLists)
        {
            if (MainPlugin.DEBUG_MODE && !IsValidChance(chestType))
            {
                MainPlugin.DebugWarning("GetChestItemChance(); Invalid Chance Amount : chestType = " + chestType.ToString());
            }

            float randomChance = UnityEngine.Random.Range(0f, 1f);
            EItemType selectedType = EItemType.MAX;
            for (int i = 0; i < (int)EItemType.MAX; ++i)
            {
                EItemType itemType = (EItemType)i;
                float weight = GetChestItemChance(chestType, itemType);

                randomChance -= weight;
                // Only a type with a chance is picked. The last one also takes what float rounding
                // leaves above zero.
                if (weight > 0)
                {
                    selectedType = itemType;
                    if (randomChance <= 0)
                    {
                        MainPlugin.DebugLog("GeneratePickupIndex(); Selected: " + selectedType.ToString());
                        break;
                    }
                }
            }

            // The picked entry is removed from the caller's list, which is why one array of lists
            // is shared across a batch: no item repeats within one batch. The chosen list must not
            // be empty, because Range(0, 0) returns 0 and indexing an empty list throws.
            List<PickupIndex> pickupIndexList = itemPickupLists[(int)selectedType];
            int randomIndex = UnityEngine.Random.Range(0, pickupIndexList.Count);
            PickupIndex retPickupIndex = pickupIndexList[randomIndex];
            pickupIndexList.RemoveAt(randomIndex);
            return retPickupIndex;
        }
        /// <summary>
        /// Copies every rarity's drop list once and then draws count offers from those copies. The
        /// run's own lists stay untouched, and an item shows up at most once per batch. For
        /// example, a row that is all RED draws three different RED items and needs at least three
        /// available.
        /// </summary>
        public static List<PickupIndex> GeneratePickupIndexes(EChestType chestType, int count)
        {
            MainPlugin.DebugLog("GeneratePickupIndexes(); chestType = " + chestType.ToString());

            List<PickupIndex> pickupIndexList = new List<PickupIndex>();
            List<PickupIndex>[] itemPickupLists = new List<PickupIndex>[(int)EItemType.MAX];
            for (int i = 0; i < (int)EItemType.MAX; ++i)
            {
                itemPickupLists[i] = GetItemPickupList((EItemType)i);
            }

            for (int i = 0; i < count; ++i)
            {
                pickupIndexList.Add(GeneratePickupIndex(chestType, ref itemPickupLists));
            }
            
            return pickupIndexList;
        }
        /// <summary>
        /// Always returns a new list, so callers may remove entries freely. For VOID the three void
        /// tier lists are merged and deduplicated. A type without a case, such as MAX, yields an
        /// empty list. Reads Run.instance, so a run must be active.
        /// </summary>
        public static List<PickupIndex> GetItemPickupList(EItemType itemType)
        {
            List<PickupIndex> pickupList = new List<PickupIndex>();
            switch (itemType)
            {
                case EItemType.WHITE:
                    pickupList = Run.instance.availableTier1DropList;
                    break;
                case EItemType.GREEN:
                    pickupList = Run.instance.availableTier2DropList;
                    break;
                case EItemType.RED:
                    pickupList = Run.instance.availableTier3DropList;
                    break;
                case EItemType.LUNAR:
                    pickupList = Run.instance.availableLunarItemDropList;
                    break;
                case EItemType.BOSS:
                    pickupList = Run.instance.availableBossDropList;
                    break;
                case EItemType.EQUIPMENT:
                    pickupList = Run.instance.availableEquipmentDropList;
                    break;
                case EItemType.VOID:
                    pickupList.AddRange(Run.instance.availableVoidTier1DropList);
                    pickupList.AddRange(Run.instance.availableVoidTier2DropList);
                    pickupList.AddRange(Run.instance.availableVoidTier3DropList);
                    pickupList = pickupList.Distinct().ToList();
                    break;
            }

            List<PickupIndex> retList = new List<PickupIndex>();
            retList.AddRange(pickupList);
            return retList;
        }
        /// <summary>
        /// An item index wins when a pickup has both indexes. A pickup with neither sends nothing,
        /// and the chest already paid for stays unclaimed on the server.
        /// </summary>
        public void PurchaseItem(RoR2.CharacterMaster purchaserCharacterMaster, RoR2.PickupDef pickupDef)
        {
            if (pickupDef.itemIndex != ItemIndex.None)
            {
                CallCmdPurchaseItem(purchaserCharacterMaster.gameObject, (int)pickupDef.itemIndex);
                return;
            }
            else if (pickupDef.equipmentIndex != EquipmentIndex.None)
            {
                CallCmdPurchaseEquipment(purchaserCharacterMaster.gameObject, (int)pickupDef.equipmentIndex);
            }
        }
        #endregion


        /// <summary>
        /// Because the size is given explicitly, there must be exactly EChestType.MAX initializers,
        /// so a new chest type won't compile until a price is added here. ClaimPaidChest matches
        /// these values, and two entries share 800, so a payment for either of those chests can be
        /// claimed against either row.
        /// </summary>
        private static uint[] s_costArray = new uint[(int)EChestType.MAX]
        {
            120, //small
            250,
            600,
            700,
            800,
            400,    //boss
            800,
        };
        /// <summary>
        /// Unlike the price array, its size is not tied to the enums. A new chest or item type
        /// needs a matching row or column, or GetChestItemChance throws. Each row should add up to
        /// 1 to pass IsValidChance in debug builds.
        /// </summary>
        private readonly static float[,/*Chest Type*/ /*Item Type*/] s_chanceGrid = new float[,]
        {
                                     /*White,   Green,  Red,    Lunar,  Boss,   Equipment,  Void*/
        /*Small*/                    { 0.9f,  0.1f,   0.0f,   0.0f,   0.0f,   0.0f,       0.0f },
        /*White*/                    { 0.05f, 0.9f,   0.05f,  0.0f,   0.0f,   0.0f,       0.0f },
        /*Green*/                    { 0.0f,  0.0f,   1f,     0.0f,   0.0f,   0.0f,       0.0f },
        /*Red*/                      { 0.0f,  0.0f,   0.0f,   1.0F,   0.0f,   0.0f,       0.0f },
        /*Lunar*/                    { 0.0f,  0.0f,   0.0f,   0.0f,   1f,   0.0f,       0.0f },
        /*Boss*/                     { 0.0f,  0.0f,   0.0f,   0.0f,   0.0f,   1f,       0.0f },
        /*Equipment*/                { 0.0f,  0.0f,   0.0f,   0.0f,   0.0f,   0.0f,        1f },
        };

        /// <summary>
        /// Buys chests for a character with no player input. The number of attempts is money
        /// divided by the SMALL price, rounded down: 500 money at a SMALL price of 120 gives 4.
        /// Each attempt goes ahead with a 50% chance, picks at random among the affordable non-BOSS
        /// chests, and then picks one of the three rolled offers at random. Affordability is
        /// checked again on each attempt against the master's current money.
        /// </summary>
        public void AttemptPurchaseAI()
        {
            float buyChance = .5f;
            int attemptCount = Mathf.FloorToInt(GetCharacterMaster().money / GetCostOfChest(EChestType.SMALL));
            for (int i = 0; i < attemptCount; ++i)
            {
                if (UnityEngine.Random.Range(0f, 1f) < buyChance)
                {
                    List<EChestType> purchasableChests = new List<EChestType>();
                    for (int t = 0; t < (int)EChestType.MAX; ++t)
                    {
                        EChestType chestType = (EChestType)t;
                        // BOSS chests come only through the forced selection and are never bought
                        // here.
                        if (chestType == EChestType.BOSS)
                        {
                            continue;
                        }

                        if (CanAfford(GetCharacterMaster(), GetCostOfChest(chestType)) == true)
                        {
                            purchasableChests.Add(chestType);
                        }
                    }

                    if (purchasableChests.Count > 0)
                    {
                        int randomChestIndex = UnityEngine.Random.Range(0, purchasableChests.Count);
                        EChestType chosenChestType = purchasableChests[randomChestIndex];

                        List<PickupIndex> pickups = GeneratePickupIndexes(chosenChestType, CHEST_ITEM_SELECTION_COUNT);
                        int pickedItemID = UnityEngine.Random.Range(0, pickups.Count);

                        // The spend goes first so that the server has recorded the paid price
                        // before the purchase command runs ClaimPaidChest. In the other order the
                        // claim finds no price and is refused.
                        CallCmdSpendMoney(GetCharacterMaster().gameObject, GetCostOfChest(chosenChestType));
                        PurchaseItem(GetCharacterMaster(), PickupCatalog.GetPickupDef(pickups[pickedItemID]));
                    }
                }
            }
        }

        /// <summary>
        /// Debug-only IMGUI, drawn only for the authoritative player's own character and only with
        /// the debug display on. Give Money adds 1000. Kill Monsters finds every CharacterBody in
        /// the scene and deals 99999 damage to each one on the Monster team.
        /// </summary>
        private void OnGUI()
        {
            if (!MainPlugin.DEBUG_MODE || !MainPlugin.DEBUG_DISPLAY)
            {
                return;
            }

            if (KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE == false)
            {
                return;
            }

            if (hasAuthority == false)
            {
                return;
            }

            if (GetCharacterMaster() == null)
            {
                return;
            }

            if (GetCharacterMaster().playerCharacterMasterController == null)
            {
                return;
            }

            if (GUI.Button(new Rect(Screen.width / 2, 50, 100, 30), "Give Money"))
            {
                GetCharacterMaster().GiveMoney(1000);
            }

            if (GUI.Button(new Rect(Screen.width / 2 + 100, 50, 100, 30), "Kill Monsters"))
            {
                UnityEngine.Object[] characterBodies = UnityEngine.Object.FindObjectsByType(typeof(CharacterBody), FindObjectsSortMode.None);
                MainPlugin.DebugLog(string.Format("Found Character Bodies : {0}", characterBodies.Length));

                foreach (RoR2.CharacterBody characterBody in characterBodies)
                {
                    if (characterBody.teamComponent.teamIndex == TeamIndex.Monster)
                    {
                        RoR2.DamageInfo damageInfo = new RoR2.DamageInfo();
                        damageInfo.position = characterBody.transform.position;
                        damageInfo.damage = 99999f;
                        characterBody.healthComponent.TakeDamage(damageInfo);
                    }
                }
            }
        }


        /// <summary>
        /// The comparison is inclusive, so money exactly equal to the cost is enough. The UI
        /// greying and the server's check in CmdSpendMoney both use it.
        /// </summary>
        public bool CanAfford(RoR2.CharacterMaster characterMaster, uint cost)
        {
            return characterMaster.money >= cost;
        }


        #region Networking

        #region Cmds
        /// <summary>
        /// Runs on the server. ClaimPaidChest is checked first, so nothing is granted unless a paid
        /// chest of a matching rarity is used up. The item goes to the body's inventory, or to the
        /// master's when the body reports none. An index with no ItemDef grants nothing, even
        /// though the chest has already been used.
        /// </summary>
        [Command]
        public void CmdPurchaseItem(GameObject characterMasterGO, int itemIndex)
        {
            MainPlugin.DebugLog("CmdPurchaseItem() Called! " + characterMasterGO.name + " | itemIndex = " + itemIndex.ToString());
            if (!ClaimPaidChest(characterMasterGO, PickupCatalog.FindPickupIndex((RoR2.ItemIndex)itemIndex)))
            {
                return;
            }
            RoR2.CharacterMaster characterMaster = characterMasterGO.GetComponent<RoR2.CharacterMaster>();
            RoR2.Inventory inventory = characterMaster.GetBody().inventory;
            if (inventory == null)
            {
                inventory = characterMaster.inventory;
            }

            RoR2.ItemDef itemDef = ItemCatalog.GetItemDef((RoR2.ItemIndex)itemIndex);
            if (itemDef != null)
            {
                inventory.GiveItem(itemDef, 1);
            }
        }

        /// <summary>
        /// Works like CmdPurchaseItem, for equipment. SetEquipmentIndex sets the equipment rather
        /// than adding it, so the new equipment takes the place of what the inventory held.
        /// </summary>
        [Command]
        public void CmdPurchaseEquipment(GameObject characterMasterGO, int equipmentIndex)
        {
            MainPlugin.DebugLog("CmdPurchaseItem() Called! " + characterMasterGO.name + " | equipmentIndex = " + equipmentIndex.ToString());
            if (!ClaimPaidChest(characterMasterGO, PickupCatalog.FindPickupIndex((RoR2.EquipmentIndex)equipmentIndex)))
            {
                return;
            }
            RoR2.CharacterMaster characterMaster = characterMasterGO.GetComponent<RoR2.CharacterMaster>();
            RoR2.Inventory inventory = characterMaster.GetBody().inventory;
            if (inventory == null)
            {
                inventory = characterMaster.inventory;
            }

            RoR2.EquipmentDef equipmentDef = EquipmentCatalog.GetEquipmentDef((RoR2.EquipmentIndex)equipmentIndex);
            if (equipmentDef != null)
            {
                inventory.SetEquipmentIndex(equipmentDef.equipmentIndex);
            }
        }

        /// <summary>
        /// Only this handler's own master can be charged, and only when it can afford the amount.
        /// Otherwise the command is ignored and no price is recorded, so the later pick is refused.
        /// On success the amount is both taken off and queued as an unclaimed chest.
        /// </summary>
        [Command]
        public void CmdSpendMoney(GameObject characterMasterGO, uint moneyAmount)
        {
            RoR2.CharacterMaster characterMaster = characterMasterGO.GetComponent<RoR2.CharacterMaster>();
            if (characterMaster != null && characterMaster == GetCharacterMaster() && CanAfford(characterMaster, moneyAmount))
            {
                characterMaster.money -= moneyAmount;
                m_unclaimedChestPrices.Add(moneyAmount);
            }
        }

        /// <summary>
        /// Server only. A pick is granted only to this handler's own master, and only if the item
        /// is in the run's drop lists and one of the chests it paid for (and has not picked from)
        /// can offer that item's rarity. That chest is then used up.
        /// </summary>
        private bool ClaimPaidChest(GameObject characterMasterGO, PickupIndex pickupIndex)
        {
            // A request that names any master other than this handler's own is rejected.
            if (characterMasterGO != GetCharacterMaster().gameObject)
            {
                return false;
            }

            // Rarities are tried in enum order. A GREEN item matches the chests whose rows give
            // GREEN a chance above zero, the rows commented Small and White, and the first of
            // their prices found in the list is removed. An item listed under more than one rarity
            // moves on to the next rarity when no chest matched.
            for (int i = 0; i < (int)EItemType.MAX; ++i)
            {
                if (GetItemPickupList((EItemType)i).Contains(pickupIndex))
                {
                    for (int t = 0; t < (int)EChestType.MAX; ++t)
                    {
                        if (GetChestItemChance((EChestType)t, (EItemType)i) > 0 && m_unclaimedChestPrices.Remove(GetCostOfChest((EChestType)t)))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region RPCs
        /// <summary>
        /// Only the owning client acts on this. It opens the shop and replaces the current view
        /// with a free BOSS offer.
        /// </summary>
        [ClientRpc]
        public void RpcForceBossItemSelection()
        {
            if (hasAuthority)
            {
                SetIsOpenShop(true);
                if (m_ui != null)
                {
                    m_ui.ForceBossItemSelection();
                }
            }
        }

        // dont use
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // This component syncs no fields, so serialization is left entirely to the base.
            return base.OnSerialize(writer, forceAll);
        }

        // dont use
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion

        #region Reflection Functions
        private void UNetVersion()
        {
        }
        /// <summary>
        /// Server-side entry for CmdPurchaseItem. It reads the arguments in the order
        /// CallCmdPurchaseItem writes them: the GameObject, then the index as a packed unsigned
        /// value. The cast back to int restores negatives, so -1 travels as 4294967295 and comes
        /// back as -1.
        /// </summary>
        protected static void InvokeCmdCmdPurchaseItem(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPurchaseItem called on client.");
                return;
            }

            ((LobbyShopHandler)obj).CmdPurchaseItem(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
        }
        protected static void InvokeCmdCmdPurchaseEquipment(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdPurchaseEquipment called on client.");
                return;
            }
            ((LobbyShopHandler)obj).CmdPurchaseEquipment(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
        }
        /// <summary>
        /// The amount stays unsigned from end to end, so it needs no cast.
        /// </summary>
        protected static void InvokeCmdCmdSpendMoney(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSpendMoney called on client.");
                return;
            }
            ((LobbyShopHandler)obj).CmdSpendMoney(reader.ReadGameObject(), reader.ReadPackedUInt32());
        }
        /// <summary>
        /// On a host the command runs directly, with no serialization. A remote client writes the
        /// header, this command's id, the object's netId, the master GameObject and the index, then
        /// sends on channel 0. The write order must match the reads in InvokeCmdCmdPurchaseItem.
        /// </summary>
        public void CallCmdPurchaseItem(GameObject characterMasterGO, int itemIndex)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPurchaseItem called on server.");
                return;
            }

            if (isServer)
            {
                CmdPurchaseItem(characterMasterGO, itemIndex);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPurchaseItem);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(characterMasterGO);
            networkWriter.WritePackedUInt32((uint)itemIndex);
            SendCommandInternal(networkWriter, 0, "CmdPurchaseItem");
        }
        /// <summary>
        /// Same host shortcut and layout as CallCmdPurchaseItem. The equipment index crosses as a
        /// packed uint and is read back as int.
        /// </summary>
        public void CallCmdPurchaseEquipment(GameObject characterMasterGO, int equipmentIndex)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdPurchaseEquipment called on server.");
                return;
            }

            if (isServer)
            {
                CmdPurchaseEquipment(characterMasterGO, equipmentIndex);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdPurchaseEquipment);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(characterMasterGO);
            networkWriter.WritePackedUInt32((uint)equipmentIndex);
            SendCommandInternal(networkWriter, 0, "CmdPurchaseEquipment");
        }
        /// <summary>
        /// Same layout again, with the unsigned amount as the last field. CmdSpendMoney decides on
        /// the server whether the amount is really taken.
        /// </summary>
        public void CallCmdSpendMoney(GameObject characterMasterGO, uint moneyAmount)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSpendMoney called on server.");
                return;
            }

            if (isServer)
            {
                CmdSpendMoney(characterMasterGO, moneyAmount);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSpendMoney);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(characterMasterGO);
            networkWriter.WritePackedUInt32(moneyAmount);
            SendCommandInternal(networkWriter, 0, "CmdSpendMoney");
        }
        /// <summary>
        /// Client-side dispatch for the boss selection RPC. On a process with no active client it
        /// only logs.
        /// </summary>
        protected static void InvokeRpcRpcForceBossItemSelection(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcForceBossItemSelection called on server.");
            }
            else
            {
                ((LobbyShopHandler)obj).RpcForceBossItemSelection();
            }
        }
        /// <summary>
        /// Server only. Each call queues one more claimable BOSS price, so two calls before a pick
        /// allow two claims. The price is queued before the RPC goes out, so it is already there
        /// when the owner's pick arrives.
        /// </summary>
        public void CallRpcForceBossItemSelection()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcForceBossItemSelection called on client.");
                return;
            }
            // The forced pick is free: the server counts it as a paid BOSS chest.
            m_unclaimedChestPrices.Add(GetCostOfChest(EChestType.BOSS));
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcForceBossItemSelection);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcForceBossItemSelection");
        }
        #endregion

        #endregion

        /// <summary>
        /// Raised by SetIsOpenShop and InternalUpdate. UI_LobbyShop.Init subscribes to all three,
        /// once per Init call.
        /// </summary>
        public Action m_onShopOpen;
        public Action m_onShopClose;
        public Action m_onShopActive;

        /// <summary>
        /// Number of offers per chest. UI_LobbyShop reads this many choose buttons, so its panel
        /// needs at least this many.
        /// </summary>
        public const int CHEST_ITEM_SELECTION_COUNT = 3;

        /// <summary>
        /// Written only by SetIsOpenShop, so the open and close events always match its changes.
        /// </summary>
        private bool m_isShopOpen = false;
        private UI_LobbyShop m_ui;

        // Server only: the price of each chest bought and not yet picked from.
        private List<uint> m_unclaimedChestPrices = new List<uint>();

        /// <summary>
        /// Set by the static constructor. They tag outgoing messages and key the registered
        /// handlers.
        /// </summary>
        private static int kCmdCmdPurchaseItem;
        private static int kCmdCmdPurchaseEquipment;
        private static int kCmdCmdSpendMoney;
        private static int kRpcRpcForceBossItemSelection;
    }
    /// <summary>
    /// Holds this character's active trait and runs the selection handshake. The server calls
    /// CallRpcPromptTraitSelection, the owner answers through CallCmdSetTrait, and the result comes
    /// back as participant data that InternalUpdate polls on every peer.
    /// </summary>
    public class TraitHandler : CharacterModComponent
    {
        /// <summary>
        /// Same registration scheme as LobbyShopHandler, with one command and one RPC.
        /// </summary>
        static TraitHandler()
        {
            // CMD
            TraitHandler.kCmdCmdSetTrait = -1862245976;
            NetworkBehaviour.RegisterCommandDelegate(typeof(TraitHandler), TraitHandler.kCmdCmdSetTrait, new NetworkBehaviour.CmdDelegate(TraitHandler.InvokeCmdCmdSetTrait));

            // RPC
            TraitHandler.kRpcRpcPromptTraitSelection = 6952788;
            NetworkBehaviour.RegisterRpcDelegate(typeof(TraitHandler), TraitHandler.kRpcRpcPromptTraitSelection, new NetworkBehaviour.CmdDelegate(TraitHandler.InvokeRpcRpcPromptTraitSelection));
            NetworkCRC.RegisterBehaviour("TraitHandler", 0);
        }

        /// <summary>
        /// Enables the new trait on the current body. InternalUpdate assigns a trait only while
        /// none is held, so on that path there is no earlier trait to disable.
        /// </summary>
        public void AssignTrait(Trait newTrait)
        {
            m_currentTrait = newTrait;
            if (GetCurrentTrait() != null)
            {
                GetCurrentTrait().OnTraitEnabled(GetCharacterBody());
            }
        }

        /// <summary>
        /// Runs on every peer while the game mode is active. Once a trait is held, only the owner
        /// and the server update it. Until then each peer polls the participant data every frame,
        /// where -1 means no trait has been chosen yet.
        /// </summary>
        protected override void InternalUpdate()
        {
            base.InternalUpdate();
            if (KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE == false)
            {
                return;
            }

            if(GetCurrentTrait() != null)
            {
                if (this.hasAuthority || NetworkServer.active)
                {
                    UpdateActiveTrait();
                }
            }
            else
            {
                if (NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.isBuiltAndReady)
                {
                    int traitIndex = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(GetCharacterBody().master).GetTraitIndex();
                    if (traitIndex != -1)
                    {
                        Trait templateTrait = TraitBank.GetTrait(traitIndex);
                        // A new instance of the bank trait's type is made so that per-character
                        // state is not shared with the template. Activator needs a public
                        // parameterless constructor on that type. The template's buff def is
                        // copied over before the trait is enabled.
                        Trait newTrait = Activator.CreateInstance(templateTrait.GetType()) as Trait;
                        newTrait.SetBuffDef(templateTrait.GetBuffDef());
                        AssignTrait(newTrait);
                    }
                }
            }
        }

        public Trait GetCurrentTrait()
        {
            return m_currentTrait;
        }

        private void UpdateActiveTrait()
        {
            GetCurrentTrait().OnUpdate();
        }

        protected override void OnFirstUpdate()
        {
            base.OnFirstUpdate();
        }

        /// <summary>
        /// Other arena UIs are closed first. Options are generated only while the picker is not
        /// showing, so a repeated prompt keeps the current choices instead of rerolling them.
        /// </summary>
        private void ShowTraitSelectionUI()
        {
            KingKombatArenaComponent kombatArenaComponent = GetComponent<KingKombatArenaComponent>();
            if (kombatArenaComponent != null)
            {
                kombatArenaComponent.CloseAllUIButTraitSelection();
            }

            UI_TraitSelection ui_traitSelection = UIManager.Get().FindHUDUIElement("UI_TraitSelection") as UI_TraitSelection;
            if (ui_traitSelection.IsActive() == false)
            {
                MainPlugin.DebugWarning("ShowTraitSelectionUI()");

                ui_traitSelection.SetupTraitOptions(GenerateSelectableTraitIndexes());
                ui_traitSelection.SetTraitSelectionActive(true);

            }
        }

        /// <summary>
        /// Traits banned by name in the rules config are left out, then NUM_SELECTION_OPTIONS
        /// different indexes are drawn by removing each pick. With five allowed traits and three
        /// options, two stay unused. With fewer allowed traits than options, the draw indexes an
        /// empty list and throws.
        /// </summary>
        public int[] GenerateSelectableTraitIndexes()
        {
            List<string> bannedTraitNames = KingUtil.CreateListFromString(NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.m_cachedKombatArenaRules.config_bannedTraits);
            List<int> selectableTraitIndices = new List<int>();
            for (int i = 0; i < TraitBank.Traits.GetCount(); ++i)
            {
                if (Bans.IsTraitBanned(TraitBank.GetTrait(i).GetDBName(), bannedTraitNames) == false)
                {
                    selectableTraitIndices.Add(i);
                }
            }

            int[] traitOptions = new int[UI_TraitSelection.NUM_SELECTION_OPTIONS];
            for (int i = 0; i < UI_TraitSelection.NUM_SELECTION_OPTIONS; ++i)
            {
                int randomTraitOptionIndex = UnityEngine.Random.Range(0, selectableTraitIndices.Count);
                traitOptions[i] = selectableTraitIndices[randomTraitOptionIndex];
                selectableTraitIndices.RemoveAt(randomTraitOptionIndex);
            }
            return traitOptions;
        }

        /// <summary>
        /// Lets the trait undo its effects when this component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (GetCurrentTrait() != null)
            {
                GetCurrentTrait().OnTraitDisabled();
            }
        }

        protected override bool InitUI()
        {
            UI_TraitSelection ui_traitSelection = UIManager.Get().FindHUDUIElement("UI_TraitSelection") as UI_TraitSelection;
            if (ui_traitSelection != null && ui_traitSelection.Init(this))
            {
                return true;
            }
            return false;
        }

        public bool IsTraitSelectionOpen()
        {
            UI_TraitSelection ui_traitSelection = UIManager.Get().FindHUDUIElement("UI_TraitSelection") as UI_TraitSelection;
            return (ui_traitSelection != null && ui_traitSelection.IsActive() == true);
        }

        /// <summary>
        /// Server only. Does nothing until the game mode data is built.
        /// </summary>
        [Command]
        public void CmdSetTrait(int traitIndex)
        {
            if (NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.isBuiltAndReady == false)
            {
                return;
            }

            // Taken by ref so that SetTraitIndex acts on the stored entry itself. The chat
            // announcement goes out only when SetTraitIndex reports success.
            ref ParticipantData controlledParticipant = ref NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(GetCharacterBody().master);
            if (controlledParticipant.SetTraitIndex(traitIndex))
            {
                Trait appliedTrait = TraitBank.GetTrait(traitIndex);
                MainPlugin.SendChatMessageToAll(string.Format("{0} Selected Trait: {1}",
                    controlledParticipant.GetBestMasterName(),
                    Util.GenerateColoredString(appliedTrait.GetDisplayName(), ColorCatalog.GetColor(ColorCatalog.ColorIndex.BossItem)))
                    );
            }
        }

        /// <summary>
        /// A client that owns this character gets the picker. The server answers by itself, with a
        /// random trait, for a character whose master has no player controller.
        /// </summary>
        [ClientRpc]
        public void RpcPromptTraitSelection()
        {
            if (hasAuthority)
            {
                ShowTraitSelectionUI();
            }
            else
            {
                if (NetworkServer.active && GetCharacterBody() != null && GetCharacterBody().master != null && GetCharacterBody().master.playerCharacterMasterController == null)
                {
                    CallCmdSetTrait(TraitBank.GetRandomTraitIndex(false));
                }
            }
        }

        /// <summary>
        /// Debug fallback that lists every trait in the bank, banned or not, while the picker is
        /// open. Button i sits at y = 100 + 30i, so the third button is at 160.
        /// </summary>
        private void OnGUI()
        {
            if (MainPlugin.DEBUG_MODE == false || hasAuthority == false || IsInit() == false)
            {
                return;
            }

            if (IsTraitSelectionOpen())
            {
                for (int i = 0; i < TraitBank.Traits.GetCount(); ++i)
                {
                    if (GUI.Button(new Rect(100, 100 + 30 * i, 100, 30), TraitBank.GetTrait(i).GetDisplayName()))
                    {
                        CallCmdSetTrait(i);
                    }
                }
            }
        }


        #region Reflection Functions
        private void UNetVersion()
        {
        }
        /// <summary>
        /// Reads the index back as int, so a negative value survives the packed uint round trip.
        /// </summary>
        protected static void InvokeCmdCmdSetTrait(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetTrait called on client.");
                return;
            }
            ((TraitHandler)obj).CmdSetTrait((int)reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Same host shortcut and message layout as the shop's Call methods, with the trait index
        /// as the only argument.
        /// </summary>
        public void CallCmdSetTrait(int traitIndex)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetTrait called on server.");
                return;
            }
            if (isServer)
            {
                CmdSetTrait(traitIndex);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSetTrait);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)traitIndex);
            SendCommandInternal(networkWriter, 0, "CmdSetTrait");
        }
        protected static void InvokeRpcRpcPromptTraitSelection(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcPromptTraitSelection called on server.");
            }
            else
            {
                ((TraitHandler)obj).RpcPromptTraitSelection();
            }
        }
        /// <summary>
        /// Server only. Each client that receives this decides in RpcPromptTraitSelection whether
        /// to act, and the server itself handles characters with no player.
        /// </summary>
        public void CallRpcPromptTraitSelection()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcPromptTraitSelection called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcPromptTraitSelection);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcPromptTraitSelection");
        }

        #region Networking

        // dont use
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // Pass-through, because this component syncs no fields.
            return base.OnSerialize(writer, forceAll);
        }

        // dont use
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion

        #endregion


        /// <summary>
        /// Null until a trait is assigned. While it is null, InternalUpdate keeps polling the
        /// participant data.
        /// </summary>
        private Trait m_currentTrait;

        private static int kCmdCmdSetTrait;
        private static int kRpcRpcPromptTraitSelection;
    }

    /// <summary>
    /// HUD element for the chest shop. It has two panels: MAIN, where a chest is bought, and
    /// CHOOSE_ITEM, where one of three offered items is taken. Only one panel is shown at a time.
    /// </summary>
    public class UI_LobbyShop : UI_Element
    {
        /// <summary>
        /// Set by Init. It stays null until the handler's InitUI runs, and ValidateElement keeps
        /// the shop hidden until then.
        /// </summary>
        private LobbyShopHandler m_parent;

        /// <summary>
        /// Indexed by chest type value. Slot i is bound to the GameObject named "ShopElementUIGO_"
        /// plus i, so the prefab needs one element for each value from 0 up to MAX - 1.
        /// </summary>
        private UnityEngine.UI.Button[] m_purchaseChestButtons = new UnityEngine.UI.Button[(int)EChestType.MAX];
        /// <summary>
        /// Reused for every offer. SetupChooseItemButton clears and rebinds their listeners each
        /// time.
        /// </summary>
        private UnityEngine.UI.Button[] m_chooseItemButtons;

        /// <summary>
        /// MAX means no chest has been chosen yet. A real chest must be set before
        /// AssignChooseItemButtons or RerollChooseItemButtons runs, because MAX is past the end of
        /// the chance grid.
        /// </summary>
        private EChestType m_currentChestType = EChestType.MAX;

        /// <summary>
        /// Kept from the last offer so that a reroll builds the same kind of offer.
        /// </summary>
        private bool m_currentCloseOnClick = false;

        private UnityEngine.GameObject m_itemPurchasePanel;

        private UnityEngine.GameObject m_itemChoosePanel;

        /// <summary>
        /// Set only through SetShopState, which the constructor calls with MAIN.
        /// </summary>
        private EShopState m_eShopState;

        private UnityEngine.UI.Button m_rerollButton;

        private UnityEngine.UI.Text m_rerollCountText;

        /// <summary>
        /// Binds every child control by name, so the prefab must contain ItemPurchasePanel,
        /// ItemChoosePanel, one ShopElementUIGO per chest, and RerollElementUIGO with CountText and
        /// CoverImage. A name that isn't found fails here, while the element is built.
        /// </summary>
        public UI_LobbyShop(UnityEngine.GameObject newUIGO)
        {
            this.m_uiGO = newUIGO;

            this.m_itemPurchasePanel = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "ItemPurchasePanel").gameObject;
            this.m_itemChoosePanel = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "ItemChoosePanel").gameObject;

            for (int i = 0; i < (int)EChestType.MAX; i++)
            {
                // For these small indexes n0 adds no group separator, so index 3 looks for
                // ShopElementUIGO_3.
                this.m_purchaseChestButtons[i] = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "ShopElementUIGO_" + i.ToString("n0")).GetComponent<UnityEngine.UI.Button>();

                // The chest type is copied into a loop-local so each delegate captures its own
                // value. Capturing the shared loop variable i would make every button see MAX.
                EChestType chestType = (EChestType)i;

                // The price is read once here. The click handler and the tooltip keep this value
                // for the lifetime of the element.
                uint chestPrice = LobbyShopHandler.GetCostOfChest(chestType);

                // The enum name is used as plain text, so SMALL gives the title SMALL CHEST.
                string tooltipTitle = chestType.ToString() + " CHEST";

                string tooltipDescription = LobbyShopHandler.GenerateChestDescription(chestType);

                // The handler captures this iteration's chest type and price.
                this.SetupPurchaseChestButton(this.m_purchaseChestButtons[i], chestPrice, tooltipTitle, tooltipDescription, delegate
                {
                    this.OnPurchaseChestButtonPressed(chestType, chestPrice);
                });
            }

            // Children are returned in hierarchy order. RefreshChooseItemButtons indexes 0 to 2,
            // so the panel needs at least three buttons. Button 0 is the default selection and the
            // one ForceCloseShop triggers.
            this.m_chooseItemButtons = this.m_itemChoosePanel.GetComponentsInChildren<UnityEngine.UI.Button>();

            this.m_rerollButton = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "RerollElementUIGO").GetComponent<UnityEngine.UI.Button>();
            this.m_rerollButton.onClick.AddListener(delegate
            {
                // A reroll keeps the closeOnClick of the offer it replaces, so only a forced BOSS
                // pick closes the shop.
                this.RerollChooseItemButtons(this.m_currentCloseOnClick);
            });
            // CountText is looked up only under the reroll button, not the whole element.
            this.m_rerollCountText = MainPlugin.FindTransformRecursive(this.m_rerollButton.transform, "CountText").GetComponent<UnityEngine.UI.Text>();

            // This needs NetworkedGameModeManager.instance to exist when the element is
            // constructed.
            this.RefreshRerollButton();

            // Starts on the chest list with the first chest selected.
            this.SetShopState(EShopState.MAIN);
        }

        /// <summary>
        /// Reads the shared counter and CanReroll on every call. It runs at construction, after
        /// each reroll, and on entering CHOOSE_ITEM.
        /// </summary>
        private void RefreshRerollButton()
        {
            this.m_rerollButton.interactable = NetworkedGameModeManager.instance.CanReroll();
            this.m_rerollCountText.text = NetworkedGameModeManager.instance.GetRerollCount().ToString("n0");
            // The cover image darkens the button to 0.8 alpha when no reroll is available and is
            // fully transparent otherwise.
            MainPlugin.FindTransformRecursive(this.m_rerollButton.transform, "CoverImage").GetComponent<UnityEngine.UI.Image>().color = new UnityEngine.Color(0f, 0f, 0f, NetworkedGameModeManager.instance.CanReroll() ? 0f : 0.8f);
        }

        /// <summary>
        /// LobbyShopHandler calls this to block toggling while a choice is pending.
        /// </summary>
        public bool IsChoosingItem()
        {
            return this.m_eShopState == EShopState.CHOOSE_ITEM;
        }

        /// <summary>
        /// Steps run in this order. The state switch selects button 0 and refreshes the reroll
        /// button. m_currentChestType must then be set before AssignChooseItemButtons, because that
        /// call reads it to generate the offers.
        /// </summary>
        private void OnPurchaseChestButtonPressed(EChestType chestType, uint chestPrice, bool closeOnClick = false)
        {
            MainPlugin.DebugWarning("OnClickCalled(); chestType = " + chestType.ToString());

            // A zero price skips the spend command. ForceBossItemSelection uses this for its free
            // pick.
            if (chestPrice > 0)
            {
                // No affordability check is made here. UpdatePurchaseButton disables purchase
                // buttons the player cannot afford.
                this.m_parent.CallCmdSpendMoney(this.m_parent.GetCharacterBody().master.gameObject, chestPrice);
            }

            this.SetShopState(EShopState.CHOOSE_ITEM);

            this.m_currentChestType = chestType;

            // The offers are rolled locally, even if the server later refuses the spend. In that
            // case the pick is rejected by ClaimPaidChest and nothing is granted.
            this.AssignChooseItemButtons(closeOnClick);

            // The sound plays locally on the handler's object, whatever the server decides.
            MainPlugin.PlaySoundEvent(this.m_parent.gameObject, KombatArenaSounds.ka_betplaced, 100);
        }

        /// <summary>
        /// closeOnClick is stored before the buttons are rebuilt, so a later reroll reuses it.
        /// </summary>
        public void AssignChooseItemButtons(bool closeOnClick)
        {
            // This produces three offers, matching the fixed loop in RefreshChooseItemButtons. The
            // generated list must hold at least three entries.
            List<PickupIndex> pickupIndexList = LobbyShopHandler.GeneratePickupIndexes(this.m_currentChestType, LobbyShopHandler.CHEST_ITEM_SELECTION_COUNT);
            this.m_currentCloseOnClick = closeOnClick;

            this.RefreshChooseItemButtons(pickupIndexList, closeOnClick);
        }

        /// <summary>
        /// Rolls new offers first and then spends the reroll. Nothing is sent to the server,
        /// because offers are rolled on the client and only the final pick is checked.
        /// </summary>
        public void RerollChooseItemButtons(bool closeOnClick)
        {
            // The reroll counter lives on NetworkedGameModeManager and is shared with the trait
            // selection screen, so a reroll spent here is gone there too.
            if (NetworkedGameModeManager.instance.GetRerollCount() <= 0)
            {
                return;
            }

            this.AssignChooseItemButtons(closeOnClick);

            // For example, a count of 2 becomes 1 here.
            NetworkedGameModeManager.instance.AddRerollCount(-1);

            // Refreshed after the decrement, so the button greys at once if CanReroll now reports
            // false.
            this.RefreshRerollButton();
        }

        /// <summary>
        /// Any state other than MAIN or CHOOSE_ITEM hides both panels and selects nothing.
        /// </summary>
        public void SetShopState(EShopState eShopState)
        {
            // Both panels follow the same state, so at most one is visible.
            this.m_eShopState = eShopState;

            this.m_itemPurchasePanel.SetActive(this.m_eShopState == EShopState.MAIN);
            this.m_itemChoosePanel.SetActive(this.m_eShopState == EShopState.CHOOSE_ITEM);

            switch(this.m_eShopState)
            {
                case EShopState.MAIN:
                    // The prefab must have at least one chest button at index 0.
                    this.m_purchaseChestButtons[0].Select();
                    break;

                case EShopState.CHOOSE_ITEM:
                    this.m_chooseItemButtons[0].Select();

                    // Refreshed on entry because the shared counter may have changed in the trait
                    // screen.
                    this.RefreshRerollButton();

                    break;
            }
        }

        /// <summary>
        /// Called only from the constructor, once for each chest button.
        /// </summary>
        private void SetupPurchaseChestButton(UnityEngine.UI.Button buttonToAssign, uint cost, string tooltipTitle, string tooltipDescription, System.Action onClickAction)
        {
            // The cost is formatted with the current culture, so 1500 becomes "$1,500" under
            // en-US.
            MainPlugin.FindTransformRecursive(buttonToAssign.transform, "CostText").GetComponent<UnityEngine.UI.Text>().text = "$" + cost.ToString("n0");

            TooltipProvider tooltipProvider = KingUtil.SetupTooltipProvider(buttonToAssign.gameObject);
            tooltipProvider.titleColor = UnityEngine.Color.black;
            tooltipProvider.bodyColor = UnityEngine.Color.black;

            tooltipProvider.titleToken = tooltipTitle;
            tooltipProvider.bodyToken = tooltipDescription;

            // The listener is added and never removed. This method must run once per button, or a
            // single click would fire several purchases.
            buttonToAssign.onClick.AddListener(delegate
            {
                onClickAction?.Invoke();
            });
        }

        /// <summary>
        /// Depends on button index i matching chest type value i, as bound in the constructor.
        /// </summary>
        private void RefreshPurchaseButtons()
        {
            for (int i = 0; i < this.m_purchaseChestButtons.Length; i++)
            {
                this.UpdatePurchaseButton(this.m_purchaseChestButtons[i], LobbyShopHandler.GetCostOfChest((EChestType)i));
            }
        }

        /// <summary>
        /// Skipped when the button is destroyed or missing, or before Init has set the parent.
        /// </summary>
        private void UpdatePurchaseButton(UnityEngine.UI.Button button, uint cost)
        {
            if (button && this.m_parent != null)
            {
                // Recomputed every frame through OnShopActive_Hook while the MAIN panel shows, so
                // the greying follows money without any money-change event.
                bool canAfford = this.m_parent.CanAfford(this.m_parent.GetCharacterBody().master, cost);

                button.interactable = canAfford;

                UnityEngine.UI.Text costTextField = MainPlugin.FindTransformRecursive(button.transform, "CostText").GetComponent<UnityEngine.UI.Text>();
                // Unaffordable chests keep their colour and drop to 0.33 alpha.
                costTextField.color = new UnityEngine.Color(costTextField.color.r, costTextField.color.g, costTextField.color.b, canAfford ? 1f : 0.33f);

                UnityEngine.UI.Image iconImage = MainPlugin.FindTransformRecursive(button.transform, "Icon").GetComponent<UnityEngine.UI.Image>();
                iconImage.color = new UnityEngine.Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, canAfford ? 1f : 0.33f);
            }
        }

        /// <summary>
        /// A free BOSS offer whose pick also closes the shop.
        /// </summary>
        public void ForceBossItemSelection()
        {
            // The server has already queued the BOSS price in CallRpcForceBossItemSelection, which
            // is why this offer can be claimed with no spend.
            this.OnPurchaseChestButtonPressed(EChestType.BOSS, 0, true);
        }

        /// <summary>
        /// Reads exactly CHEST_ITEM_SELECTION_COUNT entries, so both the list and
        /// m_chooseItemButtons need at least that many.
        /// </summary>
        private void RefreshChooseItemButtons(List<PickupIndex> pickupIndexList, bool closeOnClick = false)
        {
            for (int i = 0; i < LobbyShopHandler.CHEST_ITEM_SELECTION_COUNT; i++)
            {
                this.SetupChooseItemButton(this.m_chooseItemButtons[i], PickupCatalog.GetPickupDef(pickupIndexList[i]), closeOnClick);
            }
        }

        private void SetupChooseItemButton(UnityEngine.UI.Button button, PickupDef pickupDef, bool closeOnClick = false)
        {
            PickupIconLoader.GetOrAdd(button.gameObject).Show(button.image, pickupDef);

            // Choose buttons are reused for every offer. Without clearing, one click would also
            // run the listeners of earlier offers and buy those items as well.
            button.onClick.RemoveAllListeners();

            // The delegate captures this offer's pickupDef and closeOnClick, so each button buys
            // what it shows. The panel returns to MAIN as soon as the purchase is sent, without
            // waiting for the server.
            button.onClick.AddListener(delegate
            {
                this.m_parent.PurchaseItem(this.m_parent.GetCharacterMaster(), pickupDef);

                this.SetShopState(EShopState.MAIN);

                if (closeOnClick)
                {
                    this.m_parent.SetIsOpenShop(false);
                }
            });

            this.SetupItemTooltip(button, pickupDef);
        }

        /// <summary>
        /// Reuses or sets up the tooltip component on the button, then fills it from whichever
        /// catalog entry the pickup resolves to.
        /// </summary>
        private void SetupItemTooltip(UnityEngine.UI.Button button, PickupDef pickupDef)
        {
            TooltipProvider tooltipProvider = KingUtil.SetupTooltipProvider(button.gameObject);

            if (tooltipProvider)
            {
                //Item
                ItemDef itemDef = ItemCatalog.GetItemDef(pickupDef.itemIndex);

                if (itemDef != null)
                {
                    tooltipProvider.titleToken = itemDef.nameToken;
                    tooltipProvider.bodyToken = itemDef.descriptionToken;
                    tooltipProvider.titleColor = (UnityEngine.Color)ColorCatalog.GetColor(itemDef.darkColorIndex);
                    tooltipProvider.bodyColor = new UnityEngine.Color(0.6f, 0.6f, 0.6f, 1f);
                }

                // Equipment
                EquipmentDef equipDef = EquipmentCatalog.GetEquipmentDef(pickupDef.equipmentIndex);

                // This runs after the item lookup, so if both resolve, the equipment text wins. If
                // neither resolves, the tooltip is left as it was.
                if (equipDef != null)
                {
                    tooltipProvider.titleToken = equipDef.nameToken;
                    tooltipProvider.bodyToken = equipDef.descriptionToken;
                    tooltipProvider.titleColor = (UnityEngine.Color)ColorCatalog.GetColor(equipDef.colorIndex);
                    tooltipProvider.bodyColor = new UnityEngine.Color(0.6f, 0.6f, 0.6f, 1f);
                }
            }
        }

        /// <summary>
        /// This subscribes to the handler's events. Calling it twice would run every hook twice.
        /// </summary>
        public bool Init(LobbyShopHandler parent)
        {
            // Must run before any shop event fires, because every hook uses m_parent directly.
            this.m_parent = parent;

            //register to shop open/close hook
            this.m_parent.m_onShopOpen += this.OnShopOpen_Hook;
            this.m_parent.m_onShopClose += this.OnShopClose_Hook;
            this.m_parent.m_onShopActive += this.OnShopActive_Hook;

            return this.InternalInit(false);
        }

        /// <summary>
        /// Reached only through SetIsOpenShop, when the flag turns on.
        /// </summary>
        private void OnShopOpen_Hook()
        {
            this.m_purchaseChestButtons[0].Select();

            // Added on open and destroyed in OnShopClose_Hook. Each open adds another component,
            // so opens and closes must stay paired.
            this.m_uiGO.AddComponent<CursorOpener>();

            this.SetShopState(EShopState.MAIN);
        }

        private void OnShopClose_Hook()
        {
            // Leaves the element on MAIN, so the next open starts on the chest list.
            this.SetShopState(EShopState.MAIN);

            UnityEngine.Object.Destroy(this.m_uiGO.GetComponent<CursorOpener>());

            // Clears the UI selection so that no hidden button stays the target of navigation
            // input.
            EventSystem.current.SetSelectedGameObject(null);
        }

        /// <summary>
        /// A pending item choice is resolved by taking the first offer rather than being thrown
        /// away.
        /// </summary>
        public void ForceCloseShop()
        {
            // LobbyShopHandler calls this every frame outside the waiting area, and the open check
            // makes it do nothing once the shop is closed.
            if (this.m_parent.GetIsShopOpen())
            {
                if(this.m_eShopState == EShopState.CHOOSE_ITEM)
                {
                    // The click runs PurchaseItem and returns to MAIN. If closeOnClick is set it
                    // also closes the shop, and the close below then sets the same flag again.
                    this.m_chooseItemButtons[0].onClick.Invoke();
                }

                // Closing goes through SetIsOpenShop, so OnShopClose_Hook removes the cursor and
                // clears the selection.
                this.m_parent.SetIsOpenShop(false);
            }
        }

        /// <summary>
        /// This restores a default selection when nothing is selected. Affordability is refreshed
        /// only on the MAIN panel.
        /// </summary>
        private void OnShopActive_Hook()
        {
            // A selection is set only when there is none. A selection the player moved is kept.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                switch(this.m_eShopState)
                {
                    case EShopState.MAIN:
                        this.m_purchaseChestButtons[0].Select();
                        break;

                    case EShopState.CHOOSE_ITEM:
                        this.m_chooseItemButtons[0].Select();
                        break;
                }
            }

            // Only the MAIN panel needs its affordability refreshed. The choose panel is free to
            // pick from once the chest is paid.
            switch(this.m_eShopState)
            {
                case EShopState.MAIN:
                    this.RefreshPurchaseButtons();

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The shop shows only while the handler reports it open. It stays hidden without a parent
        /// or while the game mode is inactive.
        /// </summary>
        public override void DrawElement()
        {
            // Starts hidden, so a missing parent or an inactive mode hides the element.
            bool shouldShowUI = false;

            if (this.ValidateElement())
            {
                shouldShowUI = this.m_parent.GetIsShopOpen();
            }

            if (this.m_uiGO != null)
            {
                this.m_uiGO.SetActive(shouldShowUI);
            }
        }

        /// <summary>
        /// Also false until Init has set m_parent.
        /// </summary>
        public override bool ValidateElement()
        {
            return this.m_parent != null && KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE;
        }

        /// <summary>
        /// This hides the base static hook. The element is created only if the game mode is active
        /// when the HUD is built.
        /// </summary>
        public static new void AddUIElement_Hook(UnityEngine.Transform bottomLeftCluster_Transform, UnityEngine.Transform bottomRightCluster_Transform, UnityEngine.Transform barRoots_Transform)
        {
            // Decided once, when the HUD is built. A game mode that starts later does not add the
            // element.
            if (KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE)
            {
                UnityEngine.GameObject newUIElementGO = UIManager.CreateUIElement(bottomRightCluster_Transform, KingKombatArenaAssets.LobbyShopUIGO, EHUDSkew.INVERSE_UP);
                // The constructor binds all children here and needs
                // NetworkedGameModeManager.instance for the reroll refresh.
                UI_Element uiElement = new UI_LobbyShop(newUIElementGO);

                // LobbyShopHandler.InitUI later finds this element through FindHUDUIElement under
                // the name UI_LobbyShop.
                UIManager.Get().AddHUDUIElement(ref uiElement);
            }
        }
    }
}
