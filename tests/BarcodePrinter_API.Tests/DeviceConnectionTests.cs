/*
 * Runs serial, parallel and USB connection tests against a temporary folder of device records and
 * port files, which the native winapi stubs find through WINAPI_STUB_DIR, and against a socat pty
 * pair for the serial port. StandInDevices is a collection fixture: it is built once for its
 * collection and disposed after, so every test in the collection runs one at a time and sees the
 * same folder. Each parallel or USB print test creates an empty device file, opens the connection,
 * prints, closes, then compares the file with the expected label. The serial test instead reads
 * the peer end of the pty pair on a background task.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BarcodePrinter_API.Comm;
using Xunit;

namespace BarcodePrinter_API.Tests
{
    /// <summary>
    /// Serializes every test that reads WINAPI_STUB_DIR (device tests and dialog tests) and gives
    /// them one stand-in device folder.
    /// </summary>
    [CollectionDefinition(Name)]
    public class StandInDevicesCollection : ICollectionFixture<StandInDevices>
    {
        /// <summary>
        /// The Collection attributes on test classes must use this exact string to join the
        /// collection and receive the shared fixture.
        /// </summary>
        public const string Name = "Stand-in devices";
    }

    /// <summary>
    /// A temporary folder with the devices.txt read by stubs/winapi, made the process's
    /// WINAPI_STUB_DIR (Environment.SetEnvironmentVariable reaches the native getenv under Mono).
    /// </summary>
    public sealed class StandInDevices : IDisposable
    {
        /// <summary>
        /// These three constants are written into devices.txt and also asserted by the tests, so a
        /// change here changes both sides at once.
        /// </summary>
        public const string UsbPath = @"\\?\usb#vid_1234&pid_5678#sn01#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";
        public const string UsbHardwareId = @"USB\VID_1234&PID_5678&REV_0100";
        public const string UsbModel = "Label Printer";

        private readonly string previousStubDir;

        public string Dir { get; }

        public StandInDevices()
        {
            // The "N" format gives 32 hex digits without hyphens, so each fixture gets its own
            // folder.
            Dir = Path.Combine(Path.GetTempPath(), "bp-stub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // Each record has five '|'-separated fields. The USB record's fourth field holds two
            // IDs split by ';', and Usb_FindsPrinter_AndPrintsPplbLabel expects only UsbHardwareId
            // back from enumeration.
            File.WriteAllLines(Path.Combine(Dir, "devices.txt"), new[]
            {
                "{a5dcbf10-6530-11d2-901f-00c04fb951ed}|" + UsbPath + "|usbprint|" + UsbHardwareId + @";USB\VID_1234&PID_5678|" + UsbModel,
                @"{4d36e978-e325-11ce-bfc1-08002be10318}||Serial|ACPI\PNP0501|Communications Port (COM7)",
                @"{4d36e978-e325-11ce-bfc1-08002be10318}||Parport|ACPI\PNP0401|Printer Port (LPT1)",
            });
            // Keeping the old value lets Dispose restore it. If the old value was null, restoring
            // it removes the variable.
            previousStubDir = Environment.GetEnvironmentVariable("WINAPI_STUB_DIR");
            Environment.SetEnvironmentVariable("WINAPI_STUB_DIR", Dir);
        }

        /// <summary>The file the stand-in CreateFile opens for a device or port name.</summary>
        public string DeviceFile(string name) => Path.Combine(Dir, Regex.Replace(name, @"[^A-Za-z0-9._-]", "_"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINAPI_STUB_DIR", previousStubDir);
            // A recursive delete also removes any device files that tests left behind.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// socat pty pair COM7/COM7peer in the current directory: Mono's SerialPort opens "COM7" as a
    /// relative path. Dispose kills the socat process it started and removes the links.
    /// </summary>
    internal sealed class SocatPortPair : IDisposable
    {
        public const string Port = "COM7";
        /// <summary>
        /// Both link paths are fixed from the current directory when the type is initialized, so a
        /// later directory change does not move them.
        /// </summary>
        public static readonly string PortLink = Path.Combine(Environment.CurrentDirectory, Port);
        public static readonly string PeerLink = Path.Combine(Environment.CurrentDirectory, Port + "peer");

        private readonly Process socat;

        public SocatPortPair()
        {
            // Stale links from an earlier run that was not disposed would make the wait loop below
            // end before socat is ready.
            RemoveLinks();
            // Creates two raw, non-echoing ptys joined to each other, each reachable through a
            // symlink. Bytes written at PortLink are read at PeerLink.
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + PortLink + " pty,raw,echo=0,link=" + PeerLink)
            {
                UseShellExecute = false,
                WorkingDirectory = Environment.CurrentDirectory,
            });
            // Polls every 20 ms for up to five seconds. The ternary keeps ExitCode from being read
            // while socat is still running, since the message is built on every pass.
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!(File.Exists(PortLink) && File.Exists(PeerLink)))
            {
                Assert.False(socat.HasExited, "socat exited with code " + (socat.HasExited ? socat.ExitCode : 0));
                Assert.True(DateTime.UtcNow < until, "socat did not create " + PortLink + " and " + PeerLink);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            try
            {
                // Kills socat only if it is still running, and waits at most five seconds for it
                // to exit.
                if (!socat.HasExited)
                {
                    socat.Kill();
                    socat.WaitForExit(5000);
                }
                socat.Dispose();
            }
            finally
            {
                // Running this in finally removes the links even if Kill or Dispose throws.
                RemoveLinks();
            }
        }

        private static void RemoveLinks()
        {
            // File.Delete removes the symlink itself, also when its pty is gone.
            File.Delete(PortLink);
            File.Delete(PeerLink);
        }
    }

    [Collection(StandInDevicesCollection.Name)]
    public class DeviceConnectionTests
    {
        private static readonly TimeSpan Deadline = TimeSpan.FromSeconds(10);
        private readonly StandInDevices devices;

        public DeviceConnectionTests(StandInDevices devices)
        {
            this.devices = devices;
        }

        // Job 10: a PPLB label over a socat pty pair standing in for COM7.
        [Fact]
        public void Serial_PrintsPplbLabel_PeerReceivesIt()
        {
            // The "?? """ makes an unset LD_PRELOAD fail with this message rather than a
            // NullReferenceException.
            Assert.True((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("libserialshim"),
                "run the tests with LD_PRELOAD=<repo>/stubs/serial/libserialshim.so, or SerialPort.Open fails on the pty's modem lines");

            // The peer stream is opened before the printer writes anything, so no output is
            // missed.
            using (new SocatPortPair())
            using (var peer = new FileStream(SocatPortPair.PeerLink, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            {
                Assert.Contains(SocatPortPair.Port, SerialConnection.GetPortNames());

                var printer = new BarcodePrinter
                {
                    Connection = new SerialConnection(SocatPortPair.Port, 9600, SerialParity.None, 8, SerialStopBits.One, SerialHandshake.None)
                };
                // The label's ASCII byte count tells the reader when to stop.
                int length = Encoding.ASCII.GetByteCount(ConnectionTestLabels.PplbLabel);
                Task<string> received = Task.Run(() =>
                {
                    var data = new MemoryStream();
                    var buf = new byte[256];
                    int n;
                    // Stops once at least length bytes have arrived, or when Read returns 0. Extra
                    // bytes in the last chunk would make the comparison below fail.
                    while (data.Length < length && (n = peer.Read(buf, 0, buf.Length)) > 0)
                        data.Write(buf, 0, n);
                    return Encoding.ASCII.GetString(data.ToArray());
                });

                // The reader task is already waiting before Open, so early bytes are caught.
                printer.Connection.Open();
                try
                {
                    ConnectionTestLabels.Pplb(printer).PrintOut();
                    // A read left blocked ends when the pty pair goes away in Dispose.
                    Assert.True(received.Wait(Deadline), "nothing arrived at " + SocatPortPair.PeerLink);
                    Assert.Equal(ConnectionTestLabels.PplbLabel, received.Result);
                }
                finally
                {
                    // Closing in finally releases the port even when an assertion above fails.
                    printer.Connection.Close();
                }
            }
        }

        // Job 11: a PPLZ label to LPT1, which the stand-in maps to the file LPT1.
        [Fact]
        public void Parallel_PrintsPplzLabel_PortFileHoldsIt()
        {
            // Enumeration must return LPT1 and nothing else. The COM7 record must not appear here.
            Assert.Equal(new[] { "LPT1" }, ParallelConnection.GetPortNames());

            string portFile = devices.DeviceFile("LPT1");
            // Creates the port file, or empties it, before the connection opens it.
            File.WriteAllBytes(portFile, new byte[0]);
            try
            {
                var printer = new BarcodePrinter { Connection = new ParallelConnection("LPT1") };
                var z = ConnectionTestLabels.Pplz(printer, out byte[] expected);
                printer.Connection.Open();
                z.PrintOut();
                // Close runs before the file is read back.
                printer.Connection.Close();

                // Comparing as ASCII strings makes a mismatch show up as readable text.
                Assert.Equal(Encoding.ASCII.GetString(expected), Encoding.ASCII.GetString(File.ReadAllBytes(portFile)));
            }
            finally
            {
                File.Delete(portFile);
            }
        }

        // Job 12: the USB printer is found by enumeration and a PPLB label is written to its path.
        [Fact]
        public void Usb_FindsPrinter_AndPrintsPplbLabel()
        {
            // Both arrays are passed by ref and are checked below against values that run parallel
            // to paths.
            string[] hardwareIds = new string[0], models = new string[0];
            string[] paths = USBConnection.GetDevicePaths(ref hardwareIds, ref models);
            Assert.Equal(new[] { StandInDevices.UsbPath }, paths);
            Assert.Equal(new[] { StandInDevices.UsbHardwareId }, hardwareIds);
            Assert.Equal(new[] { StandInDevices.UsbModel }, models);

            string deviceFile = devices.DeviceFile(paths[0]);
            File.WriteAllBytes(deviceFile, new byte[0]);
            try
            {
                var printer = new BarcodePrinter { Connection = new USBConnection(paths[0]) };
                printer.Connection.Open();
                ConnectionTestLabels.Pplb(printer).PrintOut();
                printer.Connection.Close();

                Assert.Equal(ConnectionTestLabels.PplbLabel, Encoding.ASCII.GetString(File.ReadAllBytes(deviceFile)));
            }
            finally
            {
                File.Delete(deviceFile);
            }
        }

        [Fact]
        public void Open_PortOrDeviceNotPresent_Throws()
        {
            // CreateFile fails with "file not found"; ParallelConnection reports every error code
            // other than ERROR_IO_DEVICE as a general error, USBConnection as a connection error.
            var lpt2 = new ParallelConnection("LPT2");
            // The message must carry the error code text "GetLastError=".
            var ex = Assert.Throws<BarcodePrinterGeneralException>(() => lpt2.Open());
            Assert.Contains("GetLastError=", ex.Message);
            Assert.False(lpt2.IsConnected);

            // Changing sn01 to sn02 names a path that has no device file, so opening it fails.
            var usb = new USBConnection(StandInDevices.UsbPath.Replace("sn01", "sn02"));
            Assert.Throws<BarcodePrinterConnectionException>(() => usb.Open());
            Assert.False(usb.IsConnected);
        }

        [Fact]
        public void PortName_WithoutComOrLptPrefix_ThrowsIllegalArgument()
        {
            // "XYZ1" has no COM prefix, and "PRN" has no LPT prefix, so both constructors reject
            // them before any port is touched.
            Assert.Throws<BarcodePrinterIllegalArgumentException>(() => new SerialConnection("XYZ1"));
            Assert.Throws<BarcodePrinterIllegalArgumentException>(() => new ParallelConnection("PRN"));
        }
    }
}
