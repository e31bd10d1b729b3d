/*
 * Checks the PPLZ builder: each label framed in ^XA/^XZ, sending through a file connection, images
 * in every PPLZDataFormat and as a stored graphic, rotated text graphics, long runs in compressed
 * hex, stored formats, serialized fields and refused arguments. Crc and Expand recompute the
 * trailer checksum and the uncompressed rows independently, so several expected strings are
 * checked against a second calculation and not only against literals. Each test starts from a
 * fresh PPLZ, and ToArray(true) empties the queue between the formats in Job5.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BarcodePrinter_API.Comm;
using BarcodePrinter_API.Emulation.PPLZ;
using Xunit;
using static BarcodePrinter_API.Tests.PPLBTests;

namespace BarcodePrinter_API.Tests
{
    public class PPLZTests
    {
        /// <summary>
        /// CRC-16-CCITT (XMODEM), as ZPL II specifies it for the B64 and Z64 trailers.
        /// </summary>
        private static string Crc(string text)
        {
            // Starts at 0 and, for each char, XORs it into the high byte, then shifts eight times,
            // XORing 0x1021 whenever the top bit falls out; the masks keep the value at 16 bits.
            int crc = 0;
            foreach (char c in text)
            {
                crc ^= c << 8;
                for (int i = 0; i < 8; i++)
                    crc = ((crc & 0x8000) != 0) ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            // Four uppercase hex digits, the form the B64 and Z64 trailers use.
            return crc.ToString("X4");
        }

        /// <summary>
        /// Expands compressed ASCII hex back to hex rows of the given length.
        /// </summary>
        private static List<string> Expand(string data, int rowLength)
        {
            var rows = new List<string>();
            string row = "";
            int count = 0;
            foreach (char c in data)
            {
                // A ':' repeats the previous row; Last throws if no row came before it.
                if (c == ':')
                {
                    rows.Add(rows.Last());
                    continue;
                }
                // G to Y add 1 to 19 and g to z add 20 to 400 to the pending count, so letters
                // combine: "zp" is 400 + 200 = 600.
                if (c >= 'G' && c <= 'Y') { count += c - 'G' + 1; continue; }
                if (c >= 'g' && c <= 'z') { count += (c - 'g' + 1) * 20; continue; }
                // A char with no count before it stands once.
                row += new string(c, Math.Max(count, 1));
                count = 0;
                // A row is complete only when it reaches rowLength exactly.
                if (row.Length == rowLength) { rows.Add(row); row = ""; }
            }
            // Leftover chars would mean the data did not divide into whole rows.
            Assert.Equal("", row);
            return rows;
        }

        [Fact]
        public void Job4_LabelIsFramedAndSetPrintOutEndsIt()
        {
            var pplz = new PPLZ();
            pplz.SetUtil.SetUnit(PPLZUnitType.Dot);
            pplz.SetUtil.SetLabelLength(400);
            pplz.SetUtil.SetPrintWidth(800);
            // Width 20 and height 30 go out height first, as ^AAN,30,20.
            pplz.TextUtil.PrintText(10, 20, PPLZOrient.Clockwise_0_Degrees, PPLZFont.Font_A, 20, 30, Ascii("HELLO"), 0);
            // The 6 is written as 3.0 here and 4 as 2.0 in SerializedFieldsGetMaskAndSignedStep;
            // the 'y' flag is written as Y.
            pplz.BarcodeUtil.PrintOneDBarcode(10, 60, PPLZOrient.Clockwise_0_Degrees, 2, 6, 80, PPLZBarCodeType.Code_128, 0, Ascii("12345"), 'y', 'N', 'N', 'N', 'N');
            pplz.BarcodeUtil.PrintQRCode(300, 60, PPLZQRCodeModel.Model_2, 4, PPLZQRCodeErrCorrect.Standard, Ascii("QR"), 0);
            pplz.GraphicsUtil.PrintLine(10, 160, 300, 3);
            pplz.GraphicsUtil.PrintBox(5, 5, 400, 200, 2);
            pplz.SetUtil.SetPrintOut(2, 0, 0, false);

            // SetPrintOut closes the label and opens the next; with nothing after it that
            // trailing ^XA is dropped and no second ^XZ is added.
            const string expected =
                "^XA\r\n" +
                "^MUD\r\n^LL400\r\n^PW800\r\n" +
                "^FO10,20^AAN,30,20^FDHELLO^FS\r\n" +
                "^FO10,60^BY2,3.0^BCN,80,Y,N,N,N^FD12345^FS\r\n" +
                "^FO300,60^BQN,2,4^FDMA,QR^FS\r\n" +
                "^FO10,160^GB300,3,3^FS\r\n" +
                "^FO5,5^GB400,200,2^FS\r\n" +
                "^PQ2,0,0,Y\r\n^XZ\r\n";
            Assert.Equal(expected, Text(pplz.IOUtil.ToArray()));

            string path = Path.GetTempFileName();
            try
            {
                // The connection writes into the temp file, which is read back below and must
                // equal the queued text.
                var printer = new BarcodePrinter { Connection = new FileStreamConnection(path, false) };
                printer.Connection.Open();
                // Setting Parent lets PrintOut send the queue through this printer's open
                // connection.
                pplz.Parent = printer;
                pplz.PrintOut();
                printer.Connection.Close();

                Assert.Equal(expected, File.ReadAllText(path));
                // After PrintOut sends the data, the queue is empty and ToArray returns null.
                Assert.Null(pplz.IOUtil.ToArray());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Job5_ImagesInEachDataFormatAndStored()
        {
            var pplz = new PPLZ();
            var printed = new Dictionary<PPLZDataFormat, string>();
            using (Bitmap bitmap = SmallBitmap())
            {
                // Prints the bitmap once in each PPLZDataFormat; ToArray(true) empties the queue,
                // so each label holds one image.
                foreach (PPLZDataFormat format in Enum.GetValues(typeof(PPLZDataFormat)))
                {
                    pplz.GraphicsUtil.PrintGraphic(5, 6, bitmap, format);
                    string label = Text(pplz.IOUtil.ToArray(true));
                    // Every format goes in the ASCII form with the raw byte count and 2 bytes a row.
                    Assert.StartsWith("^XA\r\n^FO5,6^GFA,6,6,2,", label);
                    Assert.EndsWith("\r\n^XZ\r\n", label);
                    // 22 is the length of "^XA\r\n^FO5,6^GFA,6,6,2," and 7 that of "\r\n^XZ\r\n",
                    // so only the image data remains.
                    printed[format] = label.Substring(22, label.Length - 22 - 7);
                }
                // Dram is written as R: and the name gets .GRF, as the last assertion shows.
                pplz.GraphicsUtil.StoreGraphic(bitmap, PPLZStorage.Dram, "LOGO");
            }

            // Rows 80 40 / 00 00 / 00 00: "0000" is four '0's ("J0"), the third row repeats (":").
            Assert.Equal("804000000000", printed[PPLZDataFormat.Hex]);
            // 'J' is a count of 4, so "J0" is the row "0000".
            Assert.Equal("8040J0:", printed[PPLZDataFormat.Hex_Compressed]);
            Assert.Equal(new[] { "8040", "0000", "0000" }, Expand("8040J0:", 4));

            // B64 and Z64 end with the CRC of their Base64 text.
            Assert.Equal(":B64:gEAAAAAA:" + Crc("gEAAAAAA"), printed[PPLZDataFormat.Base64]);
            string[] z64 = printed[PPLZDataFormat.Base64_LZ77].Split(':');
            Assert.Equal(new[] { "", "Z64" }, z64.Take(2));
            Assert.Equal(Crc(z64[2]), z64[3]);
            byte[] block = Convert.FromBase64String(z64[2]);
            // 78 9C is a zlib header; DeflateStream reads raw deflate, so the block is read from
            // offset 2.
            Assert.Equal(new byte[] { 0x78, 0x9C }, block.Take(2));
            using (var inflate = new DeflateStream(new MemoryStream(block, 2, block.Length - 2), CompressionMode.Decompress))
            using (var raw = new MemoryStream())
            {
                inflate.CopyTo(raw);
                Assert.Equal(new byte[] { 0x80, 0x40, 0, 0, 0, 0 }, raw.ToArray());
            }

            // ~DG takes the total of 6 and the 2 bytes a row, then compressed hex, and sits in its
            // own ^XA/^XZ.
            Assert.Equal("^XA\r\n~DGR:LOGO.GRF,6,2,8040J0:\r\n^XZ\r\n", Text(pplz.IOUtil.ToArray(true)));
        }

        [Fact]
        public void Job5_TextGraphicTurnedAQuarterSwapsWidthAndHeight()
        {
            var pplz = new PPLZ();
            pplz.TextUtil.PrintTextGraphic(0, 0, "DejaVu Sans", 12, false, false, false, false, "Hello", PPLZDataFormat.Hex, PPLZOrient.Clockwise_0_Degrees, 0);
            // Split on commas, [2] is the byte count, [4] the bytes a row and [5] the hex followed
            // by the trailer.
            string[] upright = Text(pplz.IOUtil.ToArray(true)).Split(',');
            pplz.TextUtil.PrintTextGraphic(0, 0, "DejaVu Sans", 12, false, false, false, false, "Hello", PPLZDataFormat.Hex, PPLZOrient.Clockwise_90_Degrees, 0);
            string[] turned = Text(pplz.IOUtil.ToArray(true)).Split(',');

            // "^XA\r\n^FO0,0^GFA,<bytes>,<bytes>,<bytes a row>,<hex>\r\n^XZ\r\n"
            int uprightRowBytes = int.Parse(upright[4]), uprightRows = int.Parse(upright[2]) / uprightRowBytes;
            int turnedRowBytes = int.Parse(turned[4]), turnedRows = int.Parse(turned[2]) / turnedRowBytes;
            // A row holds 8 dots a byte, so a quarter turn makes the old row count the new width:
            // e.g. 16 upright rows give (16 + 7) / 8 = 2 bytes a row.
            Assert.True(uprightRows < uprightRowBytes * 8, "text is wider than tall");
            Assert.Equal((uprightRows + 7) / 8, turnedRowBytes);
            // The turned height is the upright width in dots less up to 7 padding bits, so 5 bytes
            // a row allow 33 to 40 rows.
            Assert.InRange(turnedRows, uprightRowBytes * 8 - 7, uprightRowBytes * 8);
            // Some hex digit before the CR is not 0, so the turned image is not blank.
            Assert.Contains(turned[5].Split('\r')[0], c => c != '0');
        }

        [Fact]
        public void CompressedHexCountsRunsLongerThan400()
        {
            var pplz = new PPLZ();
            // The new 2400 x 2 bitmap comes out with every bit 0 here.
            using (Bitmap blank = new Bitmap(2400, 2))
            {
                pplz.GraphicsUtil.PrintGraphic(0, 0, blank, PPLZDataFormat.Hex_Compressed);
            }

            // A 2400-dot row is 600 hex '0's: 'z' (400) and 'p' (200) before the character.
            string label = Text(pplz.IOUtil.ToArray());
            // 2400 dots are 300 bytes a row and 600 in all; the second row is written as the ':'
            // repeat.
            Assert.Equal("^XA\r\n^FO0,0^GFA,600,600,300,zp0:\r\n^XZ\r\n", label);
            Assert.Equal(new[] { new string('0', 600), new string('0', 600) }, Expand("zp0:", 600));
        }

        [Fact]
        public void Job6_StoredFormatIsRecalledAndDeleted()
        {
            var pplz = new PPLZ();
            // Flash is written as drive E: with .ZPL added; the stored format gets its own
            // ^XA/^XZ, and the recall and delete share the next label.
            pplz.FormatUtil.StoreFormatStart(PPLZStorage.Flash, "SHIP");
            // Clockwise_90_Degrees and Font_Zero appear as 0 and R in ^A0R.
            pplz.TextUtil.PrintText(10, 20, PPLZOrient.Clockwise_90_Degrees, PPLZFont.Font_Zero, 30, 30, Ascii("TO"), 0);
            pplz.FormatUtil.StoreFormatEnd();
            pplz.FormatUtil.PrintStoreFormat(PPLZStorage.Flash, "SHIP");
            pplz.FormatUtil.DeleteStoreFormat(PPLZStorage.Flash, "SHIP");

            Assert.Equal(
                "^XA\r\n^DFE:SHIP.ZPL\r\n^FO10,20^A0R,30,30^FDTO^FS\r\n^XZ\r\n" +
                "^XA\r\n^XFE:SHIP.ZPL\r\n^IDE:SHIP.ZPL\r\n^XZ\r\n",
                Text(pplz.IOUtil.ToArray()));
        }

        [Fact]
        public void SerializedFieldsGetMaskAndSignedStep()
        {
            var pplz = new PPLZ();
            // A step of -5 adds ^SF after the data; its mask has % for the letters and D for the
            // digits of "AB12".
            pplz.TextUtil.PrintText(0, 0, PPLZOrient.Clockwise_0_Degrees, PPLZFont.Font_A, 10, 10, Ascii("AB12"), -5);
            // Step 3 gives mask DDDD for "0009"; the flags 'N' and 'Y' become ^B3N,N,50,Y,N.
            pplz.BarcodeUtil.PrintOneDBarcode(0, 0, PPLZOrient.Clockwise_0_Degrees, 2, 4, 50, PPLZBarCodeType.Code_39, 3, Ascii("0009"), 'N', 'Y', 'N', 'N', 'N');

            Assert.Equal(
                "^XA\r\n" +
                "^FO0,0^AAN,10,10^FDAB12^SF%%DD,-5^FS\r\n" +
                "^FO0,0^BY2,2.0^B3N,N,50,Y,N^FD0009^SFDDDD,3^FS\r\n" +
                "^XZ\r\n",
                Text(pplz.IOUtil.ToArray()));
        }

        [Fact]
        public void BadArgumentsAreRefusedAndQueueNothing()
        {
            var pplz = new PPLZ();
            // Each call breaks one rule, e.g. a height of 100, 'X' as a barcode flag, a newline as
            // the hex indicator, an 11-character name, an 11 beside the graphic name, or null
            // data.
            Action[] calls =
            {
                () => pplz.TextUtil.PrintText(0, 0, PPLZOrient.Clockwise_0_Degrees, PPLZFont.Font_A, 10, 100, Ascii("A"), 0),
                () => pplz.BarcodeUtil.PrintOneDBarcode(0, 0, PPLZOrient.Clockwise_0_Degrees, 2, 4, 50, PPLZBarCodeType.Code_128, 0, Ascii("1"), 'X', 'N', 'N', 'N', 'N'),
                () => pplz.BarcodeUtil.PrintMaxiCode(0, 0, PPLZMaxiCodeMode.Mode_3, 1, 840, null, Ascii("1"), 0),
                () => pplz.SetUtil.SetHexIndicator('\n'),
                () => pplz.FormatUtil.StoreFormatStart(PPLZStorage.Dram, "TOOLONGNAME"),
                () => pplz.GraphicsUtil.PrintStoreGraphic(0, 0, PPLZStorage.Dram, "LOGO", 11, 1),
                () => pplz.IOUtil.AppendData(null, 0, 0),
            };
            foreach (Action call in calls)
            {
                // A refused call throws before queuing anything, so the queue stays empty and
                // ToArray returns null.
                Assert.Throws<BarcodePrinterIllegalArgumentException>(call);
            }
            Assert.Null(pplz.IOUtil.ToArray());
        }
    }
}
