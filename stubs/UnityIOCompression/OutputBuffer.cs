// Stand-in for Unity.IO.Compression's OutputBuffer and DeflateInput: the bit/byte writer and the input window that its CopyEncoder uses.
using System;

namespace Unity.IO.Compression
{
    public class OutputBuffer
    {
        byte[] m_Buffer;
        int m_Pos;
        uint m_BitBuf;
        int m_BitCount;

        public void UpdateBuffer(byte[] output) { m_Buffer = output; m_Pos = 0; }
        public int BytesWritten => m_Pos;
        public int FreeBytes => m_Buffer.Length - m_Pos;
        public int BitsInBuffer => m_BitCount;

        // DEFLATE order: the low bits of `bits` go out first, packed from each byte's least significant bit.
        public void WriteBits(int n, uint bits)
        {
            m_BitBuf |= (bits & (n >= 32 ? uint.MaxValue : (1u << n) - 1)) << m_BitCount;
            m_BitCount += n;
            while (m_BitCount >= 8) { m_Buffer[m_Pos++] = (byte)m_BitBuf; m_BitBuf >>= 8; m_BitCount -= 8; }
        }

        public void FlushBits()
        {
            if (m_BitCount > 0) m_Buffer[m_Pos++] = (byte)m_BitBuf;
            m_BitBuf = 0;
            m_BitCount = 0;
        }

        public void WriteUInt16(ushort value)
        {
            m_Buffer[m_Pos++] = (byte)value;
            m_Buffer[m_Pos++] = (byte)(value >> 8);
        }

        public void WriteBytes(byte[] byteArray, int offset, int count)
        {
            if (m_BitCount == 0) { Array.Copy(byteArray, offset, m_Buffer, m_Pos, count); m_Pos += count; }
            else for (int i = 0; i < count; i++) WriteBits(8, byteArray[offset + i]);
        }
    }

    public class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int StartIndex { get; set; }
        public int Count { get; set; }

        public void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }
}
