/*
 * Attaches a game-mode toggle with options, ban and warning panels to the character select
 * screen's ReadyPanel, and keeps them in step with the plugin's static game-mode flag and setup
 * rules. SetupUI builds everything once and must run before any other public call, because it
 * fills every UI field that RefreshUI reads. Option rows change the setup rules through the plus
 * and minus delegates they were given, then redraw their text from stored value functions. The
 * three ban lists share one panel and one content container; after every ban toggle, the list on
 * screen is destroyed and rebuilt from Bans so each icon's banned mark is current. Turning the
 * mode on first checks for incompatible mods and, when any are loaded, waits for Proceed on the
 * warning panel.
 */
using RoR2.UI;
using RoR2;
using System;
using System.Collections.Generic;
using System.Text;
using NS_KingModUtilities;
using UnityEngine;
using UnityEngine.UI;
using R2API;
using UnityEngine.Events;
using static UnityEngine.UI.Button;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using RoR2.CharacterSpeech;
using RoR2.Artifacts;
using UnityEngine.EventSystems;
using RoR2.Networking;
using Rewired;

namespace NS_KingKombatArena
{
	/// <summary>
	/// The constructor stores only the root object; the other fields stay null until SetupUI
	/// assigns them.
	/// </summary>
	public class GameModeMenuUI
	{
		private GameObject m_characterSelectGO;
		private Button m_toggleButton;
		private Button m_optionsButton;
		private GameObject m_optionsPanelGO;
		private GameObject m_optionsScrollViewContentGO;
		private GameObject m_banPanelGO;
		private GameObject m_banScrollViewContentGO;
		private GameObject m_warningPanel;
		private Text m_incompatibleModListText;
		private Button m_proceedButton;
		private Button m_returnButton;
		/// <summary>
		/// Kept in creation order, because CreateOptionElement places each row vertically by its
		/// index in this list.
		/// </summary>
		private List<OptionElement> m_optionElements = new List<OptionElement>();
		/// <summary>
		/// Holds the elements of whichever ban list is on screen; every rebuild destroys and clears
		/// them before adding new ones.
		/// </summary>
		private List<GameObject> m_banElements = new List<GameObject>();
		/// <summary>
		/// Run by the Unban All button through a null-conditional call, so the button does nothing
		/// while this is null.
		/// </summary>
		private Action m_unbanAllAction;

		public GameModeMenuUI(GameObject characterSelectGO)
		{
			// Child elements are located by name under this object, starting with the ReadyPanel
			// lookup in SetupUI.
			this.m_characterSelectGO = characterSelectGO;
		}

		public void SetupUI()
		{
			// The toggle prefab instance hosts every other element: the options, ban and warning
			// panels are all found beneath it by name.
			GameObject startUI = UIManager.CreateUIElement(m_characterSelectGO.transform.FindTransformRecursive("ReadyPanel"), KingKombatArenaAssets.GameModeToggleButton_UIGO, EHUDSkew.WESTWARD);
			startUI.transform.localScale = new Vector3(5, 5, 1);
			startUI.SetActive(true);

			this.m_toggleButton = startUI.GetComponentInChildren<Button>();

			m_toggleButton.onClick.AddListener(() => { OnGameModeTogglePressed(); });

			TooltipProvider toggleTooltip = KingUtil.SetupTooltipProvider(m_toggleButton.gameObject);
			toggleTooltip.titleToken = $"KING KOMBAT ARENA";
			// The round count is formatted with "n0", so large values get group separators and no
			// decimals.
			toggleTooltip.bodyToken = $"Duke it out in round to round farming and dueling; buy chests to enhance your character; bet on the winner of duels and win big!\n\nThe last one standing is the victor!\n\nIf you win from Round {GameOverState.MIN_ROUNDS_TO_EARN_LUNAR_COINS.ToString("n0")} onwards, you will also earn {Util.GenerateColoredString("Lunar Coins!", ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin))}";

			this.m_optionsPanelGO = startUI.transform.FindTransformRecursive("OptionsPanel").gameObject;
			// Both sub-panels start hidden; the options button and the ban buttons toggle them
			// later.
			m_optionsPanelGO.gameObject.SetActive(false);

			this.m_optionsScrollViewContentGO = m_optionsPanelGO.transform.FindTransformRecursive("Content").gameObject;

			this.m_banPanelGO = startUI.transform.FindTransformRecursive("BanPanel").gameObject;
			m_banPanelGO.gameObject.SetActive(false);

			this.m_banScrollViewContentGO = m_banPanelGO.transform.FindTransformRecursive("Content").gameObject;

			//return button on ban panel
			m_banPanelGO.transform.FindTransformRecursive("ReturnButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				m_banPanelGO.SetActive(false);
			});

			//unban all element on ban panel
			m_banPanelGO.transform.FindTransformRecursive("UnbanAllButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				m_unbanAllAction?.Invoke();
			});

			//cpu count
			CreateOptionElement_PlusMinus("CPU COUNT", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.aiCount.ToString("n0"); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddAICount(1); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddAICount(-1); });
			
			//life count
			CreateOptionElement_PlusMinus("LIVES", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.lifeCount.ToString("n0"); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddLifeCount(1); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddLifeCount(-1); });
		
			//starting money
			CreateOptionElement_PlusMinus("STARTING MONEY", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.startingMoney.ToString("n0"); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddStartingMoney(20); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddStartingMoney(-20); });

			//starting rerolls
			CreateOptionElement_PlusMinus("STARTING REROLLS", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.rerollCount.ToString("n0"); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddRerollCount(1); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddRerollCount(-1); });

			//peace rounds
			TooltipProvider peaceRoundsTooltip = KingUtil.SetupTooltipProvider(CreateOptionElement_PlusMinus("PEACE ROUNDS", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.peaceRounds.ToString("n0"); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddPeaceRounds(1); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddPeaceRounds(-1); }));
			peaceRoundsTooltip.titleToken = $"PEACE ROUNDS";
			peaceRoundsTooltip.bodyToken = $"Lives are not lost during peace rounds!\n" +
				Util.GenerateColoredString($"Enabling this option increases the round requirement for earning lunar coins from winning", ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin));

			//duel time limit
			TooltipProvider duelTimeLimitTooltip = KingUtil.SetupTooltipProvider(CreateOptionElement_PlusMinus("DUEL TIME LIMIT", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.duelTimeLimit.ToString("n0") + " Seconds"; }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddDuelTimeLimit(5); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddDuelTimeLimit(-5); }));
			duelTimeLimitTooltip.titleToken = $"DUEL TIME LIMIT";
			duelTimeLimitTooltip.bodyToken = $"changing this will de-sync the final battle music";

			//farming time limit
			CreateOptionElement_PlusMinus("FARMING TIME LIMIT", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.farmingTimeLimit.ToString("n0") + " Seconds"; }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddFarmingTimeLimit(5); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddFarmingTimeLimit(-5); });

			CreateOptionElement_PlusMinus("LOBBY WAIT TIME LIMIT", () => { return KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.lobbyWaitTimeLimit.ToString("n0") + " Seconds"; }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddLobbyWaitTimeLimit(5); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddLobbyWaitTimeLimit(-5); });

			//cpu difficulty
			TooltipProvider hardAIMultTooltip = KingUtil.SetupTooltipProvider(CreateOptionElement_PlusMinus("CPU DIFFICULTY", () => { float value = KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.hardAIMult; if (value == 0) { return "NORMAL"; } return "+" + KingUtil.MultToPercent(value).ToString("n0") + "%"; }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddHardAIMult(0.5f); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddHardAIMult(-0.5f); }));
			hardAIMultTooltip.titleToken = $"CPU DIFFICULTY";
			hardAIMultTooltip.bodyToken = $"When you win a game, gain an additional {Util.GenerateColoredString("1 Lunar Coin", ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin))} for every increase!";

			//farming difficulty
			TooltipProvider farmingDifficultyTooltip = KingUtil.SetupTooltipProvider(CreateOptionElement_PlusMinus("FARMING DIFFICULTY", () => { float value = KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.farmingDifficulty; if (value == 0) { return "NORMAL"; } return "+" + KingUtil.MultToPercent(value * 0.25f).ToString("n0") + "%"; }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddFarmingDifficulty(1); }, () => { KingKombatArenaMainPlugin.s_kombatArenaRulesForSetup.AddFarmingDifficulty(-1); }));
			farmingDifficultyTooltip.titleToken = $"FARMING DIFFICULTY";
			farmingDifficultyTooltip.bodyToken = $"Increase the difficulty of the farming rounds!\nGain an additional {Util.GenerateColoredString("1 Lunar Coin", ColorCatalog.GetColor(ColorCatalog.ColorIndex.LunarCoin))} for every increase!";

			// All three ban buttons share one panel. A press flips the panel's visibility and
			// rebuilds this list only when the panel becomes visible, so pressing a different ban
			// button while the panel is open closes it instead of switching lists.
			CreateOptionElement_Button("CPU SURVIVORS", "BAN", Color.red, () => 
			{ 
				m_banPanelGO.SetActive(!this.m_banPanelGO.activeInHierarchy);

				if (m_banPanelGO.activeInHierarchy)
				{
					RebuildBanElements_AISurvivor();

					// Unban All runs whatever this delegate holds. Opening the panel sets it to this
					// list's clear method alone, so Unban All only clears the list on screen.
					m_unbanAllAction = ClearAllAISurvivorBans;
				}
				else
                {
					// Removing a method that the delegate does not hold leaves the delegate
					// unchanged, so after closing the panel from another list's button, that
					// list's clear action stays assigned.
					m_unbanAllAction -= ClearAllAISurvivorBans;
                }
			
			});
			CreateOptionElement_Button("ITEMS AND EQUIPMENT", "BAN", Color.red, () =>
			{
				m_banPanelGO.SetActive(!this.m_banPanelGO.activeInHierarchy);
				if (m_banPanelGO.activeInHierarchy)
				{
					RebuildBanElements_ItemsAndEquipment();
					m_unbanAllAction = ClearAllItemAndEquipmenBans;
				}
				else
				{
					m_unbanAllAction -= ClearAllItemAndEquipmenBans;
				}
			});
			CreateOptionElement_Button("TRAITS", "BAN", Color.red, () =>
			{
				m_banPanelGO.SetActive(!this.m_banPanelGO.activeInHierarchy);
				if (m_banPanelGO.activeInHierarchy)
				{
					RebuildBanElements_Traits();
					m_unbanAllAction = ClearAllTraitBans;
				}
				else
				{
					m_unbanAllAction -= ClearAllTraitBans;
				}
			});

			this.m_optionsButton = startUI.transform.FindTransformRecursive("OptionsButton").GetComponent<Button>();
			// Hidden here and shown later by RefreshUI, only while the mode is on and this
			// instance runs the network server.
			m_optionsButton.gameObject.SetActive(false);
			m_optionsButton.onClick.AddListener(() =>
				{
					m_optionsPanelGO.SetActive(!this.m_optionsPanelGO.activeInHierarchy);

				});

			//warning panel
			m_warningPanel = startUI.transform.FindTransformRecursive("WarningPanel").gameObject;
			// The warning panel is only shown by OnGameModeTogglePressed when the mode is being
			// turned on while incompatible mods are loaded.
			m_warningPanel.SetActive(false);
			m_incompatibleModListText = startUI.transform.FindTransformRecursive("ModListText").GetComponent<Text>();
			m_proceedButton = startUI.transform.FindTransformRecursive("ProceedButton").GetComponent<Button>();
			m_proceedButton.onClick.AddListener(() =>
			{
				m_warningPanel.SetActive(false);
				// Proceed is the only path that turns the mode on past the incompatible-mod
				// warning.
				SetGameModeActive(true);
			});
			m_returnButton = startUI.transform.FindTransformRecursive("ReturnButton").GetComponent<Button>();
			m_returnButton.onClick.AddListener(() =>
			{
				m_warningPanel.SetActive(false);
			});

			// Applies the current flag and server state to every element created above.
			RefreshUI();
		}

		/// <summary>
		/// Each clear helper clears the bans in Bans first, then rebuilds the list so the banned
		/// marks disappear at once.
		/// </summary>
		void ClearAllAISurvivorBans()
        {
			Bans.ClearAllAISurvivorBans();
			RebuildBanElements_AISurvivor();
		}

		void ClearAllItemAndEquipmenBans()
		{
			Bans.ClearAllItemAndEquipmenBans();
			RebuildBanElements_ItemsAndEquipment();
		}

		void ClearAllTraitBans()
		{
			Bans.ClearAllTraitBans();
			RebuildBanElements_Traits();
		}

		/// <summary>
		/// Every change to the static flag made from this class goes through here, so the UI is
		/// refreshed after each change.
		/// </summary>
		private void SetGameModeActive(bool value)
		{
			KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = value;
			RefreshUI();
		}

		/// <summary>
		/// Turning the mode off is never blocked. Turning it on with incompatible mods loaded
		/// changes nothing yet; it fills and shows the warning panel, and Proceed then completes
		/// the change.
		/// </summary>
		private void OnGameModeTogglePressed()
		{
			List<string> incompatibleMods = KingKombatArenaMainPlugin.GetIncompatibleModsLoaded();
			bool wantsToActivate = !KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE;

			//if no mods aren't compatable with ours, or we are trying to deactivate the game mode
			if (incompatibleMods.Count == 0 || !wantsToActivate)
			{
				SetGameModeActive(wantsToActivate);
				return;
			}

			//only get here if there are mods that arent compatable with our game mode, and we are trying to activate the game mode
			m_warningPanel.SetActive(true);

			// Builds one line per mod; for example, two mods A and B give "- A\n- B\n".
			string modListText = "";
			foreach (string modName in incompatibleMods)
			{
				modListText += $"- {modName}" + "\n";
			}
			m_incompatibleModListText.text = modListText;
		}

		public void RefreshUI()
		{
			// Options are offered only to the server side while the mode is on; clients see the
			// toggle state but cannot open the options.
			m_optionsButton.gameObject.SetActive(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE && NetworkServer.active);

			//disable sub-panels if necessary
			if (!KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE)
			{
				m_optionsPanelGO.SetActive(false);
				m_banPanelGO.SetActive(false);
			}

			// Closes the ban panel whenever the options panel is not showing, so the ban panel
			// cannot stay open on its own.
			if (!m_optionsPanelGO.gameObject.activeInHierarchy)
			{
				m_banPanelGO.SetActive(false);
			}

			Text toggleText = m_toggleButton.transform.FindTransformRecursive("EnableText").GetComponent<Text>();
			toggleText.text = KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE ? "ENABLED" : "DISABLED";
			toggleText.color = KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE ? Color.green : Color.red;
			// Clients can see the ENABLED or DISABLED text, but only the server can press the
			// toggle.
			m_toggleButton.interactable = NetworkServer.active;

			RefreshOptionValueUI();
		}

		/// <summary>
		/// Button rows carry a null value function, so the null-conditional call writes null into
		/// their ValueText.
		/// </summary>
		void RefreshOptionValueUI()
		{
			foreach (OptionElement optionElement in m_optionElements)
			{
				optionElement.uiElementGO.transform.FindTransformRecursive("ValueText").GetComponent<Text>().text = optionElement.valueFunc?.Invoke();
			}
		}

		/// <summary>
		/// Picks the prefab from the option type. Only the two listed types set a prefab; any other
		/// value leaves it null.
		/// </summary>
		GameObject CreateOptionElement(string optionName, Func<string> valueRetreiveFunc, EOptionType optionType)
		{
			const int OPTIONUIHEIGHT = 86;
			const int OPTIONUIWIDTH = 85;
			const int OPTIONUIXOFFSET = 30;

			GameObject optionUIPrefab = null;

			switch (optionType)
			{
				case EOptionType.PLUSMINUS:
					optionUIPrefab = KingKombatArenaAssets.OptionContainerPlusMinus_UIGO;
					break;
				case EOptionType.BUTTON:
					optionUIPrefab = KingKombatArenaAssets.OptionContainerButton_UIGO;
					break;
			}
		
			GameObject optionUI = UIManager.CreateUIElement(m_optionsScrollViewContentGO.transform, optionUIPrefab, EHUDSkew.WESTWARD);
			optionUI.transform.localScale = new Vector3(5, 5, 1);
			optionUI.SetActive(true);

			RectTransform scrollPanelRecTransform = m_optionsScrollViewContentGO.GetComponent<RectTransform>();

			optionUI.transform.FindTransformRecursive("TitleText").GetComponent<Text>().text = optionName;

			m_optionElements.Add(new OptionElement()
			{
				uiElementGO = optionUI,
				valueFunc = valueRetreiveFunc
			});

			// The content height grows by 86 per row; for example, eleven rows give 946, which
			// sets how far the scroll view can scroll.
			scrollPanelRecTransform.sizeDelta = new Vector2(scrollPanelRecTransform.sizeDelta.x, m_optionElements.Count * OPTIONUIHEIGHT);

			// Every row is repositioned on each add, not only the new one.
			for (int i = 0; i < m_optionElements.Count; i++)
			{
				// Rows are spaced 85 apart from a start of -42 (integer division of -85 by 2). Row
				// 0 sits at -42, row 1 at -127 and row 2 at -212.
				int yOff = -OPTIONUIWIDTH / 2 + i * -OPTIONUIWIDTH;
				m_optionElements[i].uiElementGO.transform.localPosition = new Vector3(OPTIONUIXOFFSET, yOff, 120);
			}
			// Fills in the new row's value text right away, without waiting for the next
			// RefreshUI.
			RefreshOptionValueUI();

			return optionUI;
		}

		/// <summary>
		/// After each plus or minus action, all rows are redrawn, not just this one.
		/// </summary>
		GameObject CreateOptionElement_PlusMinus(string optionName, Func<string> valueRetreiveFunc, Action plusAction, Action minusAction)
		{
			GameObject optionButtonGO = CreateOptionElement(optionName, valueRetreiveFunc, EOptionType.PLUSMINUS);

			optionButtonGO.transform.FindTransformRecursive("OptionPlusButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				plusAction();
				RefreshOptionValueUI();
			});

			optionButtonGO.transform.FindTransformRecursive("OptionMinusButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				minusAction();
				RefreshOptionValueUI();
			});

			return optionButtonGO;
		}

		GameObject CreateOptionElement_Button(string optionName, string buttonNameText, Color buttonColor, Action onClickAction)
		{ 
			// Button rows show no value, so they pass a null value function.
			GameObject optionButtonGO = CreateOptionElement(optionName, null, EOptionType.BUTTON);

			// The click runs the given action and then redraws the option values, just as the plus
			// and minus buttons do.
			Button optionButton = optionButtonGO.transform.FindTransformRecursive("Button").GetComponent<Button>();

			optionButton.onClick.AddListener(() => 
			{ 
				onClickAction();
				RefreshOptionValueUI();
			});

			optionButton.image.color = buttonColor;
			optionButton.transform.FindTransformRecursive("Text").GetComponent<Text>().text = buttonNameText;

			return optionButtonGO;
		}

		/// <summary>
		/// Unity's Destroy takes effect at the end of the frame; the list is cleared right away, so
		/// new elements start from an empty layout.
		/// </summary>
		void CleanUpBanElements()
		{
			foreach (GameObject banElement in m_banElements)
			{
				UnityEngine.Object.Destroy(banElement);
			}
			m_banElements.Clear();
		}

		/// <summary>
		/// Hidden items and items with no tier are rejected before any icon check.
		/// </summary>
		bool ShouldShowIcon(ItemDef itemDef)
		{
			if (itemDef.hidden)
			{
				return false;
			}

			if (itemDef.tier == ItemTier.NoTier)
			{
				return false;
			}

			PickupDef pickup = PickupCatalog.GetPickupDef(PickupCatalog.FindPickupIndex(itemDef.itemIndex));

			return ShouldShowIcon(itemDef.pickupIconSprite, pickup);
		}

		bool ShouldShowIcon(EquipmentDef equipmentDef)
		{
			PickupDef pickup = PickupCatalog.GetPickupDef(PickupCatalog.FindPickupIndex(equipmentDef.equipmentIndex));

			return ShouldShowIcon(equipmentDef.pickupIconSprite, pickup);
		}

		/// <summary>
		/// With a sprite, the item is shown unless the sprite has one of the two excluded names.
		/// Without a sprite, the result depends on whether PickupIconLoader finds an addressable
		/// icon for the pickup.
		/// </summary>
		bool ShouldShowIcon(Sprite sprite, PickupDef pickupDef)
		{
			if (sprite != null)
			{
				//Custom filtering
				if (sprite.name == "texMysteryIcon" ||
					sprite.name == "texNullIcon")
				{
					return false;
				}
				return true;
			}

			return PickupIconLoader.HasAddressableIcon(pickupDef);
		}

		/// <summary>
		/// Items on the base ban list, items in the void tiers and items without a usable icon are
		/// left out. Only the additional ban list decides whether an icon shows the banned mark.
		/// </summary>
		void RebuildBanElements_ItemsAndEquipment()
		{
			CleanUpBanElements();

			List<string> additionalBans = Bans.GetAdditionalBannedItemAndEquipmentNamesList();
			List<string> baseBans = Bans.GetAllBaseBannedItemAndEquipmentNamesList();

			List<ItemDef> itemDefs = new List<ItemDef>();

			foreach (ItemIndex itemIndex in ItemCatalog.allItems)
			{
				var itemDef = ItemCatalog.GetItemDef(itemIndex);
				if (itemDef == null)
				{
					continue;
				}
				if (baseBans.Contains(itemDef.nameToken) ||
					itemDef.tier == ItemTier.VoidTier1 ||
					itemDef.tier == ItemTier.VoidTier2 ||
					itemDef.tier == ItemTier.VoidTier3 ||
					itemDef.tier == ItemTier.VoidBoss)
				{
					continue;
				}

				if (!ShouldShowIcon(itemDef))
				{
					continue;
				}

				itemDefs.Add(itemDef);
			}

			// The comparison places higher tiers first, and Reverse then puts the lowest tier
			// value first. Items that share a tier have no guaranteed order among themselves.
			itemDefs.Sort((a, b) =>
			{
				return a.tier <= b.tier ? 1 : -1;
			});
			itemDefs.Reverse();
			foreach (var itemDef in itemDefs)
			{
				CreateItemEquipmentBanElement(itemDef.nameToken, PickupCatalog.GetPickupDef(PickupCatalog.FindPickupIndex(itemDef.itemIndex)), itemDef.nameToken, itemDef.descriptionToken, additionalBans.Contains(itemDef.nameToken));
			}

			// Equipment is added after all the items, in catalog order and unsorted, using the
			// same base-ban and icon filters except the tier checks.
			foreach (EquipmentIndex equipmentIndex in EquipmentCatalog.allEquipment)
			{
				var equipmentDef = EquipmentCatalog.GetEquipmentDef(equipmentIndex);
				if (equipmentDef == null)
				{
					continue;
				}

				if (baseBans.Contains(equipmentDef.nameToken))
				{
					continue;
				}

				if (!ShouldShowIcon(equipmentDef))
				{
					continue;
				}

				CreateItemEquipmentBanElement(equipmentDef.nameToken, PickupCatalog.GetPickupDef(PickupCatalog.FindPickupIndex(equipmentDef.equipmentIndex)), equipmentDef.nameToken, equipmentDef.descriptionToken, additionalBans.Contains(equipmentDef.nameToken));
			}
		}

		/// <summary>
		/// Builds two lists, one from a false argument and one from a true argument. An entry of
		/// the true list that is missing from the false list is shown as banned.
		/// </summary>
		void RebuildBanElements_AISurvivor()
		{
			CleanUpBanElements();

			List<string> baseBans = Bans.GetBannedBaseAIMonsterMasterList();

			List<GameObject> enabledAISurvivors = KingKombatArenaMainPlugin.GenerateListOfAIMonsterMasterGOs(false);
			List<GameObject> allAISurvivors = KingKombatArenaMainPlugin.GenerateListOfAIMonsterMasterGOs(true);

			for (int i = 0; i < allAISurvivors.Count; i++)
			{
				var aiMonsterMasterGO = allAISurvivors[i];
				var characterMaster = aiMonsterMasterGO.GetComponent<CharacterMaster>();
				if (characterMaster == null)
				{
					continue;
				}
				// The base ban list is matched against the CharacterMaster component's name, while
				// the click handler passes the GameObject's name to ToggleBanAIMaster.
				if (baseBans.Contains(characterMaster.name))
				{
					continue;
				}
				// Masters whose body prefab has no CharacterBody are skipped, because the portrait
				// and name both come from that component.
				var characterBody = characterMaster.bodyPrefab.GetComponent<CharacterBody>();
				if (characterBody == null)
				{
					continue;
				}

				CreateAISurvivorBanElement(aiMonsterMasterGO.name, characterBody.portraitIcon, characterBody.GetDisplayName(), !enabledAISurvivors.Contains(aiMonsterMasterGO));
			}
		}

		/// <summary>
		/// Traits are listed by index, and the banned state of each trait is looked up by its
		/// database name.
		/// </summary>
		void RebuildBanElements_Traits()
		{
			CleanUpBanElements();

			for (int i = 0; i < TraitBank.Traits.GetCount(); i++)
			{
				Trait curTrait = TraitBank.GetTrait(i);
				bool isBanned = Bans.IsTraitBanned(curTrait.GetDBName(), Bans.GetBannedTraitsList());
				CreateTraitBanElement(curTrait, isBanned);
			}
		}

		/// <summary>
		/// A click toggles the ban and rebuilds the whole list, which destroys the clicked element
		/// itself and recreates it with its new mark and tooltip.
		/// </summary>
		void CreateTraitBanElement(Trait trait, bool isBanned)
		{
			GameObject banOptionGO = CreateBanElement();
			
			banOptionGO.GetComponent<Button>().onClick.AddListener(() =>
			{
				Bans.ToggleBanTrait(trait.GetDBName());

				RebuildBanElements_Traits();
			});

			banOptionGO.GetComponent<RawImage>().texture = trait.GetSpriteIcon().texture;
			// BannedImage is a child overlay that is switched on only for banned entries.
			banOptionGO.transform.FindTransformRecursive("BannedImage").GetComponent<Image>().gameObject.SetActive(isBanned);

			TooltipProvider provider = KingUtil.SetupTooltipProvider(banOptionGO);
			provider.titleColor = Color.black;
			provider.bodyColor = Color.black;
			// A red " [BANNED]" suffix is added to the title only when the trait is banned.
			provider.titleToken = trait.GetDisplayName() + (isBanned ? $"{NS_KingModUtilities.MainPlugin.ColorText(" [BANNED]", "#FF0000")}" : "");
			provider.bodyToken = trait.GetDescription();
		}

		void CreateItemEquipmentBanElement(string nameToken, PickupDef pickupDef, string titleToken, string descriptionToken, bool isBanned)
		{
			GameObject banOptionGO = CreateBanElement();

			banOptionGO.GetComponent<Button>().onClick.AddListener(() =>
			{
				Bans.ToggleBanItemAndEquipment(nameToken);
			
				RebuildBanElements_ItemsAndEquipment();
			});

			RawImage rawImage = banOptionGO.GetComponent<RawImage>();
			// The icon is loaded through PickupIconLoader attached to this element, instead of
			// assigning a texture directly as the trait and survivor elements do.
			PickupIconLoader.GetOrAdd(banOptionGO).Show(rawImage, pickupDef);
			banOptionGO.transform.FindTransformRecursive("BannedImage").GetComponent<Image>().gameObject.SetActive(isBanned);

			TooltipProvider provider = KingUtil.SetupTooltipProvider(banOptionGO);
			provider.titleColor = Color.black;
			provider.bodyColor = Color.black;
			// The title token is resolved here with Language.GetString, while the description
			// token is passed on unresolved.
			provider.titleToken = Language.GetString(titleToken) + (isBanned ? $"{NS_KingModUtilities.MainPlugin.ColorText(" [BANNED]", "#FF0000")}" : "");
			provider.bodyToken = descriptionToken;
		}

		void CreateAISurvivorBanElement(string characterMasterName, Texture portraitIcon, string characterNameToken, bool isBanned)
		{
			GameObject banOptionGO = CreateBanElement();

			banOptionGO.GetComponent<Button>().onClick.AddListener(() =>
			{
				Bans.ToggleBanAIMaster(characterMasterName);
			
				RebuildBanElements_AISurvivor();
			});

			banOptionGO.GetComponent<RawImage>().texture = portraitIcon;
			banOptionGO.transform.FindTransformRecursive("BannedImage").GetComponent<Image>().gameObject.SetActive(isBanned);

			TooltipProvider provider = KingUtil.SetupTooltipProvider(banOptionGO);
			provider.titleColor = Color.black;
			provider.bodyColor = Color.black;
			provider.titleToken = Language.GetString(characterNameToken) + (isBanned ? $"{NS_KingModUtilities.MainPlugin.ColorText(" [BANNED]", "#FF0000")}" : "");
			// Survivor tooltips show a title only.
			provider.bodyToken = "";
		}

		/// <summary>
		/// Each new element triggers a full grid layout, so the grid is correct after every single
		/// add.
		/// </summary>
		GameObject CreateBanElement()
		{
			GameObject uiElementGO = UIManager.CreateUIElement(m_banScrollViewContentGO.transform, KingKombatArenaAssets.BanElementButtonUIGO, EHUDSkew.WESTWARD);
			uiElementGO.SetActive(true);

			m_banElements.Add(uiElementGO);

			RefreshBanElements();

			return uiElementGO;
		}

		void RefreshBanElements()
		{
			const int BANGAP = 8;
			const int MAXROWCOUNT = 4;

			const int OPTIONUIHEIGHT = BANGAP + 72;
			const int OPTIONUIWIDTH = BANGAP + 72;
			const int OPTIONUIXOFFSET = 36;
			const int OPTIONUIYOFFSET = 34;

			// The content height is one row plus one more for each full group of four; for
			// example, 10 elements give 80 + 2 × 80 = 240, and 0 elements give 80.
			int maxRowCount = Mathf.FloorToInt((float)m_banElements.Count / (float)MAXROWCOUNT);
			RectTransform scrollPanelRecTransform = m_banScrollViewContentGO.GetComponent<RectTransform>();
			scrollPanelRecTransform.sizeDelta = new Vector2(scrollPanelRecTransform.sizeDelta.x, OPTIONUIHEIGHT + maxRowCount * OPTIONUIHEIGHT);

			for (int i = 0; i < m_banElements.Count; i++)
			{
				// Four columns, 80 apart; for example, element 5 lands in row 1 at y = -34 - 80 =
				// -114 and x = 36 + 1 × 80 = 116.
				int rowIndex = Mathf.FloorToInt((float)i / (float)MAXROWCOUNT);
				float yOff = -OPTIONUIYOFFSET + rowIndex * -OPTIONUIWIDTH;
				float xOff = OPTIONUIXOFFSET + (i - MAXROWCOUNT * rowIndex) * OPTIONUIWIDTH;
				m_banElements[i].transform.localPosition = new Vector3(xOff, yOff, 120);
			}
		}

	}
}
