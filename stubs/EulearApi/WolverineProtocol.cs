// Stand-in for the Eulear API, which can't be had here: only what DORRAVEL.Comms calls.
namespace DynamicHearing.Eulear.EulearApi
{
    /// <summary>
    /// The wire protocol that a Wolverine connection talks through.
    /// </summary>
    public abstract class WolverineProtocol
    {
    }

    public class WolverineProtocolI2C : WolverineProtocol
    {
    }

    public class WolverineProtocolSda : WolverineProtocol
    {
    }
}
