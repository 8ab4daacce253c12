/*
 * Shows a betting panel in the HUD that lets the local player stake a share of their money on one
 * of the two duelists. The constructor finds the slider, buttons and texts by name under the
 * panel. Init must then supply the BettingHandler, because ValidateElement fails until it is set.
 * Each DrawElement call copies the handler's betting-window state onto the panel, resets the
 * slider when the window opens and refreshes the texts from the slider. The slider is signed: a
 * negative value bets on duelist 0 (left), a positive value on duelist 1 (right), and its
 * magnitude is the fraction of the player's money to stake.
 */
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
    public class UI_Betting : UI_Element
    {
        private BettingHandler m_parent;
        private Slider m_bettingSlider;
        private Text m_betAmountDisplayText;
        private Button m_confirmButton;
        private Button m_resetButton;
        private Text m_betAmountPercentLeft;
        private Text m_betAmountPercentRight;
        private Transform m_chosenSideRight;
        private Transform m_chosenSideLeft;
        /// <summary>
        /// One bonus text per duelist: index 0 is the left text and index 1 the right, both filled
        /// in by the constructor.
        /// </summary>
        private Text[] m_betBonuses = new Text[KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS];

        /// <summary>
        /// Slider step in percent: with 5 the slider only keeps multiples of 0.05.
        /// </summary>
        private readonly float PERCENT_PER_STROKE = 5;

        public UI_Betting( GameObject newUIGO )
        {
            m_uiGO = newUIGO;
            m_bettingSlider = MainPlugin.FindTransformRecursive( m_uiGO.transform, "BettingSlider" ).GetComponent<Slider>();
            // Every change is snapped onto the PERCENT_PER_STROKE grid by writing the truncated
            // value back into the slider.
            m_bettingSlider.onValueChanged.AddListener( ( float val ) =>
            {
                // Here stepsPerUnit is 20, so 0.137 becomes 2.74, is truncated to 2 and ends as 0.10.
                // Truncation goes toward zero, so -0.137 becomes -0.10.
                float stepsPerUnit = ( 100f / PERCENT_PER_STROKE );
                m_bettingSlider.value = (float)( Math.Truncate( val * stepsPerUnit ) / stepsPerUnit );
            } );
            m_betAmountDisplayText = MainPlugin.FindTransformRecursive( m_uiGO.transform, "BetAmountDisplayText" ).GetComponent<Text>();

            m_confirmButton = MainPlugin.FindTransformRecursive( m_uiGO.transform, "ConfirmButton" ).GetComponent<Button>();
            m_confirmButton.onClick.AddListener( () => OnConfirm() );

            m_resetButton = MainPlugin.FindTransformRecursive( m_uiGO.transform, "ResetButton" ).GetComponent<Button>();
            // Resetting to 0 hides the confirm button and both chosen-side markers on the next
            // draw.
            m_resetButton.onClick.AddListener( () =>
            {
                m_bettingSlider.value = 0;
            } );

            m_betAmountPercentLeft = MainPlugin.FindTransformRecursive( m_uiGO.transform, "AmountPercentText_L" ).GetComponent<Text>();
            m_betAmountPercentRight = MainPlugin.FindTransformRecursive( m_uiGO.transform, "AmountPercentText_R" ).GetComponent<Text>();
            m_chosenSideRight = MainPlugin.FindTransformRecursive( m_uiGO.transform, "ChosenSide_R" );
            m_chosenSideLeft = MainPlugin.FindTransformRecursive( m_uiGO.transform, "ChosenSide_L" );

            m_betBonuses[0] = MainPlugin.FindTransformRecursive( m_uiGO.transform, "BetBonusText_L" ).GetComponent<Text>();
            m_betBonuses[1] = MainPlugin.FindTransformRecursive( m_uiGO.transform, "BetBonusText_R" ).GetComponent<Text>();
        }

        /// <summary>
        /// Stores the handler the panel reads from and returns InternalInit's result. Until this
        /// runs, ValidateElement fails and nothing is drawn.
        /// </summary>
        public bool Init( BettingHandler parent )
        {
            m_parent = parent;
            return InternalInit( false );
        }

        public override void DrawElement()
        {
            if ( !ValidateElement() )
            {
                return;
            }

            bool isBettingWindowOpen = m_parent.GetIsBettingWindowOpen();
            // The panel's active state follows the handler. OnBettingWindowChanged runs only when
            // that state changes, so the reset on opening happens once per opening and not every
            // frame.
            if ( m_uiGO.activeInHierarchy != isBettingWindowOpen )
            {
                m_uiGO.SetActive( isBettingWindowOpen );
                OnBettingWindowChanged();
            }

            if ( m_uiGO.activeInHierarchy )
            {
                // Puts selection back on the slider whenever no UI object is selected.
                if ( EventSystem.current.currentSelectedGameObject == null )
                {
                    m_bettingSlider.Select();
                }

                m_betAmountDisplayText.text = GetBetAmount().ToString( "n0" );
                // A zero bet has no target side, so the confirm button is only offered for a
                // nonzero slider value.
                m_confirmButton.gameObject.SetActive( !( m_bettingSlider.value == 0 ) );

                // Only the chosen side shows a percentage, converted from the slider's magnitude
                // by KingUtil.MultToPercent; the other side shows 0%.
                m_betAmountPercentLeft.text = ( m_bettingSlider.value < 0 ? KingUtil.MultToPercent( Mathf.Abs( m_bettingSlider.value ) ) : 0 ).ToString( "n0" ) + "%";
                m_betAmountPercentRight.text = ( m_bettingSlider.value > 0 ? KingUtil.MultToPercent( Mathf.Abs( m_bettingSlider.value ) ) : 0 ).ToString( "n0" ) + "%";

                m_chosenSideLeft.gameObject.SetActive( m_bettingSlider.value < 0 );
                m_chosenSideRight.gameObject.SetActive( m_bettingSlider.value > 0 );

                for ( int i = 0; i < m_betBonuses.Length; i++ )
                {
                    // Reads each duelist's bet multiplier by slot, in the same order as
                    // m_betBonuses (0 = left, 1 = right).
                    float betMultiplier = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetDuelingParticipantData( i ).betMultiplier;
                    m_betBonuses[i].text = string.Format( "x{1}", (betMultiplier > 0 ? "+" : ""), betMultiplier.ToString( "n1" ));
                }
            }
        }

        /// <summary>
        /// The stake is the slider's magnitude times the player's current money, rounded to a whole
        /// amount. At -0.15 with 1,000 money it returns 150.
        /// </summary>
        private uint GetBetAmount()
        {
            CharacterMaster master = m_parent.GetCharacterBody().master;
            return (uint)Mathf.RoundToInt( Mathf.Abs( m_bettingSlider.value ) * (float)master.money );
        }

        /// <summary>
        /// Maps the slider's sign to a duelist: negative picks slot 0, positive picks slot 1, and
        /// zero returns null.
        /// </summary>
        private CharacterMaster GetTargetCharacterMaster()
        {
            if ( m_bettingSlider.value < 0 )
            {
                return NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetDuelingParticipantData( 0 ).GetCharacterMaster();
            }
            if ( m_bettingSlider.value > 0 )
            {
                return NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetDuelingParticipantData( 1 ).GetCharacterMaster();
            }
            return null;
        }

        public override bool ValidateElement()
        {
            return m_uiGO != null && m_parent != null && KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE;
        }

        /// <summary>
        /// On opening, the slider is reset to 0, a CursorOpener is added and the range becomes plus
        /// or minus the handler's maximum bet fraction for this player. On closing, that component
        /// is destroyed and the UI selection is cleared.
        /// </summary>
        private void OnBettingWindowChanged()
        {
            if ( m_parent.GetIsBettingWindowOpen() )
            {
                m_bettingSlider.Select();
                m_bettingSlider.value = 0;
                m_uiGO.AddComponent<CursorOpener>();

                float maxLimit = BettingHandler.GetMaxBetLimitMult( m_parent.GetCharacterBody().master );
                m_bettingSlider.minValue = -maxLimit;
                m_bettingSlider.maxValue = maxLimit;
            }
            else
            {
                UnityEngine.Object.Destroy( m_uiGO.GetComponent<CursorOpener>() );
                EventSystem.current.SetSelectedGameObject( null );
            }
        }

        /// <summary>
        /// Sends the stake, the player's master and the chosen duelist's master to the handler's
        /// command, marks the bet as placed and plays the bet sound. It relies on the confirm
        /// button being hidden at 0, where no target exists.
        /// </summary>
        private void OnConfirm()
        {
            m_parent.CallCmdAddBet( GetBetAmount(), m_parent.GetCharacterBody().master.gameObject, GetTargetCharacterMaster().gameObject );
            m_parent.m_placedBet = true;
            MainPlugin.PlaySoundEvent( m_parent.GetCharacterBody().gameObject, KombatArenaSounds.ka_betplaced, 100 );
        }

        /// <summary>
        /// Creates the panel under the bottom-right cluster and registers it with UIManager, but
        /// only while the game mode is active. Init is not called here.
        /// </summary>
        public static void AddUIElement_Hook( Transform bottomLeftCluster_Transform, Transform bottomRightCluster_Transform, Transform barRoots_Transform )
        {
            if ( KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE )
            {
                UI_Element betUIElement = new UI_Betting( UIManager.CreateUIElement( bottomRightCluster_Transform, KingKombatArenaAssets.BettingUIGO, EHUDSkew.Growth ) );
                UIManager.Get().AddHUDUIElement( ref betUIElement );
            }
        }
    }
}
