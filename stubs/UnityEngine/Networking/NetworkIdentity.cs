// Stand-in for UNet's NetworkIdentity, NetworkInstanceId, NetworkHash128 and NetworkConnection (UnityEngine.Networking).
using System;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        private NetworkHash128 m_AssetId;
        private bool m_IsLocalPlayer;

        public NetworkInstanceId netId { get; private set; }
        public NetworkHash128 assetId => m_AssetId;

        // Spawned on this process's server: NetworkServer.Spawn gave it the id it is registered under.
        private bool isSpawned => NetworkServer.objects.TryGetValue(netId, out NetworkIdentity registered) && registered == this;

        public bool isServer => NetworkServer.active && isSpawned;
        public bool isClient => NetworkClient.active && isSpawned;
        // An object with local-player authority is driven by the client it was handed to
        // (AssignClientAuthority); any other object is the server's, and the host is the server.
        public bool localPlayerAuthority;
        public NetworkConnection clientAuthorityOwner { get; private set; }
        public bool hasAuthority => localPlayerAuthority ? isClient && clientAuthorityOwner == ClientScene.readyConnection : isServer;

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            clientAuthorityOwner = conn;
            return true;
        }
        public bool isLocalPlayer => m_IsLocalPlayer && isClient;

        // For prefab cloning (R2API's PrefabAPI) in this assembly: gives a runtime prefab its own asset id.
        internal void SetDynamicAssetId(NetworkHash128 newAssetId)
        {
            m_AssetId = newAssetId;
        }

        internal void OnSpawn(NetworkInstanceId id, bool localPlayer)
        {
            m_IsLocalPlayer = localPlayer || (m_IsLocalPlayer && id == netId);
            netId = id;
        }
    }

    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public bool IsEmpty() => Value == 0;

        public bool Equals(NetworkInstanceId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId other && Equals(other);
        public override int GetHashCode() => (int)Value;
        public override string ToString() => Value.ToString();

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
    }

    [Serializable]
    public struct NetworkHash128
    {
        private ulong m_High;
        private ulong m_Low;

        public bool IsValid() => (m_High | m_Low) != 0;

        // Up to 32 hex digits, most significant first.
        public static NetworkHash128 Parse(string text)
        {
            text = text.PadLeft(32, '0');
            return new NetworkHash128 { m_High = Convert.ToUInt64(text.Substring(0, 16), 16), m_Low = Convert.ToUInt64(text.Substring(16, 16), 16) };
        }

        public override string ToString() => m_High.ToString("x16") + m_Low.ToString("x16");
    }

    public class NetworkConnection
    {
    }
}
