/*
 * Drives the game mode's HUD: a round timer and title, a VS panel for the two duelists, a pre-farm
 * panel for the coming monsters, bet and shop icons, a ranked list of all participants, and a KO
 * video. AddUIElement_Hook builds the HUD, places the VS and pre-farm panels under TopPanel and
 * registers it. The constructor then caches each widget by name, and Init supplies the manager
 * that ValidateElement requires. Each DrawElement call reads the manager instance's current
 * NetworkedGameModeData and updates every section from it, showing or hiding the VS and pre-farm
 * panels by the state of the round. The participant list is built once, then re-sorted and
 * rewritten on each draw.
 */
using NS_KingModUtilities;
using R2API.Utils;
using RoR2;
using RoR2.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace NS_KingKombatArena
{
    public partial class UI_GameModeHUD : UI_Element
    {
        private NetworkedGameModeManager m_parent;
        private Image m_roundTimeBar;
        private Text m_roundTimeText;
        private Text m_roundCountText;
        private Text m_roundStateTitleText;

        private Transform m_duelVSUITransform;
        /// <summary>
        /// Per-duelist widget arrays, all sized NUMBER_OF_DUELISTS in the constructor and indexed
        /// by duel slot.
        /// </summary>
        private Text[] m_characterNameTexts;
        private RawImage[] m_portraitRawImages;
        private Text[] m_kdText;
        private Image[] m_traitIcons;
        private Transform[] m_inventoryPanels;
        private ItemInventoryDisplay[] m_itemInventoryDisplays;

        /// <summary>
        /// Number of pre-farm monster slots. A round with more monsters shows only the first two,
        /// and slots with no monster are hidden.
        /// </summary>
        private const int NUMBER_OF_MONSTERS_DISPLAYED = 2;

        private Transform m_preFarmInfoTransform;
        private Transform[] m_preFarmChildTransforms;
        private RawImage[] m_monsterPortraitRawImages;
        private Image[] m_monsterEliteImages;
        private Text[] m_monsterNameTexts;
        private Text m_preFarmRoundCountText;

        private Transform m_bottomRightPanel;
        private Image m_shopImage;
        private Image m_betImage;
        private Image m_disabledBetImage;

        private Transform m_characterInfoListHolder;
        /// <summary>
        /// Row objects for the participant list. Rows are bound to participants by sorted position
        /// on each refresh, not to a fixed participant.
        /// </summary>
        private List<GameObject> m_characterInfoList;

        private VideoPlayer m_videoPlayer;
        private Image m_videoImage;
        /// <summary>
        /// Loaded from the asset bundle under the name KO. PlayClip reaches it through the m_clip_
        /// prefix of its field name.
        /// </summary>
        private VideoClip m_clip_KO;

        /// <summary>
        /// The VS and pre-farm panels must already sit under TopPanel with their plain names (see
        /// AddUIElement_Hook). Both have one child per slot, numbered from 0.
        /// </summary>
        public UI_GameModeHUD( GameObject newUIGO )
        {
            m_uiGO = newUIGO;

            Transform topRightPanel = MainPlugin.FindTransformRecursive( m_uiGO.transform, "TopRightPanel" );
            m_roundTimeBar = MainPlugin.FindTransformRecursive( topRightPanel, "RoundTimeBar" ).GetComponent<Image>();
            m_roundTimeText = MainPlugin.FindTransformRecursive( topRightPanel, "RoundTimeText" ).GetComponent<Text>();
            m_roundCountText = MainPlugin.FindTransformRecursive( topRightPanel, "RoundCountText" ).GetComponent<Text>();
            m_roundStateTitleText = MainPlugin.FindTransformRecursive( topRightPanel, "TitleText" ).GetComponent<Text>();

            m_duelVSUITransform = MainPlugin.FindTransformRecursive( m_uiGO.transform, "CharacterPreDuelVSInfo_UIGO" );
            // Every per-duelist array is sized from the same count, and the child panels are
            // looked up as CharacterPreDuelInfo_UIGO_0, CharacterPreDuelInfo_UIGO_1 and so on.
            int duelistCount = KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS;
            m_characterNameTexts = new Text[duelistCount];
            m_portraitRawImages = new RawImage[duelistCount];
            m_kdText = new Text[duelistCount];
            m_traitIcons = new Image[duelistCount];
            m_inventoryPanels = new Transform[duelistCount];
            m_itemInventoryDisplays = new ItemInventoryDisplay[duelistCount];
            for ( int i = 0; i < duelistCount; i++ )
            {
                Transform duelistInfo = MainPlugin.FindTransformRecursive( m_duelVSUITransform, "CharacterPreDuelInfo_UIGO_" + i.ToString() );
                m_characterNameTexts[i] = MainPlugin.FindTransformRecursive( duelistInfo, "TitleText" ).GetComponent<Text>();
                m_portraitRawImages[i] = MainPlugin.FindTransformRecursive( duelistInfo, "PortraitImage" ).GetComponent<RawImage>();
                m_kdText[i] = MainPlugin.FindTransformRecursive( duelistInfo, "KDText" ).GetComponent<Text>();
                m_traitIcons[i] = MainPlugin.FindTransformRecursive( duelistInfo, "TraitIcon" ).GetComponent<Image>();
                m_inventoryPanels[i] = MainPlugin.FindTransformRecursive( duelistInfo, "InventoryPanel" );
                // Each inventory panel gets an ItemInventoryDisplay, reused if one is present.
                // UpdateDuelVsHUD later points it at the duelist's inventory.
                m_itemInventoryDisplays[i] = SetupInventoryDisplay( m_inventoryPanels[i] );
            }

            m_preFarmInfoTransform = MainPlugin.FindTransformRecursive( m_uiGO.transform, "PreFarmInfo_UIGO" );
            m_preFarmChildTransforms = new Transform[NUMBER_OF_MONSTERS_DISPLAYED];
            m_monsterPortraitRawImages = new RawImage[NUMBER_OF_MONSTERS_DISPLAYED];
            m_monsterEliteImages = new Image[NUMBER_OF_MONSTERS_DISPLAYED];
            m_monsterNameTexts = new Text[NUMBER_OF_MONSTERS_DISPLAYED];
            for ( int i = 0; i < NUMBER_OF_MONSTERS_DISPLAYED; i++ )
            {
                m_preFarmChildTransforms[i] = MainPlugin.FindTransformRecursive( m_preFarmInfoTransform, "MonsterInfo_UIGO_" + i.ToString() );
                m_monsterPortraitRawImages[i] = MainPlugin.FindTransformRecursive( m_preFarmChildTransforms[i], "PortraitImage" ).GetComponent<RawImage>();
                m_monsterEliteImages[i] = MainPlugin.FindTransformRecursive( m_preFarmChildTransforms[i], "EliteImage" ).GetComponent<Image>();
                m_monsterNameTexts[i] = MainPlugin.FindTransformRecursive( m_preFarmChildTransforms[i], "TitleText" ).GetComponent<Text>();
            }
            m_preFarmRoundCountText = MainPlugin.FindTransformRecursive( m_preFarmInfoTransform, "RoundCountText" ).GetComponent<Text>();

            m_bottomRightPanel = MainPlugin.FindTransformRecursive( m_uiGO.transform, "BottomRightPanel" );
            m_shopImage = MainPlugin.FindTransformRecursive( m_bottomRightPanel, "ShopImage" ).GetComponent<Image>();
            m_betImage = MainPlugin.FindTransformRecursive( m_bottomRightPanel, "BetImage" ).GetComponent<Image>();
            m_disabledBetImage = MainPlugin.FindTransformRecursive( m_bottomRightPanel, "DisabledBetImage" ).GetComponent<Image>();

            m_characterInfoListHolder = MainPlugin.FindTransformRecursive( m_uiGO.transform, "CharacterInfoListHolder" );
            m_characterInfoList = new List<GameObject>();

            // The player draws into the image's projection material; PlayClip picks the clip.
            m_videoImage = MainPlugin.FindTransformRecursive( m_uiGO.transform, "VideoImageUIGO" ).GetComponent<Image>();
            m_videoPlayer = m_videoImage.GetComponent<VideoPlayer>();
            AssetLoader.LoadAsset( ref m_clip_KO, "KO", KingKombatArenaAssets.LocalAssetBundle );
        }

        /// <summary>
        /// The VS panel shows the two chosen duelists while the duel is being prepared. It stays
        /// hidden while fewer than two could be chosen.
        /// </summary>
        private void UpdateDuelVsHUD( NetworkedGameModeData data )
        {
            bool showThis = data.IsPreparingDuel() && data.participantDataDuelIndexes.Length == m_characterNameTexts.Length;
            m_duelVSUITransform.gameObject.SetActive( showThis );

            if ( showThis )
            {
                for ( int i = 0; i < m_characterNameTexts.Length; i++ )
                {
                    ParticipantData participantData = data.GetDuelingParticipantData( i );
                    CharacterMaster characterMaster = participantData.GetCharacterMaster();
                    // A duelist whose master has no body keeps the portrait texture from earlier,
                    // because the texture is only written when a body exists.
                    CharacterBody cb = characterMaster != null ? characterMaster.GetBody() : null;
                    if ( cb != null )
                    {
                        m_portraitRawImages[i].texture = cb.portraitIcon;
                    }
                    m_characterNameTexts[i].text = participantData.GetBestMasterName();
                    m_kdText[i].text = GenerateWinLossText( participantData );

                    Trait trait = TraitBank.GetTrait( participantData.GetTraitIndex() );
                    // The icon is disabled when no trait is found, so a sprite left over from an
                    // earlier duelist never shows.
                    m_traitIcons[i].enabled = trait != null;
                    if ( trait != null )
                    {
                        m_traitIcons[i].sprite = trait.GetSpriteIcon();
                    }

                    // When the master is missing, the display is subscribed to null.
                    m_itemInventoryDisplays[i].SetSubscribedInventory( characterMaster != null ? characterMaster.inventory : null );
                }
            }
        }

        /// <summary>
        /// Shows or hides the whole HUD directly, apart from the checks in DrawElement.
        /// </summary>
        public void SetUIActive( bool setActive )
        {
            m_uiGO.SetActive( setActive );
        }

        /// <summary>
        /// Stores the manager and returns InternalInit's result. Until this runs, ValidateElement
        /// fails and nothing is drawn.
        /// </summary>
        public bool Init( NetworkedGameModeManager parent )
        {
            m_parent = parent;
            return InternalInit( true );
        }

        public override void DrawElement()
        {
            if ( !ValidateElement() )
            {
                return;
            }

            // The data is read through the static instance, not through m_parent.
            NetworkedGameModeData data = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;

            UpdateTopRightHUD( data );
            UpdateDuelVsHUD( data );
            UpdateFarmInfoHUD( data );
            UpdateIcons();
            UpdateCharacterInfoList();

            // The KO video image is visible only while the local player's master is one of the
            // duelists.
            m_videoImage.enabled = data.IsCharacterDueling( KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster );
        }

        public void PlayClip( string clipName )
        {
            // Picks the clip field by name through reflection, so PlayClip("KO") plays m_clip_KO.
            // Adding a clip needs a field named m_clip_ followed by that name.
            m_videoPlayer.clip = Reflection.GetFieldValue<VideoClip>( this, "m_clip_" + clipName );
            m_videoPlayer.Play();
        }

        private void UpdateCharacterInfoList()
        {
            // Nothing is listed until the data is built and ready. Rows are built on the first
            // ready draw while the list is empty, and every draw after that refreshes them.
            if ( NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.isBuiltAndReady )
            {
                if ( m_characterInfoList.Count == 0 )
                {
                    RebuildCharacterInfoList();
                }
                RefreshCharacterInfoList();
            }
        }

        public void RebuildCharacterInfoList()
        {
            // Destroys the old rows before building one row per participant, so calling this again
            // after the participant count changes brings rows and participants back into line.
            for ( int i = 0; i < m_characterInfoList.Count; i++ )
            {
                UnityEngine.Object.Destroy( m_characterInfoList[i] );
            }
            m_characterInfoList.Clear();

            // Each row sits 0.8 units lower than the one before it in local space: row 0 stays in
            // place and row 3 moves down 2.4.
            float padding = 0.8f;
            for ( int i = 0; i < NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas.Length; i++ )
            {
                GameObject newHolder = UIManager.CreateUIElement( m_characterInfoListHolder, KingKombatArenaAssets.CharacterListInfo_UIGO, EHUDSkew.None );
                newHolder.SetActive( true );
                newHolder.transform.localPosition += new Vector3( 0, -(padding * i), 0 );


                // Each row gets its own TooltipProvider, which each refresh enables or disables by
                // whether the row's participant has a trait.
                newHolder.AddComponent<TooltipProvider>();

                m_characterInfoList.Add( newHolder );
            }
        }

        private void RefreshCharacterInfoList()
        {
            // Sorting works on a copy, so the data's participantDatas keep their order.
            List<ParticipantData> list = new List<ParticipantData>();
            list.AddRange( NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.participantDatas );

            // Connected, living entries come first. Within each group entries sort by money earned,
            // highest first, and ties put more duel wins first.
            list.Sort( ( ParticipantData a, ParticipantData b ) =>
            {
                return a.IsConnectedAndAlive() != b.IsConnectedAndAlive() ? ( a.IsConnectedAndAlive() ? -1 : 1 ) : a.totalMoneyEarnt != b.totalMoneyEarnt ? b.totalMoneyEarnt.CompareTo( a.totalMoneyEarnt ) : b.GetDuelWins().CompareTo( a.GetDuelWins() );
            } );

            // Rows are indexed by sorted position, so m_characterInfoList must hold at least as
            // many rows as there are participants.
            for ( int i = 0; i < list.Count; i++ )
            {
                ParticipantData participantData = list[i];
                GameObject holder = m_characterInfoList[i];
                MainPlugin.FindTransformRecursive( holder.transform, "TitleText" ).GetComponent<Text>().text = participantData.GetBestMasterName();
                RawImage portraitImage = MainPlugin.FindTransformRecursive( holder.transform, "PortraitImage" ).GetComponent<RawImage>();

                // Eliminated or disconnected participants get a black portrait and lives icon, and
                // their dead marker is shown.
                portraitImage.color = participantData.IsConnectedAndAlive() ? Color.white : Color.black;
                MainPlugin.FindTransformRecursive( holder.transform, "DeadImage" ).GetComponent<Image>().gameObject.SetActive( !participantData.IsConnectedAndAlive() );
                MainPlugin.FindTransformRecursive( holder.transform, "LivesImage" ).GetComponent<Image>().color = participantData.IsConnectedAndAlive() ? Color.white : Color.black;
                // Rows are reassigned on every refresh, so portrait and money are always set. Once
                // the body is gone the portrait comes from the master's body prefab; eliminated rows
                // are tinted black.
                CharacterMaster master = participantData.GetCharacterMaster();
                CharacterBody cb = master != null ? master.GetBody() : null;
                if ( cb == null && master != null && master.bodyPrefab != null )
                {
                    cb = master.bodyPrefab.GetComponent<CharacterBody>();
                }
                portraitImage.texture = cb != null ? cb.portraitIcon : null;

                MainPlugin.FindTransformRecursive( holder.transform, "MoneyText" ).GetComponent<Text>().text = participantData.totalMoneyEarnt.ToString( "n0" );

                Image traitImage = MainPlugin.FindTransformRecursive( holder.transform, "TraitIcon" ).GetComponent<Image>();
                // An index of -1 means no trait: the icon is hidden, since the row may have shown
                // another participant's trait.
                traitImage.enabled = participantData.GetTraitIndex() != -1;
                if ( participantData.GetTraitIndex() != -1 )
                {
                    traitImage.sprite = TraitBank.GetTrait( participantData.GetTraitIndex() ).GetSpriteIcon();
                }

                MainPlugin.FindTransformRecursive( holder.transform, "LivesText" ).GetComponent<Text>().text = participantData.GetLivesCount().ToString( "n0" );
                MainPlugin.FindTransformRecursive( holder.transform, "KDText" ).GetComponent<Text>().text = GenerateWinLossText( participantData );

                TooltipProvider tooltipProvider = m_characterInfoList[i].GetComponent<TooltipProvider>();
                Trait tr = TraitBank.GetTrait( participantData.GetTraitIndex() );
                // The tooltip is only set up, and only shown, when a trait is found.
                tooltipProvider.enabled = tr != null;
                if ( tr != null )
                {
                    KingKombatArenaMainPlugin.SetupTraitTooltip( in tr, tooltipProvider, false );
                }
            }
        }

        private void UpdateIcons()
        {
            bool activateHolder = false;
            // The bottom-right panel shows only while the local body exists and is in the waiting
            // area; otherwise it is hidden.
            CharacterBody myBody = KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster.GetBody();
            if ( myBody != null )
            {
                if ( KingKombatArenaMainPlugin.IsInWaitingArea( myBody.gameObject ) )
                {
                    activateHolder = true;
                }

                if ( activateHolder )
                {
                    KingKombatArenaComponent kka = myBody.GetComponent<KingKombatArenaComponent>();
                    if ( kka != null )
                    {
                        // The disabled-bet image is shown whenever the betting handler refuses a
                        // bet. Without the arena component it keeps its last state.
                        m_disabledBetImage.gameObject.SetActive( !kka.m_bettingHandler.CanBet() );
                    }
                }
            }
            m_bottomRightPanel.gameObject.SetActive( activateHolder );
        }

        private void UpdateFarmInfoHUD( NetworkedGameModeData data )
        {
            // The pre-farm panel is visible only while a farming round is being prepared.
            bool showThis = data.IsPreparingFarm();
            m_preFarmInfoTransform.gameObject.SetActive( showThis );

            if ( showThis )
            {
                // The farming data is read with currentRound minus one, so round 3 uses entry 2.
                FarmingRoundData frd = FarmingDataContainer.GetCurrentFarmingRoundData( data.currentRound - 1 );

                for ( int i = 0; i < NUMBER_OF_MONSTERS_DISPLAYED; i++ )
                {
                    bool hasMonster = i < frd.farmableMonsterDatas.Count;
                    m_preFarmChildTransforms[i].gameObject.SetActive( hasMonster );
                    if ( hasMonster )
                    {
                        // Portrait and name come from the spawn card's master prefab and its body
                        // prefab, not from a spawned monster.
                        CharacterBody bodyPrefab = frd.farmableMonsterDatas[i].monsterSpawnCard.prefab.GetComponent<CharacterMaster>().bodyPrefab.GetComponent<CharacterBody>();

                        m_monsterPortraitRawImages[i].texture = bodyPrefab.portraitIcon;
                        m_monsterNameTexts[i].text = bodyPrefab.GetDisplayName();

                        EliteDef eliteDef = frd.farmableMonsterDatas[i].eliteDef;
                        bool isElite = eliteDef != null;
                        m_monsterEliteImages[i].enabled = isElite;
                        if ( isElite )
                        {
                            // The elite marker is the pickup icon of the elite's equipment, found
                            // through the pickup catalog.
                            PickupDef pickupDef = PickupCatalog.GetPickupDef( PickupCatalog.FindPickupIndex( eliteDef.eliteEquipmentDef.equipmentIndex ) );

                            PickupIconLoader.GetOrAdd( m_monsterEliteImages[i].gameObject ).Show( m_monsterEliteImages[i], pickupDef );
                        }
                    }
                }
                // The label reads like Round:3, or Boss Round:3 in a boss round.
                string str = "Round:" + data.currentRound.ToString( "n0" );
                if ( frd.isBossRound )
                {
                    str = "Boss " + str;
                }
                m_preFarmRoundCountText.text = str;
            }
        }

        /// <summary>
        /// Reuses a display already on the panel or adds one. A newly added component gets an empty
        /// itemIcons list set through reflection. An existing one with no icon prefab gets
        /// UIManager's prefab and fixed sizing: 64 max height, 30 max icon width and no vertical
        /// margin.
        /// </summary>
        private ItemInventoryDisplay SetupInventoryDisplay( in Transform inventoryPanel )
        {
            ItemInventoryDisplay iid = inventoryPanel.gameObject.GetComponent<ItemInventoryDisplay>();
            if ( iid == null )
            {
                iid = inventoryPanel.gameObject.AddComponent<ItemInventoryDisplay>();
                Reflection.SetFieldValue<List<ItemIcon>>( iid, "itemIcons", new List<ItemIcon>() );
            }
            else
            {
                if ( iid.itemIconPrefab == null )
                {
                    iid.itemIconPrefab = UIManager.Get().m_itemIconPrefab;
                    iid.maxHeight = 64f;
                    iid.maxIconWidth = 30f;
                    iid.verticalMargin = 0f;
                }
            }

            return iid;
        }



        private string GenerateWinLossText( ParticipantData participantData )
        {
            // Wins in green and losses in red, separated by a colon: 4 wins and 2 losses read 4 :
            // 2.
            return string.Format( "{0} : {1}", Util.GenerateColoredString( participantData.GetDuelWins().ToString( "n0" ), Color.green ), Util.GenerateColoredString( participantData.GetDuelLosses().ToString( "n0" ), Color.red ) );
        }

        private void UpdateTopRightHUD( NetworkedGameModeData data )
        {
            m_roundTimeBar.fillAmount = data.currentRoundTimeRatio;
            // Remaining time is rounded up, so 4.2 seconds shows 5.
            m_roundTimeText.text = Mathf.CeilToInt( data.currentRoundTime ).ToString( "n0" );
            m_roundCountText.text = "Round: " + data.currentRound.ToString( "n0" );
            // A null or empty state name leaves the previous title in place.
            if ( !string.IsNullOrEmpty( data.currentStateDisplayName ) )
            {
                m_roundStateTitleText.text = data.currentStateDisplayName;
            }
        }

        public override bool ValidateElement()
        {
            // Requires the manager from Init and a live manager instance. Unlike the betting
            // panel, m_uiGO is not checked.
            return m_parent != null && KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE && NetworkedGameModeManager.instance != null;
        }

        public static void AddUIElement_Hook( Transform bottomLeftCluster_Transform, Transform bottomRightCluster_Transform, Transform barRoots_Transform )
        {
            if ( KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE )
            {
                // The HUD goes under the bottom-right cluster. The two sub-panels are created
                // under its TopPanel and renamed to the exact names the constructor searches for,
                // so this must happen before the constructor runs.
                GameObject gameModeHUDGO = UIManager.CreateUIElement( bottomRightCluster_Transform, KingKombatArenaAssets.GameModeHUDUIGO, EHUDSkew.Shrink );

                GameObject duelVSUIGO = UIManager.CreateUIElement( MainPlugin.FindTransformRecursive( gameModeHUDGO.transform, "TopPanel" ), KingKombatArenaAssets.CharacterPreDuelVSInfo_UIGO, EHUDSkew.Growth );
                duelVSUIGO.name = "CharacterPreDuelVSInfo_UIGO";

                GameObject preFarmInfoGO = UIManager.CreateUIElement( MainPlugin.FindTransformRecursive( gameModeHUDGO.transform, "TopPanel" ), KingKombatArenaAssets.PreFarmInfo_UIGO, EHUDSkew.Growth );
                preFarmInfoGO.name = "PreFarmInfo_UIGO";

                // Init is not called here, so the HUD draws nothing until a manager is supplied.
                UI_Element gameModeHUDElement = new UI_GameModeHUD( gameModeHUDGO );
                UIManager.Get().AddHUDUIElement( ref gameModeHUDElement );
            }
        }
    }
}
