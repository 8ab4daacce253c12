using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
    /// <summary>
    /// HUD element for the chest shop. It has two panels: MAIN, where a chest is bought, and
    /// CHOOSE_ITEM, where one of three offered items is taken. Only one panel is shown at a time.
    /// </summary>
    public class UI_LobbyShop : UI_Element
    {
        private LobbyShopHandler m_parent;

        /// <summary>
        /// Indexed by chest type value. Slot i is bound to the GameObject named "ShopElementUIGO_"
        /// plus i, so the prefab needs one element for each value from 0 up to MAX - 1.
        /// </summary>
        private UnityEngine.UI.Button[] m_purchaseChestButtons = new UnityEngine.UI.Button[(int)EChestType.MAX];
        private UnityEngine.UI.Button[] m_chooseItemButtons;

        private EChestType m_currentChestType = EChestType.MAX;

        private UnityEngine.GameObject m_itemPurchasePanel;

        private UnityEngine.GameObject m_itemChoosePanel;

        private EShopState m_eShopState;

        private UnityEngine.UI.Button m_rerollButton;

        private UnityEngine.UI.Text m_rerollCountText;

        public UI_LobbyShop(UnityEngine.GameObject newUIGO)
        {
            this.m_uiGO = newUIGO;

            this.m_itemPurchasePanel = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "ItemPurchasePanel").gameObject;
            this.m_itemChoosePanel = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "ItemChoosePanel").gameObject;

            for (int i = 0; i < (int)EChestType.MAX; i++)
            {
                this.m_purchaseChestButtons[i] = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "ShopElementUIGO_" + i.ToString("n0")).GetComponent<UnityEngine.UI.Button>();

                // The chest type is copied into a loop-local so each delegate captures its own
                // value. Capturing the shared loop variable i would make every button see MAX.
                EChestType chestType = (EChestType)i;

                // The price is read once here. The click handler and the tooltip keep this value
                // for the lifetime of the element.
                uint chestPrice = LobbyShopHandler.GetCostOfChest(chestType);

                string tooltipTitle = chestType.ToString() + " CHEST";

                string tooltipDescription = LobbyShopHandler.GenerateChestDescription(chestType);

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
                // closeOnClick is worked out from the current chest type rather than stored. After
                // a reroll, any BOSS offer closes the shop once an item is picked.
                this.RerollChooseItemButtons(this.m_currentChestType == EChestType.BOSS);
            });
            this.m_rerollCountText = MainPlugin.FindTransformRecursive(this.m_rerollButton.transform, "CountText").GetComponent<UnityEngine.UI.Text>();

            // This needs NetworkedGameModeManager.instance to exist when the element is
            // constructed.
            this.RefreshRerollButton();

            this.SetShopState(EShopState.MAIN);
        }

        private void RefreshRerollButton()
        {
            this.m_rerollButton.interactable = NetworkedGameModeManager.instance.CanReroll();
            this.m_rerollCountText.text = NetworkedGameModeManager.instance.GetRerollCount().ToString("n0");
            // The cover image darkens the button to 0.8 alpha when no reroll is available and is
            // fully transparent otherwise.
            MainPlugin.FindTransformRecursive(this.m_rerollButton.transform, "CoverImage").GetComponent<UnityEngine.UI.Image>().color = new UnityEngine.Color(0f, 0f, 0f, NetworkedGameModeManager.instance.CanReroll() ? 0f : 0.8f);
        }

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

            this.AssignChooseItemButtons(closeOnClick);

            MainPlugin.PlaySoundEvent(this.m_parent.gameObject, KombatArenaSounds.ka_betplaced, 100);
        }

        public void AssignChooseItemButtons(bool closeOnClick)
        {
            // This produces three offers, matching the fixed loop in RefreshChooseItemButtons. The
            // generated list must hold at least three entries.
            List<PickupIndex> pickupIndexList = LobbyShopHandler.GeneratePickupIndexes(this.m_currentChestType, 3);

            this.RefreshChooseItemButtons(pickupIndexList, closeOnClick);
        }

        public void RerollChooseItemButtons(bool closeOnClick)
        {
            // The reroll counter lives on NetworkedGameModeManager and is shared with the trait
            // selection screen, so a reroll spent here is gone there too.
            if (NetworkedGameModeManager.instance.GetRerollCount() <= 0)
            {
                return;
            }

            this.AssignChooseItemButtons(closeOnClick);

            NetworkedGameModeManager.instance.AddRerollCount(-1);

            this.RefreshRerollButton();
        }

        /// <summary>
        /// Any state other than MAIN or CHOOSE_ITEM hides both panels and selects nothing.
        /// </summary>
        public void SetShopState(EShopState eShopState)
        {
            this.m_eShopState = eShopState;

            this.m_itemPurchasePanel.SetActive(this.m_eShopState == EShopState.MAIN);
            this.m_itemChoosePanel.SetActive(this.m_eShopState == EShopState.CHOOSE_ITEM);

            switch(this.m_eShopState)
            {
                case EShopState.MAIN:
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

        private void RefreshPurchaseButtons()
        {
            for (int i = 0; i < this.m_purchaseChestButtons.Length; i++)
            {
                this.UpdatePurchaseButton(this.m_purchaseChestButtons[i], LobbyShopHandler.GetCostOfChest((EChestType)i));
            }
        }

        private void UpdatePurchaseButton(UnityEngine.UI.Button button, uint cost)
        {
            if (button && this.m_parent != null)
            {
                bool canAfford = this.m_parent.CanAfford(this.m_parent.GetCharacterBody().master, (uint)cost);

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
            this.OnPurchaseChestButtonPressed(EChestType.BOSS, 0, true);
        }

        private void RefreshChooseItemButtons(List<PickupIndex> pickupIndexList, bool closeOnClick = false)
        {
            for (int i = 0; i < 3; i++)
            {
                UnityEngine.UI.Button assignButton = this.m_chooseItemButtons[i];

                this.SetupChooseItemButton(assignButton, PickupCatalog.GetPickupDef(pickupIndexList[i]), closeOnClick);
            }
        }

        private void SetupChooseItemButton(UnityEngine.UI.Button button, PickupDef pickupDef, bool closeOnClick = false)
        {
            PickupIconLoader loader = PickupIconLoader.GetOrAdd(button.gameObject);
            loader.Show(button.image, pickupDef);

            // Choose buttons are reused for every offer. Without clearing, one click would also
            // run the listeners of earlier offers and buy those items as well.
            button.onClick.RemoveAllListeners();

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
            this.m_parent = parent;

            //register to shop open/close hook
            this.m_parent.m_onShopOpen += this.OnShopOpen_Hook;
            this.m_parent.m_onShopClose += this.OnShopClose_Hook;
            this.m_parent.m_onShopActive += this.OnShopActive_Hook;

            return this.InternalInit(false);
        }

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
            this.SetShopState(EShopState.MAIN);

            UnityEngine.Object.Destroy(this.m_uiGO.GetComponent<CursorOpener>());

            EventSystem.current.SetSelectedGameObject(null);
        }

        /// <summary>
        /// A pending item choice is resolved by taking the first offer rather than being thrown
        /// away.
        /// </summary>
        public void ForceCloseShop()
        {
            if (this.m_parent.GetIsShopOpen())
            {
                if(this.m_eShopState == EShopState.CHOOSE_ITEM)
                {
                    // The click runs PurchaseItem and returns to MAIN. If closeOnClick is set it
                    // also closes the shop, and the close below then sets the same flag again.
                    this.m_chooseItemButtons[0].onClick.Invoke();
                }

                this.m_parent.SetIsOpenShop(false);
            }
        }

        /// <summary>
        /// This restores a default selection when nothing is selected. Affordability is refreshed
        /// only on the MAIN panel.
        /// </summary>
        private void OnShopActive_Hook()
        {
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
            if (KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE)
            {
                UnityEngine.GameObject newUIElementGO = UIManager.CreateUIElement(bottomRightCluster_Transform, KingKombatArenaAssets.LobbyShopUIGO, EHUDSkew.INVERSE_UP);
                UI_Element uiElement = new UI_LobbyShop(newUIElementGO);

                UIManager.Get().AddHUDUIElement(ref uiElement);
            }
        }
    }
}
