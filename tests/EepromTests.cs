/*
 * xUnit tests of BinFile loading EEPROM images from .bin files and embedded resources, of reading
 * a loaded block's bytes, of EepromContentComparer, and of MemorySpace's width and transfer mode.
 * xUnit builds a new instance for each test case, so the field initializer gives every case a
 * fresh temporary folder, and Dispose deletes it with all its files. WriteBin and FirstBlock build
 * single-record files in that folder; the tests then load them and check block order, addresses,
 * memory spaces and the exception raised for each kind of bad input.
 */
using DORRAVEL.Comms.Eeprom;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DORRAVEL.Comms.Tests
{
    /// <summary>
    /// Loading EEPROM images from .bin files and resources, inspecting them and comparing them.
    /// Each test writes its .bin files into a folder of its own; the bare-name test also copies one,
    /// under that folder's unique name, into the current directory for the time it runs.
    /// </summary>
    public class EepromTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder under the system temp path.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            // The recursive delete also removes every .bin file the test wrote.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Writes a .bin file of one record: 4-byte little-endian address and count, then the data.
        /// </summary>
        private string WriteBin(string name, int address, params byte[] data)
        {
            var path = Path.Combine(folder, name);
            // BitConverter writes in the machine's byte order. For example, address 0x200 with
            // data 1, 2, 3, 4 gives 00 02 00 00 04 00 00 00 01 02 03 04 on a little-endian
            // machine.
            File.WriteAllBytes(path, BitConverter.GetBytes(address).Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray());
            return path;
        }

        /// <summary>
        /// A 12-byte first block with the given file-system major versions at offsets 6 and 8.
        /// </summary>
        private static byte[] FirstBlock(byte at6, byte at8)
        {
            var data = new byte[12];
            data[6] = at6;
            data[8] = at8;
            return data;
        }

        /// <summary>
        /// Only major versions 0 at offset 6 and 2 at offset 8 give "SK4FS"; changing either one
        /// gives "Unknown".
        /// </summary>
        [Theory]
        [InlineData(0, 2, "SK4FS")]
        [InlineData(1, 2, "Unknown")]
        [InlineData(0, 1, "Unknown")]
        public async Task ReadFileAsync_ReadsTheFileWithItsMemorySpaceSiblings(byte at6, byte at8, string fileSystemName)
        {
            var app = WriteBin("app.bin", 0, FirstBlock(at6, at8));
            WriteBin("app.pmem.bin", 0x200, 1, 2, 3, 4);

            var image = await BinFile.ReadFileAsync(app);

            // The block from app.bin itself has no memory space; the .pmem sibling is in P.
            Assert.Equal(new MemorySpace?[] { null, MemorySpace.P }, image.Blocks.Select(b => b.TargetMemorySpace));
            // 16 is the 12 bytes of the first block plus the 4 bytes of the P block.
            Assert.Equal(16, image.ImageByteCount);
            // Here the entry point equals the P block's start address, 0x200.
            Assert.Equal(0x200, image.ApplicationEntryPoint);
            Assert.Equal(fileSystemName, image.FileSystemName);
        }

        [Fact]
        public async Task ReadFileAsync_TakesOnlyTheReferenceAndItsSiblingsInNameOrder()
        {
            // The siblings are written in reverse name order, to show that loading sorts them by
            // name and not by the order they were written.
            WriteBin("app.ymem.bin", 0x30, 3);
            WriteBin("app.xmem.bin", 0x20, 2);
            WriteBin("app.pmem.bin", 0x10, 1);
            // "apple.bin" starts with "app" but not "app.", so it is not a sibling and its 0x40
            // block must not appear.
            WriteBin("apple.bin", 0x40, 4);
            var app = WriteBin("app.bin", 0, FirstBlock(0, 2));
            var upperCase = WriteBin("FIRMWARE.BIN", 0x50, 5);

            var image = await BinFile.ReadFileAsync(app);

            // Expected order: 0 from app.bin, then 0x10 (pmem), 0x20 (xmem) and 0x30 (ymem),
            // following the sibling names.
            Assert.Equal(new[] { 0, 0x10, 0x20, 0x30 }, image.Blocks.Select(b => b.StartAddress));
            Assert.Equal(new MemorySpace?[] { null, MemorySpace.P, MemorySpace.X, MemorySpace.Y }, image.Blocks.Select(b => b.TargetMemorySpace));
            Assert.Equal(app, image.Description);
            Assert.Equal("SK4FS", image.FileSystemName);
            // An upper-case ".BIN" extension is accepted, and the file loads alone as a single
            // block.
            Assert.Equal(0x50, Assert.Single((await BinFile.ReadFileAsync(upperCase)).Blocks).StartAddress);
        }

        [Fact]
        public async Task ReadFileAsync_ReadsABareFileNameFromTheCurrentDirectory()
        {
            // The folder name is unique, so the copy in the current directory does not collide
            // with another file there.
            var name = Path.GetFileName(folder) + ".bin";
            File.Copy(WriteBin("app.bin", 0x10, 1), name);
            try
            {
                Assert.Equal(0x10, Assert.Single((await BinFile.ReadFileAsync(name)).Blocks).StartAddress);
            }
            finally
            {
                // Deleted in finally, so a failed assertion does not leave the copy behind.
                File.Delete(name);
            }
        }

        [Theory]
        [InlineData("app.txt", typeof(ArgumentException))]
        [InlineData("app.xymem.bin", typeof(NotSupportedException))]
        [InlineData("app.zmem.bin", typeof(ArgumentException))]
        [InlineData(null, typeof(ArgumentException))]
        public async Task ReadFileAsync_RejectsNamesItCannotLoad(string name, Type exceptionType)
        {
            // null: no file matches the reference name.
            var path = name == null ? Path.Combine(folder, "missing.bin") : WriteBin(name, 0, 1);

            // This overload of ThrowsAsync needs the exact exception type; a derived type such as
            // ArgumentNullException would fail the ArgumentException rows.
            await Assert.ThrowsAsync(exceptionType, () => BinFile.ReadFileAsync(path));
        }

        [Fact]
        public async Task ReadFileAsync_RejectsATruncatedRecord()
        {
            var path = Path.Combine(folder, "app.bin");
            // The header gives a count of 4, but only 2 data bytes follow.
            File.WriteAllBytes(path, new byte[] { 0, 0, 0, 0, 4, 0, 0, 0, 1, 2 });

            await Assert.ThrowsAsync<InvalidOperationException>(() => BinFile.ReadFileAsync(path));
        }

        [Fact]
        public async Task ReadManifestContentAsync_ReadsAnEmbeddedImageByAssemblyOrByType()
        {
            // Embedded resource names join the namespace, folder and file name with dots.
            const string name = "DORRAVEL.Comms.Tests.Data.image.bin";
            const string upperCaseName = "DORRAVEL.Comms.Tests.Data.FIRMWARE.BIN";

            // image.pmem.bin is embedded before image.bin, yet image.bin comes first.
            foreach (var image in new[] { await BinFile.ReadManifestContentAsync(name, typeof(EepromTests).Assembly), await BinFile.ReadManifestContentAsync(name, typeof(EepromTests)) })
            {
                // 0x10 comes from image.bin and 0x20 from its pmem sibling.
                Assert.Equal(new[] { 0x10, 0x20 }, image.Blocks.Select(b => b.StartAddress));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, image.Blocks[0].GetByteData());
                Assert.Equal(name, image.Description);
            }

            Assert.Equal(0x10, Assert.Single((await BinFile.ReadManifestContentAsync(upperCaseName, typeof(EepromTests))).Blocks).StartAddress);
        }

        [Fact]
        public async Task DataBlock_GivesItsBytesAndDescribesItself()
        {
            var block = Assert.Single((await BinFile.ReadFileAsync(WriteBin("app.pmem.bin", 0x100, 1, 2, 3, 4))).Blocks);
            var bigBuffer = new byte[6];
            var buffer = bigBuffer;
            var shortBuffer = new byte[2];
            var copy = new byte[4];

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, block.GetByteData());
            // The 6-byte buffer is large enough, so the same array is kept, 4 bytes are written
            // and the last two stay zero.
            Assert.Equal(4, block.WriteByteDataToBuffer(ref buffer));
            Assert.Same(bigBuffer, buffer);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0 }, buffer);
            // The 2-byte buffer is too short, so it is replaced through the ref parameter with a
            // 4-byte array, and 4 is still returned.
            Assert.Equal(4, block.WriteByteDataToBuffer(ref shortBuffer));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, shortBuffer);
            ((IBlockWithData)block).CopyTo(copy);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, copy);
            // The text is the space name, the hex start address and the byte count.
            Assert.Equal("PMem: 0x100 + 4", block.ToString());
        }

        [Fact]
        public async Task EepromContentComparer_ComparesBlocksNotFileNames()
        {
            var comparer = new EepromContentComparer();
            var image = await BinFile.ReadFileAsync(WriteBin("a.bin", 0x10, 1, 2));
            var sameBlocks = await BinFile.ReadFileAsync(WriteBin("b.bin", 0x10, 1, 2));
            var otherBytes = await BinFile.ReadFileAsync(WriteBin("c.bin", 0x10, 1, 3));
            var otherAddress = await BinFile.ReadFileAsync(WriteBin("d.bin", 0x20, 1, 2));

            // The blocks match in address and bytes, so the images are equal even though they came
            // from different files.
            Assert.True(comparer.Equals(image, sameBlocks));
            Assert.Equal(comparer.GetHashCode(image), comparer.GetHashCode(sameBlocks));
            Assert.False(comparer.Equals(image, otherBytes));
            Assert.False(comparer.Equals(image, otherAddress));
            // Two nulls are equal, and null against an image is not, but hashing null throws
            // rather than returning a value.
            Assert.True(comparer.Equals(null, null));
            Assert.False(comparer.Equals(image, null));
            Assert.Throws<ArgumentNullException>(() => comparer.GetHashCode(null));
        }

        [Fact]
        public void MemorySpace_GivesWidthAndTransferModeOfEachSpace()
        {
            // X and Y are each 3 bytes wide with different modes; P is 4 bytes wide. The default
            // value is none of these, so asking for its width throws.
            Assert.Equal((3, 0b0110), (MemorySpace.X.BytesWidth, (int)MemorySpace.X.TransferMode));
            Assert.Equal((3, 0b1010), (MemorySpace.Y.BytesWidth, (int)MemorySpace.Y.TransferMode));
            Assert.Equal((4, 0b1111), (MemorySpace.P.BytesWidth, (int)MemorySpace.P.TransferMode));
            Assert.Throws<NotSupportedException>(() => default(MemorySpace).BytesWidth);
        }
    }
}
