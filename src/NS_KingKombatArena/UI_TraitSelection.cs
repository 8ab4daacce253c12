/*
 * Drives a HUD panel that offers three traits and a reroll button. The static hook builds the
 * panel in the bottom-right cluster while the game mode is active and registers it with UIManager.
 * Init links it to a TraitHandler, and SetupTraitOptions fills the buttons from TraitBank. Picking
 * a trait sends the choice through the handler's command and hides the panel, which releases the
 * cursor. Each draw on the owning client refreshes the reroll count held by
 * NetworkedGameModeManager. If the player has no trait and has left the waiting area, it picks the
 * first option automatically.
 */
using NS_KingModUtilities;
using RoR2.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
    public class UI_TraitSelection : UI_Element
    {
        private TraitHandler m_parent;

        public const int NUM_SELECTION_OPTIONS = 3;

        /// <summary>
        /// Slots 0 to 2 match the child objects named TraitChoiceElementUIGO_0 to _2 found in the
        /// constructor.
        /// </summary>
        private UnityEngine.UI.Button[] m_traitSelectionButtons = new UnityEngine.UI.Button[NUM_SELECTION_OPTIONS];

        /// <summary>
        /// Null until SetupTraitOptions runs, and DrawElement reads entry 0, so setup must come
        /// before the auto-pick path.
        /// </summary>
        private int[] m_traitIndexes;

        private UnityEngine.UI.Button m_rerollButton;

        private UnityEngine.UI.Text m_rerollCountText;

        public UI_TraitSelection(UnityEngine.GameObject newUIGO)
        {
            this.m_uiGO = newUIGO;

            for (int i = 0; i < NUM_SELECTION_OPTIONS; i++)
            {
                this.m_traitSelectionButtons[i] = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "TraitChoiceElementUIGO_" + i.ToString()).GetComponentInChildren<UnityEngine.UI.Button>();
            }

            this.m_rerollButton = MainPlugin.FindTransformRecursive(this.m_uiGO.transform, "RerollElementUIGO").GetComponent<UnityEngine.UI.Button>();
            // Wired once here, unlike the option buttons, which are rewired on every setup.
            this.m_rerollButton.onClick.AddListener(delegate
            {
                this.RerollTraitSelection();
            });
            this.m_rerollCountText = MainPlugin.FindTransformRecursive(this.m_rerollButton.transform, "CountText").GetComponent<UnityEngine.UI.Text>();
            // Needs NetworkedGameModeManager.instance to exist already when the panel is built.
            this.RefreshRerollButton();
        }
        public bool Init(TraitHandler parent)
        {
            this.m_parent = parent;

            return this.InternalInit(false);
        }
        public override void DrawElement()
        {
            if (!this.ValidateElement())
            {
                return;
            }

            // Only the client with authority over the handler acts, and only while the panel is
            // visible.
            if (this.m_parent.hasAuthority && this.m_uiGO.activeInHierarchy)
            {
                if (this.m_parent.GetCurrentTrait() == null
                    && !KingKombatArenaMainPlugin.IsInWaitingArea(this.m_parent.GetCharacterBody().gameObject))
                {
                    // Auto-picks the first offered trait; OnTraitSelected also hides the panel, so
                    // this fires once per open window.
                    this.OnTraitSelected(this.m_traitIndexes[0]);
                }
                this.RefreshRerollButton();
            }
        }

        public override bool ValidateElement()
        {
            // If any of these fails, DrawElement does nothing.
            return this.m_uiGO != null
                && this.m_parent != null
                && KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE;
        }

        private void RerollTraitSelection()
        {
            this.SetupTraitOptions(this.m_parent.GenerateSelectableTraitIndexes());
            this.RefreshRerollButton();
            // Each reroll spends one from the shared count held by the manager.
            NetworkedGameModeManager.instance.AddRerollCount(-1);
        }

        private void RefreshRerollButton()
        {
            this.m_rerollButton.interactable = NetworkedGameModeManager.instance.CanReroll();
            // "n0" gives whole numbers with group separators, e.g. 1234 becomes "1,234" under an
            // English culture.
            this.m_rerollCountText.text = NetworkedGameModeManager.instance.GetRerollCount().ToString("n0");
            // A fully transparent cover when rerolling is allowed, or black at 0.8 alpha to dim
            // the button when it is not.
            MainPlugin.FindTransformRecursive(this.m_rerollButton.transform, "CoverImage").GetComponent<UnityEngine.UI.Image>().color = new UnityEngine.Color(0f, 0f, 0f, NetworkedGameModeManager.instance.CanReroll() ? 0f : 0.8f);
        }
        public static new void AddUIElement_Hook(UnityEngine.Transform bottomLeftCluster_Transform,
    UnityEngine.Transform bottomRightCluster_Transform,
    UnityEngine.Transform barRoots_Transform)
        {
            if (KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE)
            {
                UnityEngine.GameObject traitSelectionUIGO = UIManager.CreateUIElement(bottomRightCluster_Transform, KingKombatArenaAssets.TraitSelectionUIGO, EHUDSkew.INVERSE_UP);

                UI_Element uiElement = new UI_TraitSelection(traitSelectionUIGO);
                UIManager.Get().AddHUDUIElement(ref uiElement);
            }
        }

        private void OnWindowChanged()
        {
            if (this.m_uiGO.activeInHierarchy)
            {
                //set curosr active
                this.m_uiGO.AddComponent<CursorOpener>();

                //select default button
                this.m_traitSelectionButtons[0].Select();
            }
            else
            {
                UnityEngine.Object.Destroy(this.m_uiGO.GetComponent<CursorOpener>());

                // Clears selection so a hidden button does not keep focus.
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Uses exactly the first three indexes, so the array must hold at least three.
        /// </summary>
        public void SetupTraitOptions(int[] traitIndexes)
        {
            this.m_traitIndexes = traitIndexes;

            for (int i = 0; i < NUM_SELECTION_OPTIONS; i++)
            {
                Trait trait = TraitBank.GetTrait(traitIndexes[i]);
                this.m_traitSelectionButtons[i].GetComponent<UnityEngine.UI.Image>().sprite = trait.GetSpriteIcon();
                TooltipProvider tooltip = KingUtil.SetupTooltipProvider(this.m_traitSelectionButtons[i].gameObject);
                tooltip.titleToken = trait.GetDisplayName();
                tooltip.bodyToken = trait.GetDescription();
                tooltip.titleColor = UnityEngine.Color.black;
                tooltip.bodyColor = UnityEngine.Color.black;

                //Remove first and then add listener to ensure only one!
                int traitIndex = this.m_traitIndexes[i];
                // Rerolls call this method again on the same buttons, so old listeners would
                // otherwise pile up.
                this.m_traitSelectionButtons[i].onClick.RemoveAllListeners();
                this.m_traitSelectionButtons[i].onClick.AddListener(delegate
                {
                    this.OnTraitSelected(traitIndex);
                });
            }
        }

        private void OnTraitSelected(in int selectedIndex)
        {
            MainPlugin.DebugWarning("OnTraitSelected(); selectedIndex = " + selectedIndex.ToString());
            this.m_parent.CallCmdSetTrait(selectedIndex);

            this.SetTraitSelectionActive(false);
        }

        public void SetTraitSelectionActive(bool active)
        {
            // OnWindowChanged reads activeInHierarchy, so with an inactive parent the panel stays
            // treated as closed even after SetActive(true).
            this.m_uiGO.SetActive(active);

            this.OnWindowChanged();
        }

        public bool IsActive()
        {
            // True only if the panel and all its parents are active.
            return this.m_uiGO.activeInHierarchy;
        }
    }
}
