/*
 * Base transport that tags itself with a platform and protocol and wraps every send and receive
 * with calls to its registered loggers. Subclasses supply the raw I/O in the two Implementation
 * methods; SendData and ReceiveData are sealed so the logging cannot be bypassed.
 */
using DynamicHearing.Eulear.EulearApi;
using System.Collections.Generic;

namespace DORRAVEL.Comms
{
    /// <summary>
    /// Represents a transport able to communicate with a specific hearing aid platform over a specific connection point
    /// </summary>
    public abstract class DorravelTransport : Transport
    {
        public abstract HearingAidPlatform Platform { get; }

        public abstract CommsProtocol Protocol { get; }

        /// <summary>
        /// A set, so adding the same logger twice returns false and it is still notified only once.
        /// </summary>
        private HashSet<ITransportLogger> Loggers { get; } = new HashSet<ITransportLogger>();

        public bool AddLogger(ITransportLogger logger)
        {
            return Loggers.Add(logger);
        }

        public bool RemoveLogger(ITransportLogger logger)
        {
            return Loggers.Remove(logger);
        }

        /// <summary>
        /// Loggers get OnReceiveStarted, then OnReceiveComplete with the response; if the
        /// implementation throws, no Complete call is made. Loggers must not be added or removed
        /// inside a callback while the set is being enumerated.
        /// </summary>
        public sealed override IEnumerable<byte> ReceiveData(int numBytesToRead)
        {
            foreach (var logger in Loggers)
            {
                logger.OnReceiveStarted();
            }
            var response = ReceiveDataImplementation(numBytesToRead);
            foreach (var logger in Loggers)
            {
                logger.OnReceiveComplete(response);
            }
            return response;
        }

        protected abstract IEnumerable<byte> ReceiveDataImplementation(int numBytesToRead);

        public sealed override void SendData(IEnumerable<byte> dataToSend)
        {
            foreach (var logger in Loggers)
            {
                logger.OnSendStarted(dataToSend);
            }
            SendDataImplementation(dataToSend);
            foreach (var logger in Loggers)
            {
                logger.OnSendComplete();
            }
        }

        protected abstract void SendDataImplementation(IEnumerable<byte> dataToSend);
    }
}
