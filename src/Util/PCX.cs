using System;
using System.Drawing;
using System.IO;

namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// Writes a bitmap as a 1-bit monochrome PCX file, the image format of PPLB's GM command.
    /// </summary>
    internal static class PCX
    {
        /// <summary>
        /// A 128-byte header (version 5, RLE, 1 bit per pixel, 1 plane, an even number of bytes
        /// per line) followed by the RLE scan lines. A 0 bit is black and a 1 bit white; the
        /// padding at the end of a line is white. False when the bitmap cannot be read.
        /// </summary>
        internal static bool ConvertBMPToPCX(Bitmap bitmap, ref byte[] data)
        {
            byte[] mono = new byte[0];
            if (!BitmapEx.ConvertColorToMono(bitmap, ref mono))
                return false;

            int width = bitmap.Width;
            int height = bitmap.Height;
            int monoPerLine = BitmapEx.PerLineByte(width, 1, 1);
            int bytesPerLine = BitmapEx.PerLineByte(width, 1, 2);

            byte[] header = new byte[128];
            header[0] = 0x0A;   // PCX
            header[1] = 5;      // version
            header[2] = 1;      // RLE
            header[3] = 1;      // bits per pixel
            PutWord(header, 8, width - 1);
            PutWord(header, 10, height - 1);
            PutWord(header, 12, 203);
            PutWord(header, 14, 203);
            // Palette entry 0 black, entry 1 white.
            header[19] = header[20] = header[21] = 0xFF;
            header[65] = 1;     // planes
            PutWord(header, 66, bytesPerLine);
            PutWord(header, 68, 1);

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(header, 0, header.Length);

                byte[] line = new byte[bytesPerLine];
                for (int y = 0; y < height; y++)
                {
                    line.SetValueAll((byte)0xFF);
                    Array.Copy(mono, y * monoPerLine, line, 0, monoPerLine);
                    // The mono bits have dark as 1; PCX has black as 0. The padding bits of the
                    // mono row are 0, so they turn white here.
                    BitProcess.InvertBits(line, 0, monoPerLine);

                    // Runs stay within a scan line and are at most 63 bytes long. A single byte
                    // with its two top bits set needs a count byte too.
                    for (int i = 0; i < bytesPerLine; )
                    {
                        int run = 1;
                        while (i + run < bytesPerLine && run < 63 && line[i + run] == line[i])
                            run++;

                        if (run > 1 || (line[i] & 0xC0) == 0xC0)
                            ms.WriteByte((byte)(0xC0 | run));
                        ms.WriteByte(line[i]);
                        i += run;
                    }
                }

                data = ms.ToArray();
            }
            return true;
        }

        private static void PutWord(byte[] array, int offset, int value)
        {
            array[offset] = (byte)(value & 0xFF);
            array[offset + 1] = (byte)((value >> 8) & 0xFF);
        }
    }
}
