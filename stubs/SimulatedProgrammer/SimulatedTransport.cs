// Stand-in for a programming interface with one hearing aid on it: no device is attached to this machine.
using DORRAVEL.Comms;
using DynamicHearing.Eulear.EulearApi;
using System.Collections.Generic;
using System.Linq;

namespace SimulatedProgrammer
{
    /// <summary>
    /// A loopback transport: each receive returns the bytes that were sent before it.
    /// </summary>
    public class SimulatedTransport : DorravelTransport
    {
        private readonly Queue<byte> waiting = new Queue<byte>();

        public SimulatedTransport(HearingAidPlatform platform, CommsProtocol protocol)
        {
            Platform = platform;
            Protocol = protocol;
        }

        public override HearingAidPlatform Platform { get; }

        public override CommsProtocol Protocol { get; }

        protected override IEnumerable<byte> ReceiveDataImplementation(int numBytesToRead)
        {
            // The aid answers no more than it was sent; a longer wait means it is gone.
            if (waiting.Count < numBytesToRead)
            {
                throw new HearingAidDisconnectionException();
            }

            return Enumerable.Range(0, numBytesToRead).Select(i => waiting.Dequeue()).ToArray();
        }

        protected override void SendDataImplementation(IEnumerable<byte> dataToSend)
        {
            foreach (var b in dataToSend)
            {
                waiting.Enqueue(b);
            }
        }
    }
}
