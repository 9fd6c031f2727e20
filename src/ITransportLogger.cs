/*
 * Callbacks that DorravelTransport raises before and after each send and receive; the notating
 * variant also accepts free-text notes.
 */
using System.Collections.Generic;

namespace DORRAVEL.Comms
{
    public interface ITransportLogger
    {
        void OnSendStarted(IEnumerable<byte> commandToSend);

        void OnSendComplete();

        void OnReceiveStarted();

        void OnReceiveComplete(IEnumerable<byte> receivedResponse);
    }

    public interface INotatingTransportLogger : ITransportLogger
    {
        void LogNote(string note);
    }
}
