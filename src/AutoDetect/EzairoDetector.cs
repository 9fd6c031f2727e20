/*
 * Probes over I2C for an Ezairo device: it writes a connect command and a read request, reads
 * seven bytes and checks whether bytes 3 to 5 form the expected identifier. Any exception during
 * the exchange, including an out-of-range index on a short reply, leaves the result false so the
 * next detector can run.
 */
using System;
using System.Collections.Generic;

namespace DORRAVEL.Comms.AutoDetect
{
    internal class EzairoDetector : PlatformDetector
    {
        public EzairoDetector(IDetectionInterface detectionInterface) : base(detectionInterface)
        {
        }
        private static readonly byte[] EzairoIsConnectedCommand = { 0x00, 0x50, 0x00, 0x80, 0x2F };
        private static readonly byte[] EzairoReadRequestTwoWords = { 0x81, 0x7E };

        public override bool Detect()
        {
            bool isFormatValid = false;
            try
            {
                DetectionInterface.WriteI2C(EzairoIsConnectedCommand);

                // Request Data returned from Read-Identifier
                DetectionInterface.WriteI2C(EzairoReadRequestTwoWords);


                // Receive and validate data (Identifier only)
                isFormatValid = IsKnownEzairoIdentifier(EzairoIdentifierFromBytes(DetectionInterface.ReadI2C(7)));
            }
            catch (Exception)
            {
            }

            return isFormatValid;
        }

        private static bool IsKnownEzairoIdentifier(int identifier)
        {
            return identifier == 0x4E5034;
        }

        public override DetectedHearingAid Platform => DetectedHearingAid.Ezairo;
        //Pick out the id part of the response
        private static int EzairoIdentifierFromBytes(IList<byte> bytes)
        {
            // Bytes 3, 4 and 5 are assembled low byte first: 0x01, 0x02, 0x03 give 0x030201.
            return (bytes[5] << 16) | (bytes[4] << 8) | bytes[3];
        }

    }
}
