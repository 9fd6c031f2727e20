namespace DORRAVEL.Comms.Eeprom
{
    /// <summary>
    /// An object containing EEPROM data to write to a hearing aid
    /// </summary>
    public abstract class DataBlock
    {
        /// <summary>
        /// The memory space at which to write
        /// </summary>
        public abstract MemorySpace? TargetMemorySpace { get; }

        /// <summary>
        /// The address at which to start writing the data
        /// </summary>
        public abstract int StartAddress { get; }

        /// <summary>
        /// The number of bytes to write
        /// </summary>
        public abstract int DataLength { get; }

        /// <summary>
        /// Writes the block data to the start of the specified buffer
        /// </summary>
        protected abstract void WriteByteDataToBufferImpl(byte[] buffer);

        /// <summary>
        /// Gets the EEPROM data to write as an array of bytes in address order.
        /// </summary>
        public byte[] GetByteData()
        {
            // Returns a new array each time, so the caller may change it freely.
            var newArray = new byte[DataLength];
            WriteByteDataToBufferImpl(newArray);
            return newArray;
        }

        /// <summary>
        /// Reuses the caller's buffer when it is big enough. Otherwise it replaces it through ref;
        /// the returned count says how many leading bytes are valid.
        /// </summary>
        public int WriteByteDataToBuffer(ref byte[] buffer)
        {
            if (buffer.Length < DataLength)
            {
                // Create new array
                buffer = new byte[DataLength];
            }

            WriteByteDataToBufferImpl(buffer);
            return DataLength;
        }

        public override string ToString()
        {
            return string.Format("{0}: 0x{1:X} + {2}", TargetMemorySpace, StartAddress, DataLength);
        }
    }
}
