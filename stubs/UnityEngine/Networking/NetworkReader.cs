// Stand-in of the Unity engine: UnityEngine.Networking.NetworkReader (real: reads back what NetworkWriter wrote;
// reading past the end throws).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private readonly byte[] m_Buffer;
        private int m_Position;

        public NetworkReader(byte[] buffer)
        {
            m_Buffer = buffer ?? new byte[0];
        }

        public int ReadInt32()
        {
            uint value = ReadByte();
            value |= (uint)ReadByte() << 8;
            value |= (uint)ReadByte() << 16;
            value |= (uint)ReadByte() << 24;
            return (int)value;
        }

        public string ReadString()
        {
            int count = ReadByte() | (ReadByte() << 8);
            if (count == 0) return string.Empty;
            if (count >= NetworkWriter.MaxStringLength)
                throw new IndexOutOfRangeException("ReadString() too long: " + count);
            if (m_Position + count > m_Buffer.Length)
                throw new IndexOutOfRangeException("ReadString() out of range: " + count);
            string value = Encoding.UTF8.GetString(m_Buffer, m_Position, count);
            m_Position += count;
            return value;
        }

        public uint ReadPackedUInt32()
        {
            byte a0 = ReadByte();
            if (a0 < 241) return a0;
            byte a1 = ReadByte();
            if (a0 <= 248) return 240 + 256 * (uint)(a0 - 241) + a1;
            byte a2 = ReadByte();
            if (a0 == 249) return 2288 + 256 * (uint)a1 + a2;
            if (a0 == 250) return a1 | ((uint)a2 << 8) | ((uint)ReadByte() << 16);
            if (a0 == 251) return a1 | ((uint)a2 << 8) | ((uint)ReadByte() << 16) | ((uint)ReadByte() << 24);
            throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
        }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }

        /// <summary>
        /// Private in this stub; UNet's NetworkReader exposes ReadByte publicly.
        /// </summary>
        private byte ReadByte()
        {
            if (m_Position >= m_Buffer.Length)
                throw new IndexOutOfRangeException("NetworkReader: read out of range: " + m_Buffer.Length);
            return m_Buffer[m_Position++];
        }
    }
}
