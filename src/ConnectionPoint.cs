using DORRAVEL.Comms.AutoDetect;
using DynamicHearing.Eulear.EulearApi;
using System;
using System.Collections.Generic;

namespace DORRAVEL.Comms
{
    /// <summary>
    /// Represents a hardware interface which can communicate with a hearing aid
    /// </summary>
    public abstract class ConnectionPoint
    {
        #region Detection

        public abstract IDetectionInterface CreateDetectionInterface();

        public abstract bool SupportsHardwareDetection { get; }

        public abstract bool IsHardwareDetected();

        #endregion Detection

        #region Transports

        /// <summary>
        /// Creates the normal data transport for a detected hearing aid.
        /// </summary>
        public abstract DorravelTransport CreateTransport(DetectedHearingAid platform, bool enforceSda);

        public abstract bool SupportsDebugTransport { get; }

        /// <summary>
        /// Gets a transport for the debug EZAIRO I2C port
        /// </summary>
        public DorravelTransport CreateDebugTransport()
        {
            // The debug port is one of the EZAIRO I2C port kinds, so this may return null wherever
            // that overload does.
            return CreateTransport(EzairoI2cPortKind.EzairoDebug);
        }

        /// <summary>
        /// Gets a transport for the specified port on the EZAIRO device.
        /// If the specified port is not supported by this UPI or the connected EZAIRO device, null should be returned.
        /// </summary>
        public abstract DorravelTransport CreateTransport(EzairoI2cPortKind i2cPort);

        #endregion Transports

        #region Connections

        /// <summary>
        /// Gets the appropriate platform key(s) for the specified transport; these keys are required to create the connection
        /// </summary>
        public IEnumerable<EulearCreateDeviceParams> GetCreateDeviceParams(DorravelTransport t)
        {
            // Both parameter sets share this one connection, so the caller must not use both at
            // the same time.
            var connection = CreateConnection(t);

            // Callers should try the parameter sets in the order they are yielded; this first one
            // uses an unlock key of zero.
            yield return new EulearCreateDeviceParams()
            {
                CommsUnlockKey = 0,
                Connection = connection,
                HearingAidPlatform = t.Platform
            };

            // The second set differs from the first only in this unlock key; platform and
            // connection stay the same.
            const int HltCommsUnlockKey = 48635;

            yield return new EulearCreateDeviceParams()
            {
                CommsUnlockKey = HltCommsUnlockKey,
                Connection = connection,
                HearingAidPlatform = t.Platform
            };
        }

        private Connection CreateConnection(DorravelTransport t)
        {
            Connection connection;

            switch (t.Platform)
            {
                case HearingAidPlatform.Ezairo:

                    // Ezairo and Voyageur use one connection class whatever the transport
                    // protocol.
                    connection = new EzairoConnection(t);
                    break;

                case HearingAidPlatform.Wolverine:
                    //Due to some very dodgy protocol hackery, only the first I2C transaction after an SDA transaction
                    //works. To get around this is TELM we split the Wolverine connection into two, one for SDA and one for I2C.
                    //This may not work if other clients try to use a connection point for both SDA and I2C.
                    if (t.Protocol == CommsProtocol.I2C)
                    {
                        // The transport's protocol chooses the Wolverine protocol object, so an
                        // I2C transport and an SDA transport each get their own connection.
                        connection = new WolverineConnection(t, new WolverineProtocolI2C());
                    }
                    else
                    {
                        connection = new WolverineConnection(t, new WolverineProtocolSda());
                    }
                    break;

                case HearingAidPlatform.Voyageur:

                    connection = new VoyageurConnection(t);
                    break;

                default:

                    // Only Ezairo, Wolverine and Voyageur are mapped; any other platform fails
                    // here, before any parameters are yielded.
                    throw new ArgumentException(string.Format("Transport has an unrecognised platform {0}", t.Platform));
            }
            return connection;
        }

        #endregion Connections
    }
}
