/*
 * Base for each platform probe: holds the shared detection interface, runs the probe in Detect and
 * names the platform it recognises.
 */
namespace DORRAVEL.Comms.AutoDetect
{
    internal abstract class PlatformDetector
    {
        public PlatformDetector(IDetectionInterface detectionInterface)
        {
            DetectionInterface = detectionInterface;
        }

        public abstract bool Detect();

        public abstract DetectedHearingAid Platform { get; }

        protected readonly IDetectionInterface DetectionInterface;
    }
}
