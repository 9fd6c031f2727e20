/*
 * Probes over SDA for a Wolverine or Voyageur device; one class serves both, and the two factory
 * methods pass in the command bytes and the platform to report. Detect resets SDA timing, writes
 * the read-identifier command, reads 32 bytes using the read request as preamble and checks the
 * 20-bit identifier packed across bytes 3 to 5. Any exception gives false.
 */
using System;
using System.Collections.Generic;

namespace DORRAVEL.Comms.AutoDetect
{
    internal class SdaDetector : PlatformDetector
    {
        private static readonly byte[] VoyageurReadIdentifierCommand = new byte[] { 0x7A, 0xB0, 0x0B };
        private static readonly byte[] VoyageurSdaReadRequest = new byte[] { 0x80, 0x00, 0x0B };
        private static readonly byte[] WolverineReadIdentifierCommandSda = new byte[] { 0x11, 0x00, 0x6B };
        private static readonly byte[] WolverineSdaReadRequest = new byte[] { 0xA0, 0x00, 0x0B };

        private readonly byte[] readIdentifierCommand;
        private readonly byte[] readRequest;

        private SdaDetector(byte[] readIdentifierCommand, byte[] readRequest, DetectedHearingAid platform, IDetectionInterface detectionInterface)
            : base(detectionInterface)
        {
            this.readIdentifierCommand = readIdentifierCommand;
            this.readRequest = readRequest;
            Platform = platform;
        }

        public static SdaDetector CreateWolverineSdaDetector(IDetectionInterface detectionInterface)
        {
            return new SdaDetector(WolverineReadIdentifierCommandSda, WolverineSdaReadRequest, DetectedHearingAid.WolverineSda, detectionInterface);
        }

        public static SdaDetector CreateVoyageurDetector(IDetectionInterface detectionInterface)
        {
            return new SdaDetector(VoyageurReadIdentifierCommand, VoyageurSdaReadRequest, DetectedHearingAid.Voyageur, detectionInterface);
        }

        public override bool Detect()
        {
            bool isFormatValid = false;
            try
            {
                DetectionInterface.TimingSDA();

                // Write Read-Identifier
                DetectionInterface.WriteSDA(readIdentifierCommand);

                // Receive and validate data (Identifier only)
                isFormatValid = IsKnownIdentifier(IdentifierFromSdaBytes(DetectionInterface.ReadSDA(readRequest, 128 / 4)));
            }
            catch (Exception)
            {
            }

            return isFormatValid;
        }

        public override DetectedHearingAid Platform { get; }

        private static bool IsKnownIdentifier(int identifier)
        {
            return identifier == 0x0ABCDE;
        }
        //Pick out the id part of the response
        private static int IdentifierFromSdaBytes(IList<byte> bytes)
        {
            // Takes all of byte 3, all of byte 4 and the high nibble of byte 5: 0x12, 0x34, 0x56
            // give 0x12000 | 0x340 | 0x5 = 0x12345. A reply shorter than six bytes throws, which
            // Detect turns into false.
            return (bytes[3] << 12) | (bytes[4] << 4) | ((bytes[5] & 0xF0) >> 4);
        }
    }

}
