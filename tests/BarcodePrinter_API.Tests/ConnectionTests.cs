/*
 * Exercises real connections end to end: a loopback TcpListener plays a network printer and a
 * temporary file takes the file connection's output. ConnectionTestLabels builds small PPLB and
 * PPLZ labels, and each test captures the expected bytes with IOUtil.ToArray before PrintOut, then
 * compares them with what reached the other end. The TCP test also reads the printer's answer
 * back, checks that the connection stops using CPU once the peer has closed, and times Close. The
 * last two tests check that writing on an unopened or closed connection, and opening one with
 * nothing behind it, throw BarcodePrinterConnectionException, and that a failed Open leaves
 * IsConnected false.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BarcodePrinter_API.Comm;
using BarcodePrinter_API.Emulation.PPLB;
using BarcodePrinter_API.Emulation.PPLZ;
using Xunit;

namespace BarcodePrinter_API.Tests
{
    /// <summary>Small labels shared by the connection tests.</summary>
    internal static class ConnectionTestLabels
    {
        /// <summary>
        /// The exact text that the three calls in Pplb below must queue; the file test asserts that
        /// the written file equals it.
        /// </summary>
        public const string PplbLabel = "N\r\nA10,20,0,3,1,1,N,\"HELLO\"\r\nP1,1\r\n";

        public static PPLB Pplb(BarcodePrinter printer)
        {
            var b = new PPLB { Parent = printer };
            b.SetUtil.SetClearImageBuffer();
            b.TextUtil.PrintText(10, 20, PPLBOrient.Clockwise_0_Degrees, PPLBFont.Font_3, 1, 1, false, Encoding.ASCII.GetBytes("HELLO"));
            b.SetUtil.SetPrintOut(1, 1);
            return b;
        }

        /// <summary>A PPLZ label and the bytes it should send, taken with ToArray before PrintOut.</summary>
        public static PPLZ Pplz(BarcodePrinter printer, out byte[] expected)
        {
            var z = new PPLZ { Parent = printer };
            z.TextUtil.PrintText(10, 20, PPLZOrient.Clockwise_0_Degrees, PPLZFont.Font_A, 20, 20, Encoding.ASCII.GetBytes("HELLO"), 0);
            // ToArray gives the queued commands framed with ^XA and ^XZ. It is taken before
            // PrintOut, so it is exactly what PrintOut should send; the asserts below check that
            // framing, each marker followed by CRLF.
            expected = z.IOUtil.ToArray();
            string text = Encoding.ASCII.GetString(expected);
            Assert.StartsWith("^XA\r\n", text);
            Assert.EndsWith("^XZ\r\n", text);
            Assert.Contains("HELLO", text);
            return z;
        }
    }

    public class ConnectionTests
    {
        /// <summary>
        /// Bounds every wait in the TCP test: the printer side's receive timeout, waiting for that
        /// task, and polling for the answer.
        /// </summary>
        private static readonly TimeSpan Deadline = TimeSpan.FromSeconds(10);

        // Job 8: a TcpListener plays the printer; it gets the label and answers a status string.
        [Fact]
        public void Tcp_PrintsPplzLabel_AndReadsPrinterAnswer()
        {
            byte[] answer = Encoding.ASCII.GetBytes("STATUS:READY\r\n");
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var printer = new BarcodePrinter { Connection = new TCPConnection("127.0.0.1", port) };
                var z = ConnectionTestLabels.Pplz(printer, out byte[] expected);

                // Runs on its own task because AcceptTcpClient blocks until
                // printer.Connection.Open connects.
                Task<byte[]> printerSide = Task.Run(() =>
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        client.ReceiveTimeout = (int)Deadline.TotalMilliseconds;
                        NetworkStream stream = client.GetStream();
                        var received = new MemoryStream();
                        var buf = new byte[256];
                        int n;
                        // Stops once the expected number of bytes has arrived, rather than waiting
                        // for a close that never comes, and only then sends the answer.
                        while (received.Length < expected.Length && (n = stream.Read(buf, 0, buf.Length)) > 0)
                            received.Write(buf, 0, n);
                        stream.Write(answer, 0, answer.Length);
                        // Closing here ends the drain in TCPConnection.Close at once.
                        return received.ToArray();
                    }
                });

                // The default timeouts (InfiniteTimeout), as a caller leaves them; set again on the
                // open connection, they reach its client too.
                printer.Connection.Open();
                printer.Connection.WriteTimeout = printer.Connection.ReadTimeout = TCPConnection.InfiniteTimeout;
                z.PrintOut();

                // Wait returns false on timeout instead of throwing, so the message names the side
                // that stalled.
                Assert.True(printerSide.Wait(Deadline), "printer side did not receive the label");
                Assert.Equal(Encoding.ASCII.GetString(expected), Encoding.ASCII.GetString(printerSide.Result));

                var reply = new MemoryStream();
                var readBuf = new byte[64];
                var until = DateTime.UtcNow + Deadline;
                while (reply.Length < answer.Length && DateTime.UtcNow < until)
                {
                    // Waits up to 1000 ms for data, then asks Read only for the bytes
                    // BytesAvailable reports, capped at the 64-byte buffer; zero available goes
                    // round again until the deadline.
                    printer.Connection.WaitForData(1000);
                    int available = printer.Connection.BytesAvailable();
                    if (available == 0)
                        continue;
                    int n = printer.Connection.Read(readBuf, 0, Math.Min(available, readBuf.Length));
                    reply.Write(readBuf, 0, n);
                }
                Assert.Equal(Encoding.ASCII.GetString(answer), Encoding.ASCII.GetString(reply.ToArray()));

                // The printer has closed its side: the reader stops reading instead of spinning.
                TimeSpan cpu = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;
                // More than 200 ms of process CPU during a 500 ms sleep, 40 percent of it, would
                // mean some thread keeps busy after the remote close.
                System.Threading.Thread.Sleep(500);
                cpu = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime - cpu;
                Assert.True(cpu.TotalMilliseconds < 200, $"{cpu.TotalMilliseconds} ms of CPU in 500 ms after the printer closed");

                var watch = System.Diagnostics.Stopwatch.StartNew();
                // The printer side has already closed its socket, so Close should return well
                // inside 2 seconds.
                printer.Connection.Close();
                Assert.False(printer.Connection.IsConnected);
                Assert.True(watch.ElapsedMilliseconds < 2000, $"Close took {watch.ElapsedMilliseconds} ms");
            }
            finally
            {
                listener.Stop();
            }
        }

        // Job 9: a PPLB label written to a file holds exactly the queued commands.
        [Fact]
        public void FileStream_PrintsPplbLabel_FileHoldsQueuedCommands()
        {
            // GetTempFileName creates an empty file; the connection writes the label into it and
            // finally deletes it.
            string path = Path.GetTempFileName();
            try
            {
                var printer = new BarcodePrinter { Connection = new FileStreamConnection(path) };
                var b = ConnectionTestLabels.Pplb(printer);
                // Taken before PrintOut; the two asserts below tie this queue, the literal label
                // text and the file contents together.
                byte[] queued = b.IOUtil.ToArray();

                printer.Connection.Open();
                b.PrintOut();
                // Closed before ReadAllBytes, so the file is read only after the connection has
                // finished with it.
                printer.Connection.Close();

                byte[] written = File.ReadAllBytes(path);
                Assert.Equal(ConnectionTestLabels.PplbLabel, Encoding.ASCII.GetString(written));
                Assert.Equal(queued, written);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Write_OnConnectionNotOpenOrClosed_ThrowsConnectionException()
        {
            // Never opened: PrintOut reaches TCPConnection.Write without a socket.
            var printer = new BarcodePrinter { Connection = new TCPConnection("127.0.0.1", 9100) };
            var z = ConnectionTestLabels.Pplz(printer, out _);
            // Open was never called, so no connection to port 9100 is attempted; PrintOut fails
            // inside Write.
            Assert.Throws<BarcodePrinterConnectionException>(() => z.PrintOut());

            // Opened, then closed.
            string path = Path.GetTempFileName();
            try
            {
                var file = new FileStreamConnection(path);
                file.Open();
                file.Close();
                Assert.Throws<BarcodePrinterConnectionException>(() => file.Write(new byte[] { 0x4E }));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Open_WhenNothingListens_ThrowsConnectionException()
        {
            // Starting and at once stopping a listener yields a loopback port that was just free,
            // so nothing should be listening when Open connects.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var tcp = new TCPConnection("127.0.0.1", port);
            Assert.Throws<BarcodePrinterConnectionException>(() => tcp.Open());
            Assert.False(tcp.IsConnected);

            // A file in a folder that does not exist fails the same way.
            var file = new FileStreamConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "label.prn"));
            Assert.Throws<BarcodePrinterConnectionException>(() => file.Open());
            Assert.False(file.IsConnected);
        }
    }
}
