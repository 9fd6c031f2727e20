using System.Collections.Generic;
using System.Linq;

namespace DORRAVEL.Comms.Eeprom
{
    /// <summary>
    /// Represents a binary EEPROM file
    /// </summary>
    public abstract class EepromFile
    {
        protected EepromFile(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Gets the number of bytes in this file
        /// </summary>
        public int ImageByteCount => Blocks.Sum(b => b.DataLength);

        public string FileName { get; }

        public abstract IReadOnlyList<DataBlock> Blocks { get; }

        /// <summary>
        /// Gets the detected file system name.
        /// </summary>
        public abstract string FileSystemName { get; }

        /// <summary>
        /// Gets a description of the file.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// The entry point for the APPLICATION, as indicated by the P memory block.
        /// Null if no P memory content is present in the file.
        /// </summary>
        public int? ApplicationEntryPoint =>
            Blocks.FirstOrDefault(b => b.TargetMemorySpace == MemorySpace.P)?.StartAddress;

        public abstract IEnumerable<KeyValuePair<string, string>> AllMetadata { get; }
    }
}
