// Stand-in for the Eulear API, which can't be had here: only what DORRAVEL.Comms calls.
using System.Collections.Generic;

namespace DynamicHearing.Eulear.EulearApi
{
    /// <summary>
    /// Carries bytes to and from a hearing aid.
    /// </summary>
    public abstract class Transport
    {
        public abstract IEnumerable<byte> ReceiveData(int numBytesToRead);

        public abstract void SendData(IEnumerable<byte> dataToSend);
    }
}
