// Stand-in for a programming interface with one hearing aid on it: no device is attached to this machine.
using DORRAVEL.Comms.AutoDetect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimulatedProgrammer
{
    /// <summary>
    /// The detection side of the simulated programming interface. The aid answers only its own
    /// kind's read-identifier exchange; any other read gives zeros of the length asked.
    /// </summary>
    internal class SimulatedDetectionInterface : IDetectionInterface
    {
        private static readonly byte[] WolverineI2cModeCommand = { 0xA5 };

        /// <summary>
        /// Each kind's bus, the bytes its detector writes before it reads, and the reply with the
        /// identifier in the bytes that detector reads.
        /// </summary>
        private static readonly Dictionary<DetectedHearingAid, (bool overI2C, byte[] command, byte[] reply)> Exchanges =
            new Dictionary<DetectedHearingAid, (bool overI2C, byte[] command, byte[] reply)>
            {
                [DetectedHearingAid.WolverineI2c] = (true, new byte[] { 0x11, 0x00, 0x60 }, new byte[] { 0x00, 0x00, 0x0A, 0xBC, 0xDE }),
                [DetectedHearingAid.Ezairo] = (true, new byte[] { 0x00, 0x50, 0x00, 0x80, 0x2F, 0x81, 0x7E }, new byte[] { 0x00, 0x00, 0x00, 0x34, 0x50, 0x4E }),
                [DetectedHearingAid.WolverineSda] = (false, new byte[] { 0x11, 0x00, 0x6B, 0xA0, 0x00, 0x0B }, new byte[] { 0x00, 0x00, 0x00, 0xAB, 0xCD, 0xE0 }),
                [DetectedHearingAid.Voyageur] = (false, new byte[] { 0x7A, 0xB0, 0x0B, 0x80, 0x00, 0x0B }, new byte[] { 0x00, 0x00, 0x00, 0xAB, 0xCD, 0xE0 })
            };

        private readonly DetectedHearingAid attachedAid;

        /// <summary>
        /// What has been written on each bus since its last read.
        /// </summary>
        private readonly List<byte> writtenI2C = new List<byte>();
        private readonly List<byte> writtenSda = new List<byte>();

        private bool wolverineI2cMode;

        public SimulatedDetectionInterface(DetectedHearingAid attachedAid)
        {
            this.attachedAid = attachedAid;
        }

        public void PrepareForDetection()
        {
            writtenI2C.Clear();
            writtenSda.Clear();
            wolverineI2cMode = false;
        }

        public void TimingSDA()
        {
            // The simulated bus needs no timing.
        }

        public byte[] ReadSDA(byte[] preambleToSend, int numBytesToRead)
        {
            writtenSda.AddRange(preambleToSend);
            return Answer(attachedAid, false, writtenSda, numBytesToRead);
        }

        public byte[] WriteSDA(byte[] dataToWrite)
        {
            writtenSda.AddRange(dataToWrite);

            // The simulated aid sends nothing back on a write.
            return Array.Empty<byte>();
        }

        public byte[] ReadI2C(int numBytesToRead)
        {
            // A Wolverine SDA aid in I2C mode answers as a Wolverine I2C aid does.
            return Answer(wolverineI2cMode ? DetectedHearingAid.WolverineI2c : attachedAid, true, writtenI2C, numBytesToRead);
        }

        public void WriteI2C(byte[] bytesToWrite)
        {
            wolverineI2cMode |= attachedAid == DetectedHearingAid.WolverineSda && bytesToWrite.SequenceEqual(WolverineI2cModeCommand);
            writtenI2C.AddRange(bytesToWrite);
        }

        /// <summary>
        /// Gives the kind's reply, padded with zeros, when the bus is the kind's own and what was
        /// written since the last read ends with its command; otherwise zeros.
        /// </summary>
        private static byte[] Answer(DetectedHearingAid kind, bool overI2C, List<byte> written, int numBytesToRead)
        {
            var response = new byte[numBytesToRead];

            if (Exchanges.TryGetValue(kind, out var exchange) && exchange.overI2C == overI2C
                && written.Skip(written.Count - exchange.command.Length).SequenceEqual(exchange.command))
            {
                Array.Copy(exchange.reply, response, Math.Min(exchange.reply.Length, numBytesToRead));
            }

            written.Clear();
            return response;
        }
    }
}
