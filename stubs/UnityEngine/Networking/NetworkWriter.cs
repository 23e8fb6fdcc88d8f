// Stand-in of the Unity engine: UnityEngine.Networking.NetworkWriter (real: writes little-endian binary into a
// growing buffer — Int32, packed UInt32 and length-prefixed UTF-8 strings, as UNet lays them out).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        internal const int MaxStringLength = 1024 * 32;

        private byte[] m_Buffer = new byte[64];
        private int m_Position;

        public NetworkWriter()
        {
        }

        internal int Position { get { return m_Position; } }

        internal byte[] ToArray()
        {
            byte[] copy = new byte[m_Position];
            Array.Copy(m_Buffer, copy, m_Position);
            return copy;
        }

        public void Write(int value)
        {
            WriteByte((byte)value);
            WriteByte((byte)(value >> 8));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 24));
        }

        // A string is its UTF-8 byte count as an unsigned 16-bit number, then the bytes; null is written as "".
        public void Write(string value)
        {
            if (value == null)
            {
                WriteUInt16(0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length >= MaxStringLength)
                throw new IndexOutOfRangeException("Serialize(string) too long: " + bytes.Length);
            WriteUInt16((ushort)bytes.Length);
            WriteBytes(bytes, bytes.Length);
        }

        // Small values take fewer bytes: up to 240 in one byte, up to 2287 in two, up to 67823 in three, then a
        // marker byte followed by three or four little-endian bytes.
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                WriteByte((byte)value);
            }
            else if (value <= 2287)
            {
                WriteByte((byte)((value - 240) / 256 + 241));
                WriteByte((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                WriteByte(249);
                WriteByte((byte)((value - 2288) / 256));
                WriteByte((byte)((value - 2288) % 256));
            }
            else if (value <= 16777215)
            {
                WriteByte(250);
                WriteByte((byte)value);
                WriteByte((byte)(value >> 8));
                WriteByte((byte)(value >> 16));
            }
            else
            {
                WriteByte(251);
                WriteByte((byte)value);
                WriteByte((byte)(value >> 8));
                WriteByte((byte)(value >> 16));
                WriteByte((byte)(value >> 24));
            }
        }

        private void WriteUInt16(ushort value)
        {
            WriteByte((byte)value);
            WriteByte((byte)(value >> 8));
        }

        private void WriteBytes(byte[] bytes, int count)
        {
            Grow(count);
            Array.Copy(bytes, 0, m_Buffer, m_Position, count);
            m_Position += count;
        }

        private void WriteByte(byte value)
        {
            Grow(1);
            m_Buffer[m_Position++] = value;
        }

        private void Grow(int extra)
        {
            if (m_Position + extra <= m_Buffer.Length) return;
            int size = m_Buffer.Length * 2;
            while (size < m_Position + extra) size *= 2;
            Array.Resize(ref m_Buffer, size);
        }
    }
}
