/*
 * Lists the stream names related to a reference name and opens each stream by name.
 */
using System.Collections.Generic;
using System.IO;

namespace DORRAVEL.Comms.Eeprom
{
    internal interface IStreamProvider
    {
        IEnumerable<string> GetRelatedStreamNames(string referenceStreamName);

        Stream GetStream(string streamName);
    }
}
