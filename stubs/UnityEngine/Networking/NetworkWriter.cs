// Stand-in for UNet's NetworkWriter (UnityEngine.Networking): really serializes into a byte buffer.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public NetworkWriter()
        {
            m_Writer = new BinaryWriter(m_Stream);
        }

        public byte[] ToArray() => m_Stream.ToArray();

        public void StartMessage(short msgType)
        {
            m_Stream.SetLength(0);
            Write((short)0);
            Write(msgType);
        }

        // Writes the payload size (everything after the 4-byte header) into the header's first two bytes.
        public void FinishMessage()
        {
            long end = m_Stream.Position;
            m_Stream.Position = 0;
            m_Writer.Write((ushort)(m_Stream.Length - 4));
            m_Stream.Position = end;
        }

        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                m_Writer.Write((byte)(value | 0x80));
                value >>= 7;
            }
            m_Writer.Write((byte)value);
        }

        public void Write(byte value) => m_Writer.Write(value);
        public void Write(short value) => m_Writer.Write(value);
        public void Write(ushort value) => m_Writer.Write(value);
        public void Write(int value) => m_Writer.Write(value);
        public void Write(uint value) => m_Writer.Write(value);
        public void Write(long value) => m_Writer.Write(value);
        public void Write(ulong value) => m_Writer.Write(value);
        public void Write(float value) => m_Writer.Write(value);
        public void Write(double value) => m_Writer.Write(value);
        public void Write(bool value) => m_Writer.Write(value);
        /// <summary>
        /// Strings go out in BinaryWriter's form, a 7-bit-encoded length before the UTF-8 bytes.
        /// UNet writes a two-byte byte count instead, so these bytes match only this stub's reader
        /// and not UNet's wire layout.
        /// </summary>
        public void Write(string value) => m_Writer.Write(value ?? "");

        public void Write(Vector2 value)
        {
            Write(value.x);
            Write(value.y);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Color value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);

        // A GameObject travels as its net id; null, or an object with no NetworkIdentity, travels as 0.
        public void Write(GameObject value)
        {
            NetworkIdentity identity = value != null ? value.GetComponent<NetworkIdentity>() : null;
            if (value != null && identity == null)
            {
                Debug.LogWarning("NetworkWriter " + value.name + " has no NetworkIdentity");
            }
            Write(identity != null ? identity.netId : default);
        }
    }
}
