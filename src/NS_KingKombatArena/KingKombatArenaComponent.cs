/*
 * Per-character glue for the arena game mode. It caches the shop, betting and trait handlers on
 * the same object so their windows can be checked or closed together. It also lets the controlling
 * player ask for a skip from the waiting area, and forces a stats recalculation about once per
 * second. A skip request runs from CallCmdRequestSkip, either directly on a host or as a command
 * message, through InvokeCmdCmdRequestSkip to CmdRequestSkip on the server. The server records
 * each master at most once and announces the running count to everyone.
 */
using NS_KingModUtilities;
using NS_KingModUtilities.Components.Skills;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
  public class KingKombatArenaComponent : CharacterModComponent
  {
    /// <summary>
    /// Registers InvokeCmdCmdRequestSkip under kCmdCmdRequestSkip before any CmdRequestSkip message
    /// can arrive.
    /// </summary>
    static KingKombatArenaComponent()
    {
      KingKombatArenaComponent.kCmdCmdRequestSkip = 959379010;
      NetworkBehaviour.RegisterCommandDelegate(typeof(KingKombatArenaComponent), KingKombatArenaComponent.kCmdCmdRequestSkip, new NetworkBehaviour.CmdDelegate(KingKombatArenaComponent.InvokeCmdCmdRequestSkip));
      NetworkCRC.RegisterBehaviour("KingKombatArenaComponent", 0);
    }

    /// <summary>
    /// Filled in Awake from components on the same object; HasUIOpen and
    /// CloseAllUIButTraitSelection use all three handlers.
    /// </summary>
    public LobbyShopHandler m_lobbyShopHandler;

    public BettingHandler m_bettingHandler;

    public TraitHandler m_traitHandler;

    /// <summary>
    /// Countdown in seconds; it starts at zero so the first active update recalculates at once.
    /// </summary>
    private float m_forcedRecalculationTimer = 0f;

    protected override void Awake()
    {
      base.Awake();
      m_lobbyShopHandler = GetComponent<LobbyShopHandler>();
      m_bettingHandler = GetComponent<BettingHandler>();
      m_traitHandler = GetComponent<TraitHandler>();
    }

    protected override void InternalUpdate()
    {
      base.InternalUpdate();
      // While the mode is inactive, there is no skip input or recalculation, and the timer does
      // not run down.
      if (!KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE)
      {
        return;
      }
      if (hasAuthority)
      {
        if (KingKombatArenaMainPlugin.IsInWaitingArea(gameObject) && GetPlayerInput().GetButtonDown(6))
        {
          // Sends the master's object rather than the body's, so each request counts per master.
          CallCmdRequestSkip(GetCharacterBody().master.gameObject);
        }
      }
      // Runs on every instance, not only the authoritative one. For example, the timer is reset to
      // 1.0 here and at 60 fps loses about 0.0167 per frame, coming due again after roughly 60
      // frames.
      if (m_forcedRecalculationTimer <= 0f)
      {
        m_forcedRecalculationTimer = 1.0f;
        GetCharacterBody().RecalculateStats();
      }
      m_forcedRecalculationTimer -= Time.deltaTime;
    }

    public bool HasUIOpen()
    {
      // BettingHandler calls this to refuse opening its window while any of these three windows is
      // open.
      return m_lobbyShopHandler.GetIsShopOpen() || m_bettingHandler.GetIsBettingWindowOpen() || m_traitHandler.IsTraitSelectionOpen();
    }

    /// <summary>
    /// Trait selection is left as it is.
    /// </summary>
    public void CloseAllUIButTraitSelection()
    {
      m_lobbyShopHandler.SetIsOpenShop(false);
      m_bettingHandler.SetIsBettingWindowOpen(false);
    }

    private void OnGUI()
    {
    }

    [Command]
    public void CmdRequestSkip(GameObject _characterMasterGO)
    {
      IState currentKombatArenaState = KingKombatArenaMainPlugin.AccessCurrentKombatArenaInstance().GetKombatArenaStateMachine().GetCurrentState();
      // The current state is cast to KombatArenaBaseState, and a state that disallows skips ends
      // the request silently.
      if (!(currentKombatArenaState as KombatArenaBaseState).CanRequestSkip())
      {
        return;
      }
      if (NetworkedGameModeManager.instance != null)
      {
        // Held by ref, so AddSkipRequest changes the manager's own field.
        ref NetworkedGameModeData data = ref NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
        // A repeated request from the same master is ignored with no message.
        if (!data.HasRequestedSkip(_characterMasterGO))
        {
          string msgFormat = "{0} has requested to {1} [{2}/{3}]";
          data.AddSkipRequest(new()
          {
            characterMasterGO = _characterMasterGO
          });
          CharacterMaster characterMaster = _characterMasterGO.GetComponent<CharacterMaster>();
          // The count is read after adding, so a third request with four living humans prints
          // [3/4].
          MainPlugin.SendChatMessageToAll(string.Format(msgFormat, MainPlugin.GetBestMasterName(characterMaster), Util.GenerateColoredString("Skip", ColorCatalog.GetColor(ColorCatalog.ColorIndex.Equipment)), data.GetSkipRequestCount().ToString("n0"), NetworkedGameModeManager.instance.m_currentNetworkedGameModeData.GetNumberOfAliveHumans().ToString("n0")));
        }
      }
    }

    /// <summary>
    /// Unpacks the single GameObject written by CallCmdRequestSkip.
    /// </summary>
    protected static void InvokeCmdCmdRequestSkip(NetworkBehaviour obj, NetworkReader reader)
    {
      if (!NetworkServer.active)
      {
        Debug.LogError("Command CmdRequestSkip called on client.");
        return;
      }
      ((KingKombatArenaComponent)obj).CmdRequestSkip(reader.ReadGameObject());
    }
    public void CallCmdRequestSkip(GameObject _characterMasterGO)
    {
      if (!NetworkClient.active)
      {
        Debug.LogError("Command function CmdRequestSkip called on server.");
        return;
      }

      // On a host the request runs locally with nothing sent.
      if (isServer)
      {
        CmdRequestSkip(_characterMasterGO);
        return;
      }

      // Same layout as other commands: header shorts, command id, this netId, then the master
      // object.
      NetworkWriter networkWriter = new NetworkWriter();
      networkWriter.Write((short)0);
      networkWriter.Write((short)5);
      networkWriter.WritePackedUInt32((uint)kCmdCmdRequestSkip);
      networkWriter.Write(GetComponent<NetworkIdentity>().netId);
      networkWriter.Write(_characterMasterGO);
      SendCommandInternal(networkWriter, 0, "CmdRequestSkip");
    }

    /// <summary>
    /// Set in the static constructor; tags outgoing CmdRequestSkip messages and keys their handler.
    /// </summary>
    private static int kCmdCmdRequestSkip;
  }
}
