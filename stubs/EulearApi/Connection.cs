// Stand-in for the Eulear API, which can't be had here: only what DORRAVEL.Comms calls.
namespace DynamicHearing.Eulear.EulearApi
{
    /// <summary>
    /// A connection to a hearing aid over the transport it is created with.
    /// </summary>
    public class Connection
    {
        public Connection(Transport transport)
        {
            Transport = transport;
        }

        public Transport Transport { get; }
    }

    public class EzairoConnection : Connection
    {
        public EzairoConnection(Transport transport)
            : base(transport)
        {
        }
    }

    public class VoyageurConnection : Connection
    {
        public VoyageurConnection(Transport transport)
            : base(transport)
        {
        }
    }

    /// <summary>
    /// A Wolverine connection, which also keeps the protocol object it talks through.
    /// </summary>
    public class WolverineConnection : Connection
    {
        public WolverineConnection(Transport transport, WolverineProtocol protocol)
            : base(transport)
        {
            Protocol = protocol;
        }

        public WolverineProtocol Protocol { get; }
    }
}
