using System;

namespace Unity.IO.Compression
{

    internal class CopyEncoder
    {
        // This class is used to deflate the data in the stored block.
        // For Copy encoding 
        // First we need to create a block header (first 3 bits in the method GetBlock())
        // Then we need to make sure that nlen is the one's complement of the len
        // And finally we copy the data from a source buffer to an output buffer

        // The format of a copy (Also called "stored") block is
        // * each block starts with the Block header
        // * Pad to a byte boundary
        // * 2 bytes length, then 2 bytes with its one's complement
        // Hence to store any arbitrary set of bytes, we need 5 additional bytes

        public CopyEncoder()
        {
        }

        private const int PaddingSize = 5;
        private const int MaxUncompressedBlockSize = 65536;

        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int bytesToCopy = 0;

            if (input != null)
            {
                // Copy no more than fits after the five header bytes and any pending bits. For
                // example, 100 free bytes with 3 bits buffered allows 92.
                bytesToCopy = Math.Min(input.Count, (output.FreeBytes - PaddingSize - output.BitsInBuffer));

                // The cap of 65531 keeps the length within the 16-bit field written below.
                if (bytesToCopy >  MaxUncompressedBlockSize - 5) // Make sure we are not exceeding the maximum stored block size
                    bytesToCopy = MaxUncompressedBlockSize - 5;

            }

            if (isFinal)
                output.WriteBits(3, 0x01);  // Final block = 1, Stored block = 00
            else
                output.WriteBits(3, 0x00);  // Final block = 0, Stored block = 00

            // The stored length has to start on a byte boundary, so the 3 header bits are padded
            // out.
            output.FlushBits();  // Pad to byte boundary

            WriteLenNLen((UInt16)bytesToCopy, output);

            // With null input an empty stored block of length 0 is still written.
            if (input != null && bytesToCopy > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, bytesToCopy);

                input.ConsumeBytes(bytesToCopy);
            }
        }

        private void WriteLenNLen(UInt16 len, OutputBuffer output)
        {
            // Write the len
            output.WriteUInt16(len);

            // For example, len 0x0005 gives nlen 0xFFFA; a reader rejects the block if the two are
            // not complements.
            var complen = (UInt16)~len;

            // Write the one's complement of len
            output.WriteUInt16(complen);
        }
    }
}
