/*
 * Lets the player controlling this character open a betting window while a duel is being prepared,
 * and carries a placed bet to the server. Each frame on the authoritative client, InternalUpdate
 * toggles the window on a button press only while CanBet holds, and forces the window shut
 * otherwise. It also clears m_placedBet once the game mode stops preparing a duel, so one new bet
 * is allowed per round. A bet goes from CallCmdAddBet to CmdAddBet and then AddBetServer, which
 * hands it to the bet manager. CallCmdAddBet either runs the command directly on a host or sends
 * it as a message that InvokeCmdCmdAddBet unpacks. The static constructor registers that handler
 * under kCmdCmdAddBet before any message can arrive.
 */
using NS_KingModUtilities;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingKombatArena
{
  public class BettingHandler : CharacterModComponent
  {
    /// <summary>
    /// Runs once before the type is first used, pairing kCmdCmdAddBet with InvokeCmdCmdAddBet so
    /// incoming CmdAddBet messages reach this class.
    /// </summary>
    static BettingHandler()
    {
      // Commands
      BettingHandler.kCmdCmdAddBet = -1070123534;
      NetworkBehaviour.RegisterCommandDelegate(typeof(BettingHandler), BettingHandler.kCmdCmdAddBet, new NetworkBehaviour.CmdDelegate(BettingHandler.InvokeCmdCmdAddBet));

      // Network CRC
      NetworkCRC.RegisterBehaviour("BettingHandler", 0);
    }

    private bool m_isBettingWindowOpen = false;

    /// <summary>
    /// While true, CanBet returns false; InternalUpdate resets it whenever no duel is being
    /// prepared.
    /// </summary>
    public bool m_placedBet = false;

    /// <summary>
    /// Multiplier returned by GetMaxBetLimitMult for participants without GamblerTrait.
    /// </summary>
    private const float DEFAULT_BETTING_LIMIT = 0.5f;

    /// <summary>
    /// Succeeds only when a HUD element named "UI_Betting" exists, is a UI_Betting and accepts this
    /// handler in Init; every other case returns false.
    /// </summary>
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
          // Closing on every frame where betting is not allowed shuts an open window as soon as
          // the duel starts, a bet is placed, or the player leaves the waiting area.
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
        bool characterIsDueling = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsCharacterDueling(GetCharacterBody().master);
        // All four conditions must hold; with no NetworkedGameModeManager the result stays false.
        result = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.IsPreparingDuel() && !m_placedBet && !characterIsDueling && KingKombatArenaMainPlugin.IsInWaitingArea(gameObject);
      }
      return result;
    }

    public void SetIsBettingWindowOpen(bool val)
    {
      // Opening is refused while any window reported by HasUIOpen is open, and that check includes
      // this window itself; closing always goes through.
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
      // The master objects arrive as GameObjects and are turned back into CharacterMaster
      // components on the server.
      AddBetServer(amount, ownerMasterGO.GetComponent<CharacterMaster>(), targetMasterGO.GetComponent<CharacterMaster>());
    }

    [Server]
    public void AddBetServer(uint amount, CharacterMaster ownerMaster, CharacterMaster targetMaster)
    {
      // Outside the server the bet is only logged and dropped.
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
      // For example, a participant without the trait gets 0.5 and one with GamblerTrait gets 1.0.
      float result = DEFAULT_BETTING_LIMIT;
      ParticipantData participantData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.AccessParticipantData(characterMaster);
      if (participantData.HasTrait("GamblerTrait"))
      {
        result = 1.0f;
      }
      return result;
    }

    #region Reflection Functions
    /// <summary>
    /// Reads the amount and then the owner and target objects, in the order CallCmdAddBet writes
    /// them.
    /// </summary>
    protected static void InvokeCmdCmdAddBet(NetworkBehaviour obj, NetworkReader reader)
    {
      if (!NetworkServer.active)
      {
        Debug.LogError("Command CmdAddBet called on client.");
        return;
      }
      ((BettingHandler)obj).CmdAddBet(reader.ReadPackedUInt32(), reader.ReadGameObject(), reader.ReadGameObject());
    }
    public void CallCmdAddBet(uint amount, GameObject ownerMasterGO, GameObject targetMasterGO)
    {
      if (!NetworkClient.active)
      {
        Debug.LogError("Command function CmdAddBet called on server.");
        return;
      }

      // A host is both client and server, so the command runs locally with nothing sent.
      if (isServer)
      {
        CmdAddBet(amount, ownerMasterGO, targetMasterGO);
        return;
      }

      // The message is two header shorts, the command id, this object's netId, then the arguments
      // in the order InvokeCmdCmdAddBet reads them.
      NetworkWriter networkWriter = new NetworkWriter();
      networkWriter.Write((short)0);
      networkWriter.Write((short)5);
      networkWriter.WritePackedUInt32((uint)kCmdCmdAddBet);
      networkWriter.Write(GetComponent<NetworkIdentity>().netId);
      networkWriter.WritePackedUInt32(amount);
      networkWriter.Write(ownerMasterGO);
      networkWriter.Write(targetMasterGO);
      SendCommandInternal(networkWriter, 0, "CmdAddBet");
    }

    #region Networking

    // dont use
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
      // Adds no state of its own and simply defers to the base class.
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
    /// Set in the static constructor; used both to register the handler and to tag outgoing
    /// CmdAddBet messages.
    /// </summary>
    private static int kCmdCmdAddBet;
  }
}
