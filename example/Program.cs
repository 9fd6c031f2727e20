/*
 * Runs one of three console commands. "detect" builds a simulated programming interface with the
 * named aid on it, runs HearingAidDetector on its detection interface, and maps the result to a
 * platform and protocol. It then opens a transport with a console logger, loops three bytes back
 * and lists the device parameters. "read" loads a .bin image and prints its properties and blocks,
 * and "compare" loads two images and compares them by content. Any exception prints only its
 * message and, like a usage error, exits with 1.
 */
using DORRAVEL.Comms;
using DORRAVEL.Comms.AutoDetect;
using DORRAVEL.Comms.Eeprom;
using SimulatedProgrammer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Example
{
    /// <summary>
    /// Plays the fitting program that calls the library: detects a simulated hearing aid, or
    /// reads and compares .bin images.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: detect <Ezairo|WolverineSda|WolverineI2c|Voyageur|Unknown> [--force-i2c] [--enforce-sda]\n"
            + "       read <file.bin>\n"
            + "       compare <a.bin> <b.bin>";

        private static async Task<int> Main(string[] args)
        {
            try
            {
                // Enum.TryParse also accepts numeric text such as "7", so IsDefined rejects
                // numbers outside the enum. Parsing is case-sensitive. Every argument after the
                // kind must be one of the two flags; repeats are allowed, and any other word falls
                // through to the usage text.
                if (args.Length >= 2 && args[0] == "detect" && Enum.TryParse(args[1], out DetectedHearingAid aid) && Enum.IsDefined(aid)
                    && args.Skip(2).All(a => a == "--force-i2c" || a == "--enforce-sda"))
                {
                    Detect(aid, args.Contains("--force-i2c"), args.Contains("--enforce-sda"));
                }
                else if (args.Length == 2 && args[0] == "read")
                {
                    await Read(args[1]);
                }
                else if (args.Length == 3 && args[0] == "compare")
                {
                    // Both files are awaited one after the other. The comparer looks at block
                    // addresses and bytes, not at file names, so copies under different names
                    // compare equal.
                    var equal = new EepromContentComparer().Equals(await Load(args[1]), await Load(args[2]));
                    Console.WriteLine("Equal by content: {0}", equal);
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                // Only the message is shown, so file and format errors reach the user as one line.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static void Detect(DetectedHearingAid attachedAid, bool forceWolverineI2cMode, bool enforceSda)
        {
            var connectionPoint = new SimulatedConnectionPoint(attachedAid);
            Console.WriteLine("IsHardwareDetected: {0}", connectionPoint.IsHardwareDetected());

            var detected = HearingAidDetector.Detect(connectionPoint.CreateDetectionInterface(), forceWolverineI2cMode);
            Console.WriteLine("Detected: {0}", detected);

            // The connection point's CreateTransport repeats this same mapping, so the early
            // return below also guarantees that the transport created on the next step is not
            // null.
            var platformAndProtocol = HearingAidDetector.GetPlatformAndProtocol(detected, enforceSda);
            if (platformAndProtocol == null)
            {
                Console.WriteLine("No hearing aid detected");
                return;
            }
            Console.WriteLine("Platform: {0}, protocol: {1}", platformAndProtocol.Item1, platformAndProtocol.Item2);

            var transport = connectionPoint.CreateTransport(detected, enforceSda);
            var logger = new ConsoleTransportLogger();
            transport.AddLogger(logger);
            logger.LogNote("loopback of three bytes");
            // The simulated transport queues what is sent and hands it back on receive. Asking for
            // exactly the three bytes sent avoids the disconnection exception that a longer read
            // raises. The logger prints "Sent: 01-02-03" and then "Received: 01-02-03".
            transport.SendData(new byte[] { 0x01, 0x02, 0x03 });
            transport.ReceiveData(3);

            // The tests show two entries here, one per unlock key, sharing one connection over
            // this transport.
            foreach (var p in connectionPoint.GetCreateDeviceParams(transport))
            {
                Console.WriteLine("Device params: unlock key {0}, {1}, {2}", p.CommsUnlockKey, p.Connection.GetType().Name, p.HearingAidPlatform);
            }
            // True for an attached Ezairo and false for a Voyageur, as the tests check.
            Console.WriteLine("Debug transport: {0}", connectionPoint.CreateDebugTransport() != null);
        }

        private static async Task Read(string fileName)
        {
            var image = await Load(fileName);
            Console.WriteLine("Description: {0}", image.Description);
            Console.WriteLine("FileSystemName: {0}", image.FileSystemName);
            Console.WriteLine("ImageByteCount: {0}", image.ImageByteCount);
            // The entry point is nullable; "none" is printed when the image has none.
            Console.WriteLine("ApplicationEntryPoint: {0}", image.ApplicationEntryPoint?.ToString() ?? "none");
            foreach (var block in image.Blocks)
            {
                Console.WriteLine("Block {0}", block);
            }
        }

        private static Task<EepromFile> Load(string fileName)
        {
            return BinFile.ReadFileAsync(fileName);
        }

        /// <summary>
        /// Writes the transport's traffic to the console; notes mark the log.
        /// </summary>
        private class ConsoleTransportLogger : INotatingTransportLogger
        {
            public void LogNote(string note)
            {
                Console.WriteLine("-- {0}", note);
            }

            public void OnSendStarted(IEnumerable<byte> commandToSend)
            {
                // BitConverter.ToString gives hyphen-separated hex pairs, for example "01-02-03".
                Console.WriteLine("Sent: {0}", BitConverter.ToString(commandToSend.ToArray()));
            }

            /// <summary>
            /// Completion and receive-start events print nothing, so the console shows only the
            /// data and the notes.
            /// </summary>
            public void OnSendComplete()
            {
            }

            public void OnReceiveStarted()
            {
            }

            public void OnReceiveComplete(IEnumerable<byte> receivedResponse)
            {
                Console.WriteLine("Received: {0}", BitConverter.ToString(receivedResponse.ToArray()));
            }
        }
    }
}
