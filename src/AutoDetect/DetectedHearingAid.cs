/*
 * Outcome of auto-detection: a platform variant, or Unknown when none answered.
 */
namespace DORRAVEL.Comms.AutoDetect
{
    public enum DetectedHearingAid
    {
        Unknown,
        WolverineSda,
        WolverineI2c,
        Voyageur,
        Ezairo
    }
}
