using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// Bitmap helpers for the graphics commands: 1-bit conversion, rendering text and rotation.
    /// </summary>
    internal static class BitmapEx
    {
        /// <summary>
        /// Converts any bitmap to one bit per pixel: rows top to bottom, PerLineByte(width, 1, 1)
        /// bytes each, the leftmost pixel in the high bit. A dark pixel is 1; transparent pixels
        /// count as white, and the padding bits at the end of a row are 0. False when the bitmap
        /// cannot be read.
        /// </summary>
        internal static bool ConvertColorToMono(Bitmap bitmap, ref byte[] data)
        {
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                int perLine = PerLineByte(width, 1, 1);
                int[] pixels = new int[width * height];

                // Drawing onto white first flattens every pixel format, palette and alpha into
                // plain 32-bit colours.
                using (Bitmap argb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(argb))
                    {
                        g.Clear(Color.White);
                        g.DrawImage(bitmap, new Rectangle(0, 0, width, height));
                    }
                    BitmapData bits = argb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), pixels, y * width, width);
                    }
                    argb.UnlockBits(bits);
                }

                byte[] mono = new byte[perLine * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = Color.FromArgb(pixels[y * width + x]);
                        // Luminance below half is dark.
                        if (c.R * 299 + c.G * 587 + c.B * 114 < 128 * 1000)
                        {
                            mono[y * perLine + (x >> 3)] |= (byte)(0x80 >> (x & 7));
                        }
                    }
                }
                data = mono;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Bytes in one row of width pixels, rounded up to a multiple of alignBytes; (100, 1, 1)
        /// gives 13.
        /// </summary>
        internal static int PerLineByte(int width, int bitsPerPixel, int alignBytes)
        {
            int bytes = (width * bitsPerPixel + 7) / 8;
            return (bytes + alignBytes - 1) / alignBytes * alignBytes;
        }

        internal static Bitmap CreateTextBitmap(string fontName, int fontSize, bool bold, bool italic, bool underline, bool strikeout, string text)
        {
            return CreateTextBitmap(fontName, fontSize, bold, italic, underline, strikeout, text, 0);
        }

        /// <summary>
        /// Black text on white, sized to the text. With width above 0 the text wraps inside that
        /// many pixels and the bitmap is that wide; 0 means no wrapping.
        /// </summary>
        internal static Bitmap CreateTextBitmap(string fontName, int fontSize, bool bold, bool italic, bool underline, bool strikeout, string text, int width)
        {
            FontStyle style = FontStyle.Regular;
            if (bold) style |= FontStyle.Bold;
            if (italic) style |= FontStyle.Italic;
            if (underline) style |= FontStyle.Underline;
            if (strikeout) style |= FontStyle.Strikeout;

            using (Font font = new Font(fontName, fontSize, style))
            {
                SizeF size;
                using (Bitmap probe = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(probe))
                {
                    size = (width > 0) ? g.MeasureString(text, font, width) : g.MeasureString(text, font);
                }

                int w = (width > 0) ? width : Math.Max(1, (int)Math.Ceiling(size.Width));
                int h = Math.Max(1, (int)Math.Ceiling(size.Height));
                Bitmap bitmap = new Bitmap(w, h);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    // Plain black pixels, without anti-aliased grey edges to be thresholded.
                    g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    g.DrawString(text, font, Brushes.Black, new RectangleF(0, 0, w, h));
                }
                return bitmap;
            }
        }

        /// <summary>
        /// A new bitmap turned clockwise by 90, 180 or 270 degrees; any other value gives an
        /// unturned copy.
        /// </summary>
        internal static Bitmap RotateToDegrees(Bitmap bitmap, int degrees)
        {
            Bitmap rotated = (Bitmap)bitmap.Clone();
            switch (degrees)
            {
                case 90:
                    rotated.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case 180:
                    rotated.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 270:
                    rotated.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }
            return rotated;
        }
    }
}
