// Stand-in for a programming interface with one hearing aid on it: no device is attached to this machine.
using DORRAVEL.Comms;
using DORRAVEL.Comms.AutoDetect;
using DynamicHearing.Eulear.EulearApi;

namespace SimulatedProgrammer
{
    /// <summary>
    /// A programming interface with one simulated hearing aid of the given kind on it (Unknown: none).
    /// </summary>
    public class SimulatedConnectionPoint : ConnectionPoint
    {
        private readonly DetectedHearingAid attachedAid;

        public SimulatedConnectionPoint(DetectedHearingAid attachedAid)
        {
            this.attachedAid = attachedAid;
        }

        public override bool SupportsHardwareDetection => true;

        public override bool SupportsDebugTransport => true;

        public override bool IsHardwareDetected()
        {
            return attachedAid != DetectedHearingAid.Unknown;
        }

        public override IDetectionInterface CreateDetectionInterface()
        {
            return new SimulatedDetectionInterface(attachedAid);
        }

        public override DorravelTransport CreateTransport(DetectedHearingAid platform, bool enforceSda)
        {
            var platformAndProtocol = HearingAidDetector.GetPlatformAndProtocol(platform, enforceSda);

            return platformAndProtocol == null ? null : new SimulatedTransport(platformAndProtocol.Item1, platformAndProtocol.Item2);
        }

        public override DorravelTransport CreateTransport(EzairoI2cPortKind i2cPort)
        {
            // Every port of an attached Ezairo answers; there are no Ezairo ports otherwise.
            return attachedAid == DetectedHearingAid.Ezairo ? new SimulatedTransport(HearingAidPlatform.Ezairo, CommsProtocol.I2C) : null;
        }
    }
}
