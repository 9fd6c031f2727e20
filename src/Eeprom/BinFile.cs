/*
 * Loads EEPROM images from .bin files on disk or from embedded resources. A stream provider
 * expands a reference name into its related streams, and each stream is read concurrently into a
 * list of address-and-count blocks. Each stream's memory space is inferred from a second extension
 * in its name, and all of them are merged into one meta file. Each BinFile also reports a file
 * system name from version bytes in its first block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace DORRAVEL.Comms.Eeprom
{
    /// <summary>
    /// Represents an image of the EEPROM contents loaded from a .bin file
    /// </summary>
    public class BinFile : EepromFile
    {
        /// <summary>
        /// These are the byte offsets and values within the first block that FileSystemName tests.
        /// </summary>
        private const int FsVersionOffset5900 = 6;
        private const int FsVersionOffset7100 = 8;
        private const int FsMajorVersionValue5900 = 1;
        private const int FsMajorVersionValue7100 = 2;

        private const int BootLoaderAddrSignature7100 = 0x5a;

        public static Task<EepromFile> ReadFileAsync(string fileName)
        {
            return ReadRelatedStreamsAsync(fileName, BinMetaFile.GetFileStreamProvider());
        }

        public static Task<EepromFile> ReadManifestContentAsync(string manifestName, Assembly manifestAssembly)
        {
            return ReadRelatedStreamsAsync(manifestName, BinMetaFile.GetManifestStreamProvider(manifestAssembly));
        }

        public static Task<EepromFile> ReadManifestContentAsync(string manifestName, Type manifestAssemblyMember)
        {
            return ReadRelatedStreamsAsync(manifestName, BinMetaFile.GetManifestStreamProvider(manifestAssemblyMember));
        }

        private static async Task<IReadOnlyList<BinDataBlock>> ReadBlocks(Stream stream, MemorySpace? targetMemorySpace)
        {
            var blocks = new List<BinDataBlock>();

            // Each block begins with an 8-byte header, a 32-bit address and then a 32-bit count in
            // BitConverter's host byte order, followed by count data bytes. On a little-endian
            // machine, header 00 01 00 00 10 00 00 00 gives address 0x100 and 16 bytes.
            var intsBuffer = new byte[2 * sizeof(int)];

            // Reads headers until the position reaches the stream length, so the stream must
            // support Position and Length.
            while (stream.Position < stream.Length)
            {
                // Read block header
                if (await stream.ReadAsync(intsBuffer, 0, 2 * sizeof(int)) != 2 * sizeof(int))
                {
                    throw new InvalidOperationException("File was not of expected format");
                }

                var address = BitConverter.ToInt32(intsBuffer, 0);
                var count = BitConverter.ToInt32(intsBuffer, sizeof(int));

                // Read block data
                var blockData = new byte[count];

                if (await stream.ReadAsync(blockData, 0, count) != count)
                {
                    throw new InvalidOperationException("File was not of expected format");
                }

                blocks.Add(new BinDataBlock(targetMemorySpace, address, count, blockData));
            }

            return blocks;
        }

        private static async Task<EepromFile> ReadRelatedStreamsAsync(string referenceStreamName, IStreamProvider streamProvider)
        {
            // Results keep the order of the provider's names, so the first name becomes the meta
            // file's name and supplies its description.
            var results = await Task.WhenAll(streamProvider.GetRelatedStreamNames(referenceStreamName)
                .Select(async streamName =>
                {
                    using (Stream s = streamProvider.GetStream(streamName))
                    {
                        var space = InferMemorySpace(streamName);

                        return new BinFile(streamName, await ReadBlocks(s, space));
                    }
                }));

            if (results.Length == 0)
            {
                throw new ArgumentException("No files read");
            }

            return new BinMetaFile(results);
        }

        private readonly IReadOnlyList<BinDataBlock> blocks;

        private BinFile(string fileName, IReadOnlyList<BinDataBlock> blocks)
            : base(fileName)
        {
            this.blocks = blocks;
        }

        public override IEnumerable<KeyValuePair<string, string>> AllMetadata
        {
            get { yield break; }
        }

        public override string Description => FileName;

        /// <summary>
        /// Reads the first block, so it throws if the file has no blocks or the first block is 8
        /// bytes or shorter.
        /// </summary>
        public override string FileSystemName
        {
            get
            {
                var is5900 = blocks[0].RawData[FsVersionOffset5900] == FsMajorVersionValue5900;

                var fsMajorVersion7100 = blocks[0].RawData[FsVersionOffset7100];

                // Reports SK4FS only when byte 8 equals 2 and byte 6 is not 1; any other
                // combination gives Unknown.
                if (fsMajorVersion7100 == FsMajorVersionValue7100 && !is5900)
                {
                    return "SK4FS";
                }
                else
                {
                    return "Unknown";
                }
            }
        }

        public override IReadOnlyList<DataBlock> Blocks => blocks;

        internal static MemorySpace? InferMemorySpace(string fileName)
        {
            // Uses the extension left after dropping the last one, lower-cased: image.XMem.bin
            // gives .xmem and MemorySpace.X, while image.bin gives an empty string and null.
            var memorySpaceExtension = Path.GetExtension(Path.GetFileNameWithoutExtension(fileName)).ToLowerInvariant();

            switch (memorySpaceExtension)
            {
                case ".xmem":

                    return MemorySpace.X;

                case ".ymem":

                    return MemorySpace.Y;

                case ".pmem":

                    return MemorySpace.P;

                case ".xymem":

                    throw new NotSupportedException("XY memory is not supported");

                default:

                    // Any other name ending in mem, such as image.mem.bin, is rejected rather than
                    // treated as unspecified.
                    if (memorySpaceExtension.EndsWith("mem"))
                    {
                        throw new ArgumentException("File name specifies an unrecognised memory space");
                    }

                    return null;
            }
        }
    }
}
