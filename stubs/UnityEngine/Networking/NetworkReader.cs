// Stand-in for UNet's NetworkReader (UnityEngine.Networking): reads back what a NetworkWriter wrote.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private readonly BinaryReader m_Reader;

        public NetworkReader(byte[] buffer)
        {
            m_Reader = new BinaryReader(new MemoryStream(buffer));
        }

        public NetworkReader(NetworkWriter writer) : this(writer.ToArray())
        {
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = m_Reader.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if (b < 0x80)
                {
                    return value;
                }
            }
        }

        public byte ReadByte() => m_Reader.ReadByte();
        public short ReadInt16() => m_Reader.ReadInt16();
        public ushort ReadUInt16() => m_Reader.ReadUInt16();
        public int ReadInt32() => m_Reader.ReadInt32();
        public uint ReadUInt32() => m_Reader.ReadUInt32();
        public long ReadInt64() => m_Reader.ReadInt64();
        public ulong ReadUInt64() => m_Reader.ReadUInt64();
        public float ReadSingle() => m_Reader.ReadSingle();
        public double ReadDouble() => m_Reader.ReadDouble();
        public bool ReadBoolean() => m_Reader.ReadBoolean();
        public string ReadString() => m_Reader.ReadString();

        public Vector2 ReadVector2() => new Vector2(ReadSingle(), ReadSingle());
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color ReadColor() => new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        // Looks the object up among the spawned objects by the net id that was written.
        public GameObject ReadGameObject()
        {
            NetworkInstanceId netId = ReadNetworkId();
            // UNet's reader looks in the server's table when a server is active. This stub always
            // asks ClientScene, so the result is null whenever no client is active.
            return netId.IsEmpty() ? null : ClientScene.FindLocalObject(netId);
        }
    }
}
