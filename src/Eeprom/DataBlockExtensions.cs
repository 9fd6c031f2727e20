using System.Collections.Generic;

namespace DORRAVEL.Comms.Eeprom
{
    public static class DataBlockExtensions
    {
        /// <summary>
        /// Writes from index 0 and throws if the buffer is shorter than the data.
        /// </summary>
        public static void CopyTo(this IBlockWithData block, byte[] buffer)
        {
            int i = 0;
            foreach (var b in block.Data)
            {
                buffer[i] = b;
                ++i;
            }
        }
    }

    /// <summary>
    /// A data block with a directly accessible data representation
    /// </summary>
    public interface IBlockWithData
    {
        IEnumerable<byte> Data { get; }
    }
}
