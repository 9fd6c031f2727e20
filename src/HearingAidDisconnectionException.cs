using System;
using System.IO;

namespace DORRAVEL.Comms
{
    /// <summary>
    /// Represents an exception that occurs when the hearing aid is disconnected during a programming session.
    /// </summary>
    /// <remarks>
    /// Derives from IOException, so callers that catch IOException will also catch a
    /// disconnection.
    /// </remarks>
    public class HearingAidDisconnectionException : IOException
    {
        public HearingAidDisconnectionException()
            : this("Hearing aid was unexpectedly disconnected") { }

        public HearingAidDisconnectionException(string message)
            : base(message) { }

        public HearingAidDisconnectionException(string message, Exception inner)
            : base(message, inner) { }
    }
}
