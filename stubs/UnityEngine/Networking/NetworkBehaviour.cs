// Stand-in for UNet's NetworkBehaviour and its attributes (UnityEngine.Networking): commands and RPCs are
// delivered inside the one host process by reading back the written message and calling the registered delegate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        private const short RpcMsgType = 2;
        private const short CommandMsgType = 5;

        private static readonly Dictionary<int, (short msgType, Type invokeClass, CmdDelegate func)> s_Invokers = new Dictionary<int, (short, Type, CmdDelegate)>();

        private NetworkIdentity identity => GetComponent<NetworkIdentity>();

        public bool isServer => identity is NetworkIdentity id && id.isServer;
        public bool isClient => identity is NetworkIdentity id && id.isClient;
        public bool hasAuthority => identity is NetworkIdentity id && id.hasAuthority;
        public bool isLocalPlayer => identity is NetworkIdentity id && id.isLocalPlayer;
        public NetworkInstanceId netId => identity is NetworkIdentity id ? id.netId : default;

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(CommandMsgType, invokeClass, cmdHash, func);

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(RpcMsgType, invokeClass, cmdHash, func);

        private static void Register(short msgType, Type invokeClass, int hash, CmdDelegate func)
        {
            if (!s_Invokers.ContainsKey(hash))
            {
                s_Invokers[hash] = (msgType, invokeClass, func);
            }
        }

        /// <summary>
        /// Unlike UNet, which also refuses a command from an object that is neither the local
        /// player nor has authority, and sends it on channelId, this stub checks only that a client
        /// is running, ignores channelId and runs the command handler at once, inside this call.
        /// </summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Send command attempted with no client running: " + cmdName);
                return;
            }
            Deliver(writer, CommandMsgType);
        }

        /// <summary>
        /// channelId is ignored. The RPC runs only if DeliverPendingRpcs is later called while the
        /// local client is still active, and it reaches the host's own client alone.
        /// </summary>
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object: " + rpcName);
                return;
            }
            if (NetworkClient.active)
            {
                s_PendingRpcs.Add(writer);
            }
        }

        // As on a real host, an RPC reaches the host's own client through its local connection's queue,
        // handled in the next frame's network update, not inside the sender's call.
        private static readonly List<NetworkWriter> s_PendingRpcs = new List<NetworkWriter>();

        internal static void DeliverPendingRpcs()
        {
            NetworkWriter[] pending = s_PendingRpcs.ToArray();
            s_PendingRpcs.Clear();
            foreach (NetworkWriter writer in pending)
            {
                if (NetworkClient.active)
                    Deliver(writer, RpcMsgType);
            }
        }

        // Reads the message back: header (size, type), packed hash, target net id, then hands the rest to the delegate.
        private static void Deliver(NetworkWriter writer, short expectedMsgType)
        {
            writer.FinishMessage();
            NetworkReader reader = new NetworkReader(writer);
            reader.ReadUInt16();
            short msgType = reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkInstanceId netId = reader.ReadNetworkId();
            if (msgType != expectedMsgType || !s_Invokers.TryGetValue(hash, out var invoker) || invoker.msgType != msgType)
            {
                Debug.LogError("Unknown network message type " + msgType + " hash " + hash);
                return;
            }
            GameObject target = NetworkServer.FindLocalObject(netId);
            NetworkBehaviour behaviour = target == null ? null : Array.Find(target.GetComponents<NetworkBehaviour>(), b => invoker.invokeClass.IsInstanceOfType(b));
            if (behaviour == null)
            {
                Debug.LogWarning("Did not find target for message hash " + hash + " on netId " + netId);
                return;
            }
            invoker.func(behaviour, reader);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute
    {
    }
}
