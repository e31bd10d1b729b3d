/*
 * Checks the PPLB builder by queuing commands through its utility objects on a fresh PPLB and
 * comparing IOUtil.ToArray with the expected command text, one CRLF after each command. The tests
 * cover a full label, stored and inline images and rendered text, a stored form with a variable
 * and a counter, and arguments that must be refused. Ascii, Text and SmallBitmap are also used by
 * IOTests and PPLZTests through using static.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using BarcodePrinter_API.Comm;
using BarcodePrinter_API.Emulation.PPLB;
using Xunit;

namespace BarcodePrinter_API.Tests
{
    public class PPLBTests
    {
        internal static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        /// <summary>
        /// ASCII decoding is enough for the command text; binary image data is compared as bytes
        /// instead.
        /// </summary>
        internal static string Text(byte[] data) => Encoding.ASCII.GetString(data);

        /// <summary>
        /// 10 x 3 pixels: row 0 has its first and last pixel black, rows 1 and 2 are white.
        /// As mono rows (dark = 1) that is 80 40 / 00 00 / 00 00; the 6 bits after x = 9 pad.
        /// </summary>
        internal static Bitmap SmallBitmap()
        {
            Bitmap bitmap = new Bitmap(10, 3);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Paints all 30 pixels white first, so only the two SetPixel calls below are dark.
                g.Clear(Color.White);
            }
            // Pixel 0 is the top bit of byte 0 (0x80) and pixel 9 is bit 6 of byte 1 (0x40),
            // giving row 0 as 80 40.
            bitmap.SetPixel(0, 0, Color.Black);
            bitmap.SetPixel(9, 0, Color.Black);
            return bitmap;
        }

        [Fact]
        public void Job1_LabelWithTextBarcodesLineAndBoxIsSentAsQueued()
        {
            var pplb = new PPLB();
            pplb.SetUtil.SetClearImageBuffer();
            // Gap_Mode with 400 and 24 becomes Q400,24; SetClearImageBuffer above gives the
            // leading N.
            pplb.SetUtil.SetLabelLength(PPLBMediaTrack.Gap_Mode, 400, 24);
            pplb.SetUtil.SetPrintWidth(800);
            pplb.TextUtil.PrintText(10, 20, PPLBOrient.Clockwise_0_Degrees, PPLBFont.Font_3, 2, 1, false, Ascii("HELLO"));
            // Code_128_Auto_Mode is written as type 1, and the true flag as B; false gives N, as
            // Job3 shows.
            pplb.BarcodeUtil.PrintOneDBarcode(10, 60, PPLBOrient.Clockwise_0_Degrees, PPLBBarCodeType.Code_128_Auto_Mode, 2, 4, 80, true, Ascii("12345"));
            // Model_2, size 4 and Standard are written as m2, s4 and eM.
            pplb.BarcodeUtil.PrintQRCode(300, 60, PPLBQRCodeModel.Model_2, 4, PPLBQRCodeErrCorrect.Standard, Ascii("QR"));
            // Draw_Black turns the line into an LO command with the four numbers unchanged.
            pplb.GraphicsUtil.PrintLine(10, 160, 300, 3, PPLBDraw.Draw_Black);
            pplb.GraphicsUtil.PrintBox(5, 5, 400, 200, 2);
            pplb.SetUtil.SetPrintOut(1, 1);

            // The A command takes the width multiplier (2) before the height multiplier (1); the X
            // command takes the box's end positions, 5 + 400 and 5 + 200.
            const string expected =
                "N\r\nQ400,24\r\nq800\r\n" +
                "A10,20,0,3,2,1,N,\"HELLO\"\r\n" +
                "B10,60,0,1,2,4,80,B,\"12345\"\r\n" +
                "b300,60,Q,m2,s4,eM,\"QR\"\r\n" +
                "LO10,160,300,3\r\n" +
                "X5,5,2,405,205\r\n" +
                "P1,1\r\n";
            Assert.Equal(expected, Text(pplb.IOUtil.ToArray()));
        }

        [Fact]
        public void Job2_StoredAndInlineImagesAndTextGraphics()
        {
            var pplb = new PPLB();
            using (Bitmap bitmap = SmallBitmap())
            {
                pplb.GraphicsUtil.StoreGraphic(bitmap, "LOGO");
                pplb.GraphicsUtil.PrintStoreGraphic(5, 6, "LOGO");
                pplb.GraphicsUtil.PrintGraphic(5, 6, bitmap);
            }
            // A named delete is queued as two identical GK lines while "*" gives one, as FK is
            // doubled for forms in Job3.
            pplb.GraphicsUtil.DeleteStoreGraphic("LOGO");
            pplb.GraphicsUtil.DeleteStoreGraphic("*");
            // ToArray(true) also empties the queue, which is why the later ToArray(true) calls
            // start at the newly queued command.
            byte[] data = pplb.IOUtil.ToArray(true);

            // GM: a 128-byte PCX header, then RLE lines of 2 bytes where black is 0: 7F BF, and
            // the two white lines as runs of two FF.
            byte[] gm = Ascii("GM\"LOGO\"134\r\n");
            // The PCX length 134 is the 128-byte header plus the six RLE bytes.
            Assert.Equal(gm, data.Take(gm.Length));
            byte[] pcx = data.Skip(gm.Length).Take(134).ToArray();
            // Header bytes 0 to 3 are the 0x0A marker, version 5, RLE encoding 1 and 1 bit a
            // pixel; offsets 8 and 10 hold the last x (9) and last y (2), 65 the plane count and
            // 66 the bytes a line.
            Assert.Equal(new byte[] { 0x0A, 5, 1, 1 }, pcx.Take(4));
            Assert.Equal(9, BitConverter.ToUInt16(pcx, 8));
            Assert.Equal(2, BitConverter.ToUInt16(pcx, 10));
            Assert.Equal(1, pcx[65]);
            Assert.Equal(2, BitConverter.ToUInt16(pcx, 66));
            // 0x7F and 0xBF are below 0xC0, so they stand as literals; 0xC2 means a run of 2 of
            // the byte after it.
            Assert.Equal(new byte[] { 0x7F, 0xBF, 0xC2, 0xFF, 0xC2, 0xFF }, pcx.Skip(128));

            // GW: 2 bytes a row, inverted mono bits, so the padding bits are 1 as well.
            string rest = Encoding.GetEncoding(28591).GetString(data, gm.Length + 134, data.Length - gm.Length - 134);
            Assert.Equal(
                "\r\n" +
                "GG5,6,\"LOGO\"\r\n" +
                "GW5,6,2,3,\u007F\u00BF\u00FF\u00FF\u00FF\u00FF\r\n" +
                "GK\"LOGO\"\r\nGK\"LOGO\"\r\n" +
                "GK\"*\"\r\n",
                rest);

            pplb.TextUtil.StoreTextGraphic("DejaVu Sans", 12, false, false, false, false, "TXT", "Hi");
            data = pplb.IOUtil.ToArray(true);
            // The header runs up to the first LF and keeps its CR, so the sum below adds 1 for the
            // LF and 2 for the closing CRLF.
            string header = Text(data.TakeWhile(b => b != '\n').ToArray());
            // The number after GM"TXT" is the PCX byte count.
            int length = int.Parse(header.Substring("GM\"TXT\"".Length).TrimEnd('\r'));
            Assert.Equal(header.Length + 1 + length + 2, data.Length);
            // The first image byte is the PCX 0x0A marker.
            Assert.Equal(0x0A, data[header.Length + 1]);

            pplb.TextUtil.PrintTextGraphic(0, 0, "DejaVu Sans", 12, true, false, false, false, "Hi", PPLBOrient.Clockwise_0_Degrees, 0);
            data = pplb.IOUtil.ToArray(true);
            // Only the first four comma fields are read: GW with x, then y, bytes a row and rows,
            // so commas inside the image bytes do not matter.
            string[] fields = Text(data).Split(',');
            Assert.Equal("GW0", fields[0]);
            // Image size is bytes a row times rows, as 2 × 3 = 6 for SmallBitmap's GW line above.
            int image = int.Parse(fields[2]) * int.Parse(fields[3]);
            int start = string.Join(",", fields.Take(4)).Length + 1;
            Assert.Equal(start + image + 2, data.Length);
            // GW stores white as 1 bits, so any byte other than 0xFF means some text was drawn.
            Assert.Contains(data.Skip(start).Take(image), b => b != 0xFF);
        }

        [Fact]
        public void Job3_StoredFormWithVariableAndCounter()
        {
            var pplb = new PPLB();
            // This one call yields both FK"SHIP" lines at the start of the expected text.
            pplb.FormUtil.DeleteStoreForm("SHIP");
            pplb.FormUtil.StoreFormStart("SHIP");
            pplb.FormUtil.SetVariable("V00", 10, PPLBFieldJustification.Left, "Name");
            pplb.FormUtil.SetCounter("C0", 5, PPLBFieldJustification.Right, -2, "Count");
            // A field name passed as a string goes out unquoted (V00), while byte data is quoted,
            // as in Job1.
            pplb.TextUtil.PrintText(10, 20, PPLBOrient.Clockwise_0_Degrees, PPLBFont.Font_2, 1, 2, false, "V00");
            // Clockwise_90_Degrees and Code_39 are written as 1 and 3.
            pplb.BarcodeUtil.PrintOneDBarcode(10, 60, PPLBOrient.Clockwise_90_Degrees, PPLBBarCodeType.Code_39, 2, 5, 50, false, "C0");
            pplb.FormUtil.StoreFormEnd();
            pplb.FormUtil.PrintStoreForm("SHIP");
            // The variable data follows a "?" line and gets a CRLF after its last value.
            pplb.FormUtil.SetDownloadVariable(Ascii("ACME\r\n001"));
            pplb.SetUtil.SetPrintOut(2, 1);

            Assert.Equal(
                "FK\"SHIP\"\r\nFK\"SHIP\"\r\n" +
                "FS\"SHIP\"\r\n" +
                "V00,10,L,\"Name\"\r\n" +
                "C0,5,R,-2,\"Count\"\r\n" +
                "A10,20,0,2,1,2,N,V00\r\n" +
                "B10,60,1,3,2,5,50,N,C0\r\n" +
                "FE\r\n" +
                "FR\"SHIP\"\r\n" +
                "?\r\nACME\r\n001\r\n" +
                "P2,1\r\n",
                Text(pplb.IOUtil.ToArray()));
        }

        [Fact]
        public void BadArgumentsAreRefusedAndQueueNothing()
        {
            var pplb = new PPLB();
            // Each call breaks one rule, e.g. an x of -1, a zero where Job1 passes a bar width of
            // 2, six data bits, an 11-character form name, a '-' in a graphic name, a file that
            // does not exist, a negative offset or a null Parent.
            Action[] calls =
            {
                () => pplb.TextUtil.PrintText(-1, 0, PPLBOrient.Clockwise_0_Degrees, PPLBFont.Font_1, 1, 1, false, Ascii("A")),
                () => pplb.TextUtil.PrintText(0, 0, PPLBOrient.Clockwise_0_Degrees, PPLBFont.Font_1, 1, 1, false, "X1"),
                () => pplb.BarcodeUtil.PrintOneDBarcode(0, 0, PPLBOrient.Clockwise_0_Degrees, PPLBBarCodeType.Code_39, 0, 2, 10, false, Ascii("1")),
                () => pplb.BarcodeUtil.PrintMaxiCode(0, 0, PPLBMaxiCodeMode.Mode_2, 1, 840, null, Ascii("1")),
                () => pplb.BarcodeUtil.PrintDataMatrix(0, 0, 9, 0, 5, false, Ascii("1")),
                () => pplb.SetUtil.SetLabelLength(PPLBMediaTrack.Gap_Mode, 400, 10),
                () => pplb.SetUtil.SetSerial(9600, SerialParity.None, 6, SerialStopBits.One),
                () => pplb.FormUtil.SetCounter("C10", 5, PPLBFieldJustification.Left, 1, ""),
                () => pplb.FormUtil.StoreFormStart("TOOLONGNAME"),
                () => pplb.GraphicsUtil.DeleteStoreGraphic("A-B"),
                () => pplb.IOUtil.AppendFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())),
                () => pplb.IOUtil.AppendData(new byte[1], -1, 1),
                () => pplb.Parent = null,
            };
            foreach (Action call in calls)
            {
                // A refused call throws BarcodePrinterIllegalArgumentException before queuing
                // anything.
                Assert.Throws<BarcodePrinterIllegalArgumentException>(call);
            }
            // With nothing queued, ToArray returns null rather than an empty array.
            Assert.Null(pplb.IOUtil.ToArray());
        }
    }
}
