/*
 * Identifies the X, Y or P memory space of the target and gives each a byte width and a
 * transfer-mode byte. Only the three static instances carry a real identifier.
 * default(MemorySpace) is Unspecified: it equals only itself, prints as Unspecified memory space,
 * and makes BytesWidth and TransferMode throw NotSupportedException.
 */
using System;

namespace DORRAVEL.Comms.Eeprom
{
    public struct MemorySpace : IEquatable<MemorySpace>
    {
        public int BytesWidth
        {
            get
            {
                switch (identifier)
                {
                    case Identifier.X:
                        return 3;

                    case Identifier.Y:
                        return 3;

                    case Identifier.P:
                        return 4;

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        private readonly Identifier identifier;

        /// <summary>
        /// Gets the transfer mode associated with the memory space and bytes width
        /// </summary>
        public byte TransferMode => (byte)((byte)identifier | (BytesWidth - 1));

        public static readonly MemorySpace X = new MemorySpace(Identifier.X);
        public static readonly MemorySpace Y = new MemorySpace(Identifier.Y);
        public static readonly MemorySpace P = new MemorySpace(Identifier.P);

        /// <summary>
        /// The identifier sits in bits 2 and 3, and TransferMode ORs the width minus one into bits
        /// 0 and 1: X gives 0b0100 | 2 = 6, Y gives 0b1000 | 2 = 10, and P gives 0b1100 | 3 = 15.
        /// </summary>
        private enum Identifier : byte
        {
            Unspecified = 0x00,

            // Target Modes (CommsKernel only support 24 and 32-bit read/write transfers)
            X = 0b0100,

            Y = 0b1000,
            P = 0b1100
        };

        private MemorySpace(Identifier identifier)
        {
            this.identifier = identifier;
        }

        public override string ToString()
        {
            switch (identifier)
            {
                case Identifier.Unspecified:
                    return "Unspecified memory space";

                default:
                    // Uses the enum name, so X prints as XMem.
                    return $"{identifier}Mem";
            }
        }

        // IEquatable<MemorySpace> implementation

        public override bool Equals(object obj)
        {
            return obj is MemorySpace && Equals((MemorySpace)obj);
        }

        /// <summary>
        /// Equality and hashing depend only on the identifier.
        /// </summary>
        public bool Equals(MemorySpace other)
        {
            return identifier == other.identifier;
        }

        public override int GetHashCode()
        {
            return -86584363 + identifier.GetHashCode();
        }

        public static bool operator ==(MemorySpace space1, MemorySpace space2) => space1.Equals(space2);

        public static bool operator !=(MemorySpace space1, MemorySpace space2) => !(space1 == space2);
    }
}
