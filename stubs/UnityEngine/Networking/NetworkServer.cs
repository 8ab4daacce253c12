// Stand-in for UNet's NetworkServer, NetworkClient, ClientScene and NetworkCRC (UnityEngine.Networking), and the
// switch that hosts a run in this process (server and local client at once).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class NetworkServer
    {
        private static uint s_NextNetId;

        public static bool active { get; internal set; }

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        public static void Spawn(GameObject obj) => SpawnObject(obj, false);

        // The host's own connection makes the object its local player.
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            // playerControllerId is ignored in this stub, whereas UNet keeps it as the id of the
            // player controller it adds to the connection.
            return SpawnObject(player, conn != null && conn == ClientScene.readyConnection);
        }

        private static bool SpawnObject(GameObject obj, bool localPlayer)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return false;
            }
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity.");
                return false;
            }
            NetworkInstanceId netId = identity.netId;
            if (!objects.TryGetValue(netId, out NetworkIdentity registered) || registered != identity)
            {
                netId = new NetworkInstanceId(++s_NextNetId);
                objects[netId] = identity;
            }
            identity.OnSpawn(netId, localPlayer);
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity != null)
            {
                objects.Remove(identity.netId);
            }
            // This stub only unregisters the object and destroys it in this process, whereas
            // UNet's NetworkServer.Destroy also sends a message telling each client to destroy its
            // copy.
            Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out NetworkIdentity identity) && identity != null ? identity.gameObject : null;
        }
    }

    public class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    public class ClientScene
    {
        private static readonly Dictionary<NetworkHash128, GameObject> s_Prefabs = new Dictionary<NetworkHash128, GameObject>();

        public static NetworkConnection readyConnection { get; internal set; }

        public static void RegisterPrefab(GameObject prefab)
        {
            NetworkIdentity identity = prefab.GetComponent<NetworkIdentity>();
            if (identity == null || !identity.assetId.IsValid())
            {
                Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component with a valid assetId");
                return;
            }
            s_Prefabs[identity.assetId] = prefab;
        }

        // The host's client shares the server's objects.
        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkClient.active ? NetworkServer.FindLocalObject(netId) : null;
    }

    public class NetworkCRC
    {
        private static readonly Dictionary<string, int> s_Scripts = new Dictionary<string, int>();

        public static void RegisterBehaviour(string name, int channel)
        {
            s_Scripts[name] = channel;
        }
    }
}

namespace StandIn
{
    public static class NetworkHost
    {
        public static void StartHost()
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            ClientScene.readyConnection = new NetworkConnection();
        }

        public static void StopHost()
        {
            NetworkServer.active = false;
            NetworkClient.active = false;
            ClientScene.readyConnection = null;
            NetworkServer.objects.Clear();
            NetworkBehaviour.DeliverPendingRpcs();
        }
    }
}
