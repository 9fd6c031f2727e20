/*
 * Probes over I2C for a Wolverine device by writing the read-identifier command and reading six
 * bytes; success means bytes 2 to 4 hold the expected identifier, and any exception gives false.
 */
using System;
using System.Collections.Generic;

namespace DORRAVEL.Comms.AutoDetect
{
    internal class WolverineI2CDetector : PlatformDetector
    {
        private static readonly byte[] WolverineReadIdentifierCommandI2C = new byte[] { 0x11, 0x00, 0x60 };

        public WolverineI2CDetector(IDetectionInterface detectionInterface) : base(detectionInterface)
        {
        }

        public override bool Detect()
        {
            bool isFormatValid = false;
            try
            {
                // Write Read-Identifier
                DetectionInterface.WriteI2C(WolverineReadIdentifierCommandI2C);

                // Receive and validate data (Identifier only)
                isFormatValid = IsKnownWolverineIdentifier(WolverineIdentifierFromI2CBytes(DetectionInterface.ReadI2C(6)));
            }
            catch (Exception)
            {
            }


            return isFormatValid;
        }

        public override DetectedHearingAid Platform => DetectedHearingAid.WolverineI2c;

        private static bool IsKnownWolverineIdentifier(int identifier)
        {
            return identifier == 0xABCDE;
        }

        private static int WolverineIdentifierFromI2CBytes(IList<byte> bytes)
        {
            if (bytes.Count < 5)
            {
                return 0;
            }
            // Combines the low nibble of byte 2 with bytes 3 and 4: 0x71, 0x23, 0x45 give 0x12345.
            // A reply shorter than five bytes yields 0, which never matches.
            return ((bytes[2] & 0xF) << 16) | (bytes[3] << 8) | (bytes[4]);
        }
    }
}
