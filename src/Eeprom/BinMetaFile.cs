using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DORRAVEL.Comms.Eeprom
{
    /// <summary>
    /// Represents a collection of one or more .bin files
    /// </summary>
    internal class BinMetaFile : EepromFile
    {
        private readonly IReadOnlyCollection<EepromFile> content;

        /// <summary>
        /// content.First() throws if the collection is empty; BinFile checks for that before
        /// calling this.
        /// </summary>
        internal BinMetaFile(IReadOnlyCollection<EepromFile> content)
            : base(content.First().FileName)
        {
            this.content = content;

            // Blocks are joined in the order of the content, and that order follows the stream
            // enumeration.
            Blocks = content.SelectMany(f => f.Blocks).ToList();
            // Distinct removes duplicate key/value pairs across files; it is evaluated lazily each
            // time it is enumerated.
            AllMetadata = content.SelectMany(f => f.AllMetadata).Distinct();
        }

        public override IReadOnlyList<DataBlock> Blocks { get; }

        /// <summary>
        /// Only the first file is consulted, so any later files do not affect these values.
        /// </summary>
        public override string FileSystemName => content.First().FileSystemName;

        public override string Description => content.First().Description;

        public override IEnumerable<KeyValuePair<string, string>> AllMetadata { get; }

        /// <summary>
        /// Example: "dir/app.pmem.BIN" gives prefix "app" and suffix ".bin", so that its siblings
        /// app.xmem.bin etc. match.
        /// </summary>
        private static (string prefix, string suffix) GetStreamNameParts(string referenceStreamName)
        {
            if (referenceStreamName == null)
            {
                throw new ArgumentNullException(nameof(referenceStreamName));
            }

            var suffix = Path.GetExtension(referenceStreamName).ToLowerInvariant();
            var prefix = Path.GetFileNameWithoutExtension(referenceStreamName);

            // The extension check ignores case, but the returned suffix is lowercase.
            if (suffix != ".bin")
            {
                throw new ArgumentException("File name does not have the \".bin\" extension");
            }

            // Remove memory space extension (if found)
            var memorySpaceExtension = Path.GetExtension(prefix).ToLowerInvariant();

            if (memorySpaceExtension.EndsWith("mem"))
            {
                prefix = Path.GetFileNameWithoutExtension(prefix);
            }

            return (prefix, suffix);
        }

        public static IStreamProvider GetFileStreamProvider()
        {
            return new FileStreamProvider();
        }

        public static IStreamProvider GetManifestStreamProvider(Assembly manifestAssembly)
        {
            return new ManifestStreamProvider(manifestAssembly);
        }

        public static IStreamProvider GetManifestStreamProvider(Type manifestAssemblyMember)
        {
            return new ManifestStreamProvider(manifestAssemblyMember.GetTypeInfo().Assembly);
        }

        private class FileStreamProvider : IStreamProvider
        {
            public IEnumerable<string> GetRelatedStreamNames(string referenceStreamName)
            {
                var directory = Path.GetDirectoryName(referenceStreamName);

                // A bare file name has no directory part: it names a file in the current directory.
                if (directory == string.Empty)
                {
                    directory = ".";
                }

                var (prefix, suffix) = GetStreamNameParts(referenceStreamName);

                // The search pattern prefix*suffix also matches unrelated files such as "apple.bin",
                // so only names with the reference's own prefix are kept, in ordinal name order so
                // that the reference file comes first on every file system.
                return Directory.EnumerateFiles(directory, prefix + "*" + suffix, new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive })
                    .Where(name => GetStreamNameParts(name).prefix == prefix)
                    .OrderBy(name => name, StringComparer.Ordinal);
            }

            public Stream GetStream(string streamName)
            {
                return File.OpenRead(streamName);
            }
        }

        private class ManifestStreamProvider : IStreamProvider
        {
            private readonly Assembly manifestAssembly;

            public ManifestStreamProvider(Assembly manifestAssembly)
            {
                this.manifestAssembly = manifestAssembly;
            }

            public IEnumerable<string> GetRelatedStreamNames(string referenceStreamName)
            {
                var (prefix, suffix) = GetStreamNameParts(referenceStreamName);

                // Resource names usually carry a namespace prefix, so the reference name must
                // include that namespace to match anything. The listing follows the order in which
                // the resources were embedded, so names are given in ordinal order here too.
                return manifestAssembly.GetManifestResourceNames()
                    .Where(name => name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                    .Where(name => GetStreamNameParts(name).prefix == prefix)
                    .OrderBy(name => name, StringComparer.Ordinal);
            }

            public Stream GetStream(string streamName)
            {
                // Returns null if the name is not found; callers pass names taken from the
                // manifest listing.
                return manifestAssembly.GetManifestResourceStream(streamName);
            }
        }
    }
}
