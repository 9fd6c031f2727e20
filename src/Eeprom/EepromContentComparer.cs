/*
 * Compares EEPROM images by content: two files are equal when their block lists match in order,
 * with each block having the same start address, length and bytes; memory space is ignored. Hashes
 * combine only block start addresses, so equal files always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORRAVEL.Comms.Eeprom
{
    public class EepromContentComparer : IEqualityComparer<EepromFile>
    {
        private readonly IEqualityComparer<DataBlock> blockComparer = new BlockComparer();

        public bool Equals(EepromFile x, EepromFile y)
        {
            if (x == y)
            {
                // Same reference, or both null
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.Blocks.SequenceEqual(y.Blocks, blockComparer);
        }

        public int GetHashCode(EepromFile obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            var hash = 1502939027;

            foreach (var b in obj.Blocks)
            {
                hash = hash * -1521134295 + blockComparer.GetHashCode(b);
            }

            return hash;
        }

        private class BlockComparer : IEqualityComparer<DataBlock>
        {
            public bool Equals(DataBlock x, DataBlock y)
            {
                // Length and address are checked first, so the byte arrays are built and compared
                // only when both agree.
                return x.DataLength == y.DataLength
                    && x.StartAddress == y.StartAddress
                    && x.GetByteData().SequenceEqual(y.GetByteData());
            }

            public int GetHashCode(DataBlock obj)
            {
                return obj.StartAddress.GetHashCode();
            }
        }
    }
}
