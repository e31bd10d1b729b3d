/*
 * Checks that raw strings, byte slices and file contents queued through IOUtil land in the label
 * in call order, and that the static LogFile records calls while it is enabled. PPLZ wraps the
 * queued data in one ^XA/^XZ pair, while PPLB adds no framing of its own. The log test changes
 * process-wide LogFile settings and restores them in finally so later tests see the old path and a
 * disabled log.
 */
using System.IO;
using BarcodePrinter_API.Emulation.PPLB;
using BarcodePrinter_API.Emulation.PPLZ;
using BarcodePrinter_API.Util;
using Xunit;
using static BarcodePrinter_API.Tests.PPLBTests;

namespace BarcodePrinter_API.Tests
{
    public class IOTests
    {
        [Fact]
        public void Job7_RawDataAndFilesGoIntoTheLabel()
        {
            string path = Path.GetTempFileName();
            try
            {
                var pplz = new PPLZ();
                var pplb = new PPLB();
                File.WriteAllText(path, "^FO1,1^FDFILE^FS\r\n");
                pplz.IOUtil.AppendData("^FO0,0^FDTEXT^FS\r\n");
                // Offset 2 and count 19 take exactly "^FO2,2^FDBYTES^FS\r\n", which is 19 chars,
                // and drop the leading and trailing "xx".
                pplz.IOUtil.AppendData(Ascii("xx^FO2,2^FDBYTES^FS\r\nxx"), 2, 19);
                pplz.IOUtil.AppendFile(path);

                // The file is rewritten only after the PPLZ AppendFile, and the PPLZ output still
                // shows the first contents, so the file was read at that call.
                File.WriteAllText(path, "P1,1\r\n");
                pplb.IOUtil.AppendData("N\r\n");
                // Offset 2 and count 20 take the 20 chars of the A command line with its CRLF and
                // skip both "xx".
                pplb.IOUtil.AppendData(Ascii("xxA0,0,0,1,1,1,N,\"B\"\r\nxx"), 2, 20);
                pplb.IOUtil.AppendFile(path);

                Assert.Equal("^XA\r\n^FO0,0^FDTEXT^FS\r\n^FO2,2^FDBYTES^FS\r\n^FO1,1^FDFILE^FS\r\n^XZ\r\n", Text(pplz.IOUtil.ToArray()));
                Assert.Equal("N\r\nA0,0,0,1,1,1,N,\"B\"\r\nP1,1\r\n", Text(pplb.IOUtil.ToArray()));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Job15_EnabledLogRecordsEachCallAndItsData()
        {
            string path = Path.GetTempFileName();
            // LogFile.FilePath is static and shared by every test, so its old value is kept for
            // the finally block.
            string saved = LogFile.FilePath;
            try
            {
                LogFile.FilePath = path;
                LogFile.Enabled = true;
                var pplb = new PPLB();
                pplb.SetUtil.SetDarkness(7);
                // ToArray is logged as well, along with the data it returns; "D7\r\n" is the
                // darkness command queued above.
                pplb.IOUtil.ToArray();
                LogFile.Enabled = false;
                // Issued after logging is switched off, so "darkness: 8" must not appear in the
                // file.
                pplb.SetUtil.SetDarkness(8);

                string log = File.ReadAllText(path);
                Assert.Contains("PPLB.PPLB_SetUtil.SetDarkness()\r\n\tdarkness: 7\r\n", log);
                Assert.Contains("PPLB.PPLB_IOUtil.ToArray()", log);
                Assert.Contains("D7\r\n", log);
                Assert.DoesNotContain("darkness: 8", log);
            }
            finally
            {
                LogFile.Enabled = false;
                LogFile.FilePath = saved;
                File.Delete(path);
            }
        }
    }
}
