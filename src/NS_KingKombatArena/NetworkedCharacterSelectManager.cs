/*
 * Keeps each client's copy of the game-mode-active flag in step with the server's. While the
 * server runs a multiplayer session, Update sends KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE to
 * clients by ClientRpc about once per DATA_SEND_INTERVAL. The static constructor registers
 * InvokeRpcRpcSendNetworkedGameModeActive under the RPC hash, so incoming messages reach that
 * method. It reads the boolean and passes it to RpcSendNetworkedGameModeActive, which stores it on
 * the client and refreshes the game mode menu only when the value changed. Start sets the instance
 * static and OnDestroy clears it.
 */
using HG;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
	public class NetworkedCharacterSelectManager : NetworkBehaviour
	{
		public static NetworkedCharacterSelectManager instance;

		private float m_dataSendTimer;

		private const float DATA_SEND_INTERVAL = 0.1f;

		static NetworkedCharacterSelectManager()
		{
			kRpcRpcSendNetworkedGameModeActive = -1940491499;
			NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkedCharacterSelectManager), kRpcRpcSendNetworkedGameModeActive, InvokeRpcRpcSendNetworkedGameModeActive);
			NetworkCRC.RegisterBehaviour("NetworkedCharacterSelectManager", 0);
		}

		private void Awake()
		{
		}

		private void Start()
		{
			MainPlugin.DebugWarning("NetworkedCharacterSelectManager::Start()");
			instance = this;
		}

		private void Update()
		{
			if (NetworkServer.active && RoR2Application.isInMultiPlayer)
			{
				// every so often, send data over
				if (m_dataSendTimer <= 0f)
				{
					// The timer is reset before sending, so exactly one send happens per interval,
					// and the countdown may pass below zero by up to one frame's deltaTime before
					// the next send.
					m_dataSendTimer = DATA_SEND_INTERVAL;

					// send gamemode active
					{
						CallRpcSendNetworkedGameModeActive(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE);
					}
				}
				else
				{
					m_dataSendTimer -= Time.deltaTime;
				}
			}
		}

		private void OnDestroy()
		{
			instance = null;
		}

		[ClientRpc]
		private void RpcSendNetworkedGameModeActive(bool value)
		{
			// A host is both server and client and already holds the server value, so the RPC is
			// ignored there and the menu is not refreshed needlessly.
			if(NetworkServer.active)
			{
				return;
			}

			if(KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE != value)
			{
				KingKombatArenaMainPlugin.s_GAME_MODE_ACTIVE = value;
				KingKombatArenaMainPlugin.s_gameModeMenuUI.RefreshUI();
			}
		}

		private void UNetVersion()
		{
		}

		protected static void InvokeRpcRpcSendNetworkedGameModeActive(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				UnityEngine.Debug.LogError("RPC RpcSendNetworkedGameModeActive called on server.");
			}
			else
			{
				((NetworkedCharacterSelectManager)obj).RpcSendNetworkedGameModeActive(reader.ReadBoolean());
			}
		}

		public void CallRpcSendNetworkedGameModeActive(bool value)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("RPC Function RpcSendNetworkedGameModeActive called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			// The two shorts form the message header, with 2 as the network message type for an
			// RPC. The hash, this object's netId and the boolean follow, and the boolean is the
			// only payload the invoke handler reads.
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSendNetworkedGameModeActive);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(value);
			// The RPC goes out on channel 0.
			SendRPCInternal(networkWriter, 0, "RpcSendNetworkedGameModeActive");
		}

		private static int kRpcRpcSendNetworkedGameModeActive;

		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			return false;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}
}
