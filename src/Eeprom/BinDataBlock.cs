/*
 * Holds one block read from a .bin image: a start address, a byte count and the matching byte
 * array, with an optional target memory space. The constructor rejects a negative address or
 * count, a null array, or an array whose length differs from the count; a zero count with an empty
 * array is accepted.
 */
using System;
using System.Collections.Generic;

namespace DORRAVEL.Comms.Eeprom
{
    /// <summary>
    /// Represents a block of raw data from a .bin file
    /// </summary>
    internal class BinDataBlock : DataBlock, IBlockWithData
    {
        private readonly byte[] data;

        public BinDataBlock(MemorySpace? memorySpace, int address, int count, byte[] data)
        {
            if (address < 0)
            {
                throw new ArgumentOutOfRangeException("address", "Block address must be greater than or equal to zero");
            }
            StartAddress = address;

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Data length must be greater than zero");
            }
            DataLength = count;

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (count != data.Length)
            {
                throw new ArgumentException("Data array length is not consistent with the block count", "data");
            }
            // The caller's array is kept as is, so RawData and Data expose that same array.
            this.data = data;

            TargetMemorySpace = memorySpace;
        }

        public override int DataLength { get; }

        public override int StartAddress { get; }

        public override MemorySpace? TargetMemorySpace { get; }

        /// <summary>
        /// Gets the data without copying it. Do not modify the data.
        /// </summary>
        internal IReadOnlyList<byte> RawData => data;

        public IEnumerable<byte> Data => data;

        protected override void WriteByteDataToBufferImpl(byte[] buffer)
        {
            // This fits because the count equals the array length and the base class sizes the
            // buffer to at least DataLength.
            data.CopyTo(buffer, 0);
        }
    }
}
