using NS_KingModUtilities;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
  public class BettingHandler : CharacterModComponent
  {

    private bool m_isBettingWindowOpen = false;

    public bool m_placedBet = false;

    private const float DEFAULT_BETTING_LIMIT = 0.5f;

    protected override bool InitUI()
    {
      if (UIManager.Get().FindHUDUIElement("UI_Betting") is UI_Betting uiBetting)
      {
        if (uiBetting.Init(this))
        {
          return true;
        }
      }
      return false;
    }

    protected override void InternalUpdate()
    {
      base.InternalUpdate();
      if (hasAuthority)
      {
        if (CanBet())
        {
          if (GetPlayerInput().GetButtonDown(10))
          {
            SetIsBettingWindowOpen(!GetIsBettingWindowOpen());
          }
        }
        else
        {
          SetIsBettingWindowOpen(false);
        }
        if (NetworkedGameModeManager.instance != null && !NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsPreparingDuel())
        {
          m_placedBet = false;
        }
      }
    }

    public bool CanBet()
    {
      bool result = false;
      if (NetworkedGameModeManager.instance != null)
      {
        bool m_characterIsDueling = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsCharacterDueling(GetCharacterBody().master);
        result = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsPreparingDuel() && !m_placedBet && !m_characterIsDueling && KingKombatArenaMainPlugin.IsInWaitingArea(gameObject);
      }
      return result;
    }

    public void SetIsBettingWindowOpen(bool val)
    {
      if (val && GetComponent<KingKombatArenaComponent>().HasUIOpen())
      {
        return;
      }
      if (m_isBettingWindowOpen != val)
      {
        m_isBettingWindowOpen = val;
      }
    }

    public bool GetIsBettingWindowOpen()
    {
      return m_isBettingWindowOpen;
    }

    [Command]
    public void CmdAddBet(uint amount, GameObject ownerMasterGO, GameObject targetMasterGO)
    {
      AddBetServer(amount, ownerMasterGO.GetComponent<CharacterMaster>(), targetMasterGO.GetComponent<CharacterMaster>());
    }

    [Server]
    public void AddBetServer(uint amount, CharacterMaster ownerMaster, CharacterMaster targetMaster)
    {
      if (!NetworkServer.active)
      {
        Debug.LogWarning("[Server] function 'System.Void NS_KingKombatArena.BettingHandler::AddBetServer(System.UInt32,RoR2.CharacterMaster,RoR2.CharacterMaster)' called on client");
      }
      else
      {
        NetworkedGameModeManager.instance.m_betManager.AddBet(new()
        {
          amount = amount,
          ownerMaster = ownerMaster,
          targetMaster = targetMaster
        });
      }
    }

    // with gambler trait
    public static float GetMaxBetLimitMult(CharacterMaster characterMaster)
    {
      float result = DEFAULT_BETTING_LIMIT;
      ParticipantData kKCharacterData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster);
      if (kKCharacterData.HasTrait("GamblerTrait"))
      {
        result = 1.0f;
      }
      return result;
    }
  }
}
