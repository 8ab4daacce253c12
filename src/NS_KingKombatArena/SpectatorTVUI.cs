/*
 * Drives the arena's spectator screen from the synchronized game mode data. Start finds, by name,
 * one info panel per duelist slot plus the winner display, and attaches a disabled ForcedCamera to
 * a camera anchor. Each frame Update reads the current NetworkedGameModeData. During a duel it
 * shows every panel and fills in each slot's name, health bar, portrait and total bet money.
 * Outside a duel it hides the panels and shows the winner if that participant is still connected
 * and alive. The forced camera is switched on only for a local player who is watching rather than
 * fighting.
 */
using BepInEx.Configuration;
using MonoMod.Cil;
using NS_KingModUtilities;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
    public class SpectatorTVUI : MonoBehaviour
    {
        GameObject m_uiGO => this.gameObject;

        /// <summary>
        /// The per-slot arrays are indexed by duelist slot, sized to the number of duelists, and
        /// filled in Start. Update assumes every entry was found.
        /// </summary>
        private Transform[] m_childTransforms = new Transform[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];
        private Text[] m_characterNameTexts = new Text[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];
        private RawImage[] m_portraitRawImages = new RawImage[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];
        private Image[] m_healthBarImages = new Image[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];
        private Text[] m_betMoneyText = new Text[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];
        private ForcedCamera m_forcedCamera;

        private Transform m_winnerDisplayTransform;
        private RawImage m_winnerRawImage;
        private Text m_winnerTitleText;
        public void Start()
        {
            // Find child transforms
            for (int i = 0; i < KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS; i++) 
            {
                // Panels are looked up as CharacterDuelInfo_UIGO_ followed by the slot index, so
                // the prefab needs one such child per slot.
                m_childTransforms[i] = MainPlugin.FindTransformRecursive(m_uiGO.transform, "CharacterDuelInfo_UIGO_" + i.ToString());
                m_characterNameTexts[i] = MainPlugin.FindTransformRecursive(m_childTransforms[i], "TitleText").GetComponent<Text>();
                m_portraitRawImages[i] = MainPlugin.FindTransformRecursive(m_childTransforms[i], "PortraitImage").GetComponent<RawImage>();
                m_healthBarImages[i] = MainPlugin.FindTransformRecursive(m_childTransforms[i], "HealthBarBar").GetComponent<Image>();
                m_betMoneyText[i] = MainPlugin.FindTransformRecursive(m_childTransforms[i], "BetMoneyText").GetComponent<Text>();
            }

            // ForcedCameraGO and WinnerDisplay are searched from the root rather than from this
            // object, so they may sit anywhere in the same hierarchy.
            GameObject cameraAnchor = MainPlugin.FindTransformRecursive(MainPlugin.FindTransformRecursive(m_uiGO.transform.root, "ForcedCameraGO"), "CameraAnchor").gameObject;
            // Make sure to enable user hud.
            m_forcedCamera = cameraAnchor.AddComponent<ForcedCamera>();
            m_forcedCamera.allowUserHud = true;
            // Starts disabled; UpdateForcedCamera decides each frame whether it is on.
            m_forcedCamera.enabled = false;

            // Find the winner transforms
            m_winnerDisplayTransform = MainPlugin.FindTransformRecursive(m_uiGO.transform.root, "WinnerDisplay");
            m_winnerRawImage = MainPlugin.FindTransformRecursive(m_winnerDisplayTransform, "PortraitImage").GetComponent<RawImage>();
            m_winnerTitleText = MainPlugin.FindTransformRecursive(m_winnerDisplayTransform, "TitleText").GetComponent<Text>();
        }

        /// <summary>
        /// Enables the forced camera if the local player isn't dueling.
        /// </summary>
        /// <param name="duelOccurring"></param>
        /// <param name="networkedGameModeData"></param>
        private void UpdateForcedCamera(bool duelOccurring, NetworkedGameModeData networkedGameModeData)
        {
            if (KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster != null)
            {
                // A local master who is fighting keeps their own view, while a spectator gets the
                // forced view until the duel ends. If no local master is cached, the camera keeps
                // its previous state.
                m_forcedCamera.enabled = duelOccurring && !networkedGameModeData.IsCharacterDueling(KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster);
            }
        }

        /// <summary>
        /// Update when the duel is occurring to show the stats
        /// </summary>
        private void Update()
        {
            if(NetworkedGameModeManager.instance != null)
            {
                NetworkedGameModeData networkedGameModeData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
                // Read once per frame, so all slots and the winner display switch together.
                bool duelOccurring = networkedGameModeData.IsDueling();
                bool shouldDisplayWinner = false;
                UpdateForcedCamera(duelOccurring, networkedGameModeData);
                // Toggle the state of the UI
                for (int i = 0; i < KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS; i++)
                {
                    // Panels are toggled every frame, so they hide as soon as IsDueling turns
                    // false.
                    m_childTransforms[i].gameObject.SetActive(duelOccurring);
                    if (duelOccurring)
                    {
                        // Update the character duel infos
                        ParticipantData participantData = networkedGameModeData.GetDuelingParticipantData(i);
                        // Fields are only written when the participant has a body object, a master
                        // and a live body. Otherwise the panel keeps whatever it showed last.
                        if(participantData.characterBodyGO != null && participantData.GetCharacterMaster() != null && participantData.GetCharacterMaster().GetBody() != null)
                        {// By default, the relative character name should be displayed, if they're connected
                            m_characterNameTexts[i].text = participantData.GetBestMasterName();
                            if (participantData.GetCharacterMaster() != null)
                            {
                                // Update text object
                                CharacterBody body = participantData.GetCharacterMaster().GetBody();
                                if (body != null)
                                {
                                    if (body.healthComponent != null)
                                    {
                                        Inventory inventory = body.inventory;
                                        if (inventory == null)
                                        {
                                            inventory = body.inventory;
                                        }

                                        float healthFraction = body.healthComponent.combinedHealthFraction;
                                        // The bar is red by default and blue when the body holds
                                        // the ShieldOnly item. fillAmount uses the combined
                                        // fraction, so the bar covers health and shield together.
                                        Color barColor = new Color32(144, 24, 1, 255);
                                        if(inventory != null && inventory.GetItemCount(RoR2Content.Items.ShieldOnly) > 0)
                                        {
                                            barColor = new Color32(1, 64, 144, 255);
                                        }

                                        m_healthBarImages[i].color = barColor;
                                        // fillAmount runs from 0 to 1: a body at 300 of 1200
                                        // combined health fills a quarter of the bar.
                                        m_healthBarImages[i].fillAmount = healthFraction;
                                        m_portraitRawImages[i].texture = participantData.GetCharacterMaster().GetBody().portraitIcon;
                                        // The portrait image is hidden when the body has no
                                        // portrait texture, instead of showing an empty frame.
                                        m_portraitRawImages[i].enabled = m_portraitRawImages[i].texture != null;
                                        // Bet money is shown with group separators in the current
                                        // culture's format, such as 12,500.
                                        m_betMoneyText[i].text = participantData.totalBetMoney.ToString("n0");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An index of -1 means no winner is recorded, which leaves the winner
                        // display hidden.
                        int winnerParticipantDataIndex = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.lastWinnerParticipantDataIndex;

                        // Check to make sure that the winner is both connected and alive
                        if(winnerParticipantDataIndex != -1)
                        {
                            ParticipantData participantData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(winnerParticipantDataIndex);

                            // A winner who has disconnected or died since the duel keeps the
                            // display hidden.
                            if (participantData.IsConnectedAndAlive())
                            {
                                shouldDisplayWinner = true;

                                if (participantData.GetCharacterMaster() != null)
                                { // Pretty much always true, but it's included for safety measures.
                                    CharacterBody winnerBody = participantData.GetCharacterMaster().GetBody();
                                    if (winnerBody != null)
                                    {
                                        m_winnerTitleText.text = participantData.GetBestMasterName() + " has won the duel!";
                                        m_winnerRawImage.texture = winnerBody.portraitIcon;
                                    }
                                }
                            }
                        }
                    }

                    // This runs inside the slot loop, so it is set once per slot and the last pass
                    // decides. Outside a duel every pass computes the same winner. During a duel
                    // the flag stays false, so the display is hidden.
                    m_winnerDisplayTransform.gameObject.SetActive(shouldDisplayWinner);
                }
            }
        }
    }
}
