/*
 * xUnit tests that build a SimulatedConnectionPoint for a chosen attached aid and drive the
 * library as a caller would: detection, mapping the detection result to platform and protocol,
 * creating transports, logging, and building device parameters. Each test makes its own connection
 * point, so no state carries between cases. Detection runs against the simulated detection
 * interface, which answers only its own kind's identifier exchange; the transports loop sent bytes
 * back and throw a disconnection exception when a read asks for more than is queued.
 */
using DORRAVEL.Comms.AutoDetect;
using DynamicHearing.Eulear.EulearApi;
using SimulatedProgrammer;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DORRAVEL.Comms.Tests
{
    /// <summary>
    /// Detection, transports, logging and device parameters, run on a simulated programming
    /// interface as a caller joins them.
    /// </summary>
    public class ConnectionPointTests
    {
        /// <summary>
        /// In the third row the detector is forced to try Wolverine I2C mode. The simulated SDA aid
        /// switches to I2C mode when the one-byte mode command is written on I2C, and then answers
        /// I2C reads with the Wolverine I2C reply. Unknown has no exchange, so every read returns
        /// zeros.
        /// </summary>
        [Theory]
        [InlineData(DetectedHearingAid.WolverineI2c, false, DetectedHearingAid.WolverineI2c)]
        [InlineData(DetectedHearingAid.WolverineSda, false, DetectedHearingAid.WolverineSda)]
        [InlineData(DetectedHearingAid.WolverineSda, true, DetectedHearingAid.WolverineI2c)]
        [InlineData(DetectedHearingAid.Voyageur, false, DetectedHearingAid.Voyageur)]
        [InlineData(DetectedHearingAid.Ezairo, false, DetectedHearingAid.Ezairo)]
        [InlineData(DetectedHearingAid.Unknown, false, DetectedHearingAid.Unknown)]
        public void Detect_FindsTheAttachedAid(DetectedHearingAid attachedAid, bool forceWolverineI2cMode, DetectedHearingAid expected)
        {
            var detectionInterface = new SimulatedConnectionPoint(attachedAid).CreateDetectionInterface();

            Assert.Equal(expected, HearingAidDetector.Detect(detectionInterface, forceWolverineI2cMode));
        }

        /// <summary>
        /// A Wolverine SDA result maps to SDA only when enforceSda is set, and to I2C otherwise.
        /// Unknown maps to null.
        /// </summary>
        [Theory]
        [InlineData(DetectedHearingAid.WolverineSda, true, HearingAidPlatform.Wolverine, CommsProtocol.Sda)]
        [InlineData(DetectedHearingAid.WolverineSda, false, HearingAidPlatform.Wolverine, CommsProtocol.I2C)]
        [InlineData(DetectedHearingAid.Voyageur, false, HearingAidPlatform.Voyageur, CommsProtocol.Sda)]
        [InlineData(DetectedHearingAid.Ezairo, false, HearingAidPlatform.Ezairo, CommsProtocol.I2C)]
        [InlineData(DetectedHearingAid.Unknown, false, null, null)]
        public void GetPlatformAndProtocol_MapsEachResult(DetectedHearingAid result, bool enforceSda, HearingAidPlatform? platform, CommsProtocol? protocol)
        {
            // Tuple equality is by value, so Assert.Equal compares the two components.
            // protocol.Value is read only when a platform is given, and every such row also gives
            // a protocol.
            var expected = platform == null ? null : Tuple.Create(platform.Value, protocol.Value);

            Assert.Equal(expected, HearingAidDetector.GetPlatformAndProtocol(result, enforceSda));
        }

        /// <summary>
        /// The last column is null for Ezairo and Voyageur because their connection is not a
        /// WolverineConnection, so the as-cast and the ?. give null.
        /// </summary>
        [Theory]
        [InlineData(DetectedHearingAid.Ezairo, false, typeof(EzairoConnection), null)]
        [InlineData(DetectedHearingAid.Voyageur, false, typeof(VoyageurConnection), null)]
        [InlineData(DetectedHearingAid.WolverineI2c, false, typeof(WolverineConnection), typeof(WolverineProtocolI2C))]
        [InlineData(DetectedHearingAid.WolverineSda, true, typeof(WolverineConnection), typeof(WolverineProtocolSda))]
        public void GetCreateDeviceParams_YieldsBothUnlockKeysOnOneConnection(DetectedHearingAid aid, bool enforceSda, Type connectionType, Type protocolType)
        {
            var connectionPoint = new SimulatedConnectionPoint(aid);
            var transport = connectionPoint.CreateTransport(aid, enforceSda);

            var parameters = connectionPoint.GetCreateDeviceParams(transport).ToList();

            // Order matters: key 0 comes first, then 48635.
            Assert.Equal(new[] { 0, 48635 }, parameters.Select(p => p.CommsUnlockKey));
            Assert.All(parameters, p => Assert.Equal(transport.Platform, p.HearingAidPlatform));
            // Both entries must hold the very same connection object, not two equal ones.
            Assert.Same(parameters[0].Connection, parameters[1].Connection);
            Assert.IsType(connectionType, parameters[0].Connection);
            Assert.Same(transport, parameters[0].Connection.Transport);
            Assert.Equal(protocolType, (parameters[0].Connection as WolverineConnection)?.Protocol.GetType());
        }

        [Fact]
        public void GetCreateDeviceParams_RejectsAnUnmappedPlatform()
        {
            // Casting 99 gives a platform outside the enum. ToList forces the enumeration, so an
            // exception raised while yielding is still thrown inside the lambda.
            var transport = new SimulatedTransport((HearingAidPlatform)99, CommsProtocol.I2C);

            Assert.Throws<ArgumentException>(() => new SimulatedConnectionPoint(DetectedHearingAid.Ezairo).GetCreateDeviceParams(transport).ToList());
        }

        [Fact]
        public void CreateDebugTransport_GivesAnI2cTransportOnAnEzairoOnly()
        {
            var transport = new SimulatedConnectionPoint(DetectedHearingAid.Ezairo).CreateDebugTransport();

            Assert.Equal((HearingAidPlatform.Ezairo, CommsProtocol.I2C), (transport.Platform, transport.Protocol));
            Assert.Null(new SimulatedConnectionPoint(DetectedHearingAid.Voyageur).CreateDebugTransport());
        }

        [Fact]
        public void Loggers_HearEachSendAndReceiveUntilRemoved()
        {
            // An Ezairo result with enforceSda false gives a loopback transport for Ezairo over
            // I2C.
            var transport = new SimulatedConnectionPoint(DetectedHearingAid.Ezairo).CreateTransport(DetectedHearingAid.Ezairo, false);
            var logger = new RecordingLogger();

            Assert.True(transport.AddLogger(logger));
            // A second add of the same logger returns false, so each event is recorded once, not
            // twice.
            Assert.False(transport.AddLogger(logger));
            transport.SendData(new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, transport.ReceiveData(2));
            // The two queued bytes have been read, so even one more byte throws. The logger still
            // records "receive" for this attempt, but no "received".
            Assert.Throws<HearingAidDisconnectionException>(() => transport.ReceiveData(1));
            Assert.True(transport.RemoveLogger(logger));
            // After removal this send records nothing, so the list ends with the failed receive's
            // "receive".
            transport.SendData(new byte[] { 3 });

            Assert.Equal(new[] { "send 1 2", "sent", "receive", "received 1 2", "receive" }, logger.Events);
        }

        /// <summary>
        /// Records what the transport reports, in order.
        /// </summary>
        private class RecordingLogger : ITransportLogger
        {
            public List<string> Events { get; } = new List<string>();

            public void OnSendStarted(IEnumerable<byte> commandToSend)
            {
                // string.Join on bytes writes them in decimal, so {1, 2} becomes "send 1 2".
                Events.Add("send " + string.Join(" ", commandToSend));
            }

            public void OnSendComplete()
            {
                Events.Add("sent");
            }

            public void OnReceiveStarted()
            {
                Events.Add("receive");
            }

            public void OnReceiveComplete(IEnumerable<byte> receivedResponse)
            {
                Events.Add("received " + string.Join(" ", receivedResponse));
            }
        }
    }
}
