/*
 * Runs auto-detection by trying each platform detector in turn against one detection interface,
 * and maps a detection result to a platform and protocol for building a connection. The interface
 * is prepared once and optionally switched with a single I2C byte. The detectors then probe it in
 * a fixed order, and the first to report success decides the result.
 */
using DynamicHearing.Eulear.EulearApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORRAVEL.Comms.AutoDetect
{
    public static class HearingAidDetector
    {
        /// <summary>
        /// Detectors are yielded lazily, so once one succeeds the later ones are never created and
        /// send nothing; the order sets which platform wins when more than one would answer.
        /// </summary>
        private static IEnumerable<PlatformDetector> GetAllPlatformDetectors(IDetectionInterface detectionInterface)
        {
            yield return new WolverineI2CDetector(detectionInterface);
            yield return SdaDetector.CreateWolverineSdaDetector(detectionInterface);
            yield return SdaDetector.CreateVoyageurDetector(detectionInterface);
            yield return new EzairoDetector(detectionInterface);
        }

        public static DetectedHearingAid Detect(IDetectionInterface detectionInterface)
        {
            return Detect(detectionInterface, false);
        }

        public static DetectedHearingAid Detect(IDetectionInterface detectionInterface, bool forceWolverineI2cMode)
        {
            detectionInterface.PrepareForDetection();

            if (forceWolverineI2cMode)
            {
                detectionInterface.WriteI2C(new byte[] { 0xA5 });
            }

            // Each Detect swallows its own exceptions and returns false, so a failed probe moves
            // on to the next detector; if none succeed the result is Unknown.
            return GetAllPlatformDetectors(detectionInterface).FirstOrDefault(d => d.Detect())?.Platform ?? DetectedHearingAid.Unknown;
        }

        private static HearingAidPlatform? GetPlatform(this DetectedHearingAid hearingAid)
        {
            // Both Wolverine variants share one platform; they differ only in the protocol chosen
            // in GetPlatformAndProtocol.
            switch (hearingAid)
            {
                case DetectedHearingAid.WolverineSda:
                case DetectedHearingAid.WolverineI2c:
                    return HearingAidPlatform.Wolverine;

                case DetectedHearingAid.Voyageur:
                    return HearingAidPlatform.Voyageur;

                case DetectedHearingAid.Ezairo:
                    return HearingAidPlatform.Ezairo;

                default:
                    return null;
            }
        }

        public static Tuple<HearingAidPlatform, CommsProtocol> GetPlatformAndProtocol(DetectedHearingAid detectionResult, bool enforceSda)
        {
            // Unknown has no platform, so the caller gets null instead of a tuple.
            var platform = GetPlatform(detectionResult);

            if (platform == null)
            {
                return null;
            }

            CommsProtocol protocol;
            switch (detectionResult)
            {
                case DetectedHearingAid.WolverineSda:

                    // When applicable, enforce (counter-intuitively) the I2C port for the Sda protocol to retain the same protocol
                    //(only different commands are sent between protocols due to having to successfully read back the identifier when in cold boot).
                    protocol = enforceSda ? CommsProtocol.Sda : CommsProtocol.I2C;
                    break;

                case DetectedHearingAid.Voyageur:

                    protocol = CommsProtocol.Sda;
                    break;

                default:
                    // WolverineI2c, Ezairo

                    protocol = CommsProtocol.I2C;
                    break;
            }

            return Tuple.Create(platform.Value, protocol);
        }
    }
}
