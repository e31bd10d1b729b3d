/*
 * Builds drawing and graphics commands for the PPLB emulation and appends them to the owning
 * emulation's queue buffer. Each public method logs its arguments when logging is enabled. It then
 * checks coordinates and sizes against PPLB.MAX_LABEL_WH and image names through PPLB_InternalFun,
 * and throws before queuing on bad input. Images take two routes. StoreGraphic overloads load or
 * resize a Bitmap and hand it to __StoreGraphicEx, which converts it to PCX and queues it for
 * storage under a name that PrintStoreGraphic and DeleteStoreGraphic refer to later. PrintGraphic
 * overloads hand the bitmap to __PrintGraphic, which queues a monochrome raster inline at a
 * position.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;

using System.Drawing;
using System.IO;
using BarcodePrinter_API.Util;

namespace BarcodePrinter_API.Emulation.PPLB
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class PPLB_GraphicsUtil
    {
        /// <summary>
        /// Emulation that owns queueBuf; every command is appended there rather than sent
        /// immediately.
        /// </summary>
        private PPLB parent;

        /// <summary>
        /// A null emulation is rejected after it is logged, so parent is non-null once construction
        /// succeeds.
        /// </summary>
        public PPLB_GraphicsUtil(PPLB emulation)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.PPLB_GraphicsUtil()\r\n";
                message += "\temulation : ";
                if (null == emulation)
                {
                    message += "(NULL)";
                }
                else
                {
                    message += emulation.ToString();
                }
                message += "\r\n";
                LogFile.Append(message);
            }

            if (null == emulation)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            this.parent = emulation;
        }

        /// <summary>
        /// Conversion to PCX happens before anything is written, so a failure throws
        /// BarcodePrinterGeneralException and leaves the queue untouched.
        /// </summary>
        internal void __StoreGraphicEx(Bitmap bitmap, string imagename)
        {
            byte[] data = new byte[0];
            if (!PCX.ConvertBMPToPCX(bitmap, ref data))
            {
                throw new BarcodePrinterGeneralException();
            }

            // The header carries the exact PCX byte count so the printer knows how many raw bytes
            // follow, which is why the header, data and closing CRLF must be queued in this order.
            // Example: name LOGO with 1234 bytes gives GM"LOGO"1234 followed by CRLF.
            string buffer = String.Format(CultureInfo.InvariantCulture, "GM\"{0}\"{1}\r\n", imagename, data.Length);
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
            BarcodePrinter_API.Util.Out.CopyToBuffer(data, 0, data.Length, parent.queueBuf);
            buffer = "\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        /// <summary>
        /// Takes a bitmap the caller has already validated and queues it as an inline raster at
        /// x,y. Mono conversion runs first, so a failure queues nothing.
        /// </summary>
        internal void __PrintGraphic(int x, int y, Bitmap bitmap)
        {
            byte[] data = new byte[0];
            if (!BitmapEx.ConvertColorToMono(bitmap, ref data))
            {
                throw new BarcodePrinterGeneralException();
            }

            // perLine comes from BitmapEx.PerLineByte for the bitmap width, and the command states
            // it together with the height. The raster bytes follow the trailing comma directly,
            // with no separator.
            int perLine = BitmapEx.PerLineByte(bitmap.Width, 1, 1);
            string cmd = String.Format(CultureInfo.InvariantCulture, "GW{0},{1},{2},{3},", x, y, perLine, bitmap.Height);
            BarcodePrinter_API.Util.Out.CopyToBuffer(cmd, parent.queueBuf);
            // Every bit of the converted data is flipped in place before it is appended, so the
            // queued raster has the opposite polarity from what ConvertColorToMono produced.
            BitProcess.InvertBits(data, 0, data.Length);
            BarcodePrinter_API.Util.Out.AppendtoBuffer(data, parent.queueBuf);

            cmd = "\r\n";
            BarcodePrinter_API.Util.Out.CopyToBuffer(cmd, parent.queueBuf);
        }

        public void PrintLine(int x, int y, int width, int height, PPLBDraw mode)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.PrintLine()\r\n";
                message += "\tx: " + x.ToString() + "\r\n";
                message += "\ty: " + y.ToString() + "\r\n";
                message += "\twidth: " + width.ToString() + "\r\n";
                message += "\theight: " + height.ToString() + "\r\n";
                message += "\tmode: " + mode.ToString() + "\r\n";
                LogFile.Append(message);
            }

            // x and y may range from 0 to MAX_LABEL_WH, while width and height must be at least 1.
            // Enum.IsDefined rejects integers cast to PPLBDraw that name no member.
            if (0 > x || PPLB.MAX_LABEL_WH < x || 0 > y || PPLB.MAX_LABEL_WH < y
                || 1 > width || PPLB.MAX_LABEL_WH < width || 1 > height || PPLB.MAX_LABEL_WH < height
                || !Enum.IsDefined(typeof(PPLBDraw), mode))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // The mode's underlying value becomes one character placed right after L, with no
            // comma, before the coordinates.
            string buffer = String.Format(CultureInfo.InvariantCulture, "L{0}{1},{2},{3},{4}\r\n",
                            Convert.ToChar(mode), x, y, width, height);
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void PrintBox(int x, int y, int width, int height, int thickness)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.PrintBox()\r\n";
                message += "\tx: " + x.ToString() + "\r\n";
                message += "\ty: " + y.ToString() + "\r\n";
                message += "\twidth: " + width.ToString() + "\r\n";
                message += "\theight: " + height.ToString() + "\r\n";
                message += "\tthickness: " + thickness.ToString() + "\r\n";
                LogFile.Append(message);
            }

            if (0 > x || PPLB.MAX_LABEL_WH < x || 0 > y || PPLB.MAX_LABEL_WH < y
                || 1 > width || PPLB.MAX_LABEL_WH < width || 1 > height || PPLB.MAX_LABEL_WH < height
                || 1 > thickness || PPLB.MAX_LABEL_WH < thickness)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Argument order differs from the parameter order: thickness comes before width and
            // height, which the command takes as the end positions x + width and y + height.
            string buffer = String.Format(CultureInfo.InvariantCulture, "X{0},{1},{2},{3},{4}\r\n",
                            x, y, thickness, x + width, y + height);
            // Example: x 10, y 20, width 100, height 50 and thickness 2 queue X10,20,2,110,70
            // followed by CRLF.
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void StoreGraphic(string filePath, string imagename)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.StoreGraphic()\r\n";
                message += "\tfilePath: " + (String.IsNullOrEmpty(filePath) ? "(NULL)" : filePath) + "\r\n";
                message += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogFile.Append(message);
            }

            // File.Exists returns false for a null or empty path, so those paths fail here as
            // illegal arguments.
            if (!File.Exists(filePath) || !PPLB_InternalFun.__IsObjectName(imagename))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Any failure inside is rethrown as BarcodePrinterIllegalArgumentException, whether
            // the file cannot be decoded as an image or the PCX conversion fails. The original
            // exception is discarded.
            try
            {
                // The using block disposes the loaded bitmap once its data is queued, which
                // releases the hold GDI+ keeps on the source file.
                using (Bitmap srcBMP = new Bitmap(filePath))
                {
                    __StoreGraphicEx(srcBMP, imagename);
                }
            }
            catch
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
            return;
        }

        public void StoreGraphic(string filePath, string imagename, int width, int height)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.StoreGraphic()\r\n";
                message += "\tfilePath: " + (String.IsNullOrEmpty(filePath) ? "(NULL)" : filePath) + "\r\n";
                message += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                message += "\twidth: " + width.ToString() + "\r\n";
                message += "\theight: " + height.ToString() + "\r\n";
                LogFile.Append(message);
            }

            if (!File.Exists(filePath) || !PPLB_InternalFun.__IsObjectName(imagename)
                || 1 > width || PPLB.MAX_LABEL_WH < width || 1 > height || PPLB.MAX_LABEL_WH < height)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            try
            {
                using (Bitmap srcBMP = new Bitmap(filePath))
                {
                    // new Bitmap(src, width, height) scales the image to the requested size before
                    // conversion; both bitmaps are disposed when their blocks end.
                    using (Bitmap newBMP = new Bitmap(srcBMP, width, height))
                    {
                        __StoreGraphicEx(newBMP, imagename);
                    }
                }
            }
            catch
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
            return;
        }

        public void StoreGraphic(Bitmap bitmap, string imagename)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.StoreGraphic()\r\n";
                message += " bitmap: " + ((null == bitmap || typeof(System.Drawing.Bitmap) != bitmap.GetType()) ? "(NULL)" : bitmap.Width.ToString() + "x" + bitmap.Height.ToString() + " image") + "\r\n";
                message += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogFile.Append(message);
            }

            // Besides rejecting null, this requires the bitmap's runtime type to be exactly
            // Bitmap. The caller's bitmap is converted as is and is not disposed here, so the
            // caller keeps ownership.
            if (null == bitmap || typeof(System.Drawing.Bitmap) != bitmap.GetType()
                || !PPLB_InternalFun.__IsObjectName(imagename))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // There is no try block here, so a PCX conversion failure reaches the caller as
            // BarcodePrinterGeneralException, unlike in the file-path overloads.
            __StoreGraphicEx(bitmap, imagename);
            return;
        }

        public void StoreGraphic(Bitmap bitmap, string imagename, int width, int height)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.StoreGraphic()\r\n";
                message += " bitmap: " + ((null == bitmap || typeof(System.Drawing.Bitmap) != bitmap.GetType()) ? "(NULL)" : bitmap.Width.ToString() + "x" + bitmap.Height.ToString() + " image") + "\r\n";
                message += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                message += "\twidth: " + width.ToString() + "\r\n";
                message += "\theight: " + height.ToString() + "\r\n";
                LogFile.Append(message);
            }

            if (null == bitmap || typeof(System.Drawing.Bitmap) != bitmap.GetType()
                || !PPLB_InternalFun.__IsObjectName(imagename)
                || 1 > width || PPLB.MAX_LABEL_WH < width || 1 > height || PPLB.MAX_LABEL_WH < height)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Failures while resizing or converting surface as BarcodePrinterGeneralException, not
            // as an illegal-argument error. Only the resized copy is disposed, never the caller's
            // bitmap.
            try
            {
                using (Bitmap newBMP = new Bitmap(bitmap, width, height))
                {
                    __StoreGraphicEx(newBMP, imagename);
                }
            }
            catch
            {
                throw new BarcodePrinterGeneralException();
            }
            return;
        }

        public void PrintStoreGraphic(int x, int y, string imagename)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.PrintStoreGraphic()\r\n";
                message += "\tx: " + x.ToString() + "\r\n";
                message += "\ty: " + y.ToString() + "\r\n";
                message += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogFile.Append(message);
            }

            if (0 > x || PPLB.MAX_LABEL_WH < x || 0 > y || PPLB.MAX_LABEL_WH < y
                || !PPLB_InternalFun.__IsObjectName(imagename))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // This only queues a reference to a previously stored name; whether an image by that
            // name exists is not checked here. Example: x 5, y 8 and LOGO give GG5,8,"LOGO"
            // followed by CRLF.
            string buffer = String.Format(CultureInfo.InvariantCulture, "GG{0},{1},\"{2}\"\r\n", x, y, imagename);
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

        public void PrintGraphic(int x, int y, string filePath)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.PrintGraphic()\r\n";
                message += "\tx: " + x.ToString() + "\r\n";
                message += "\ty: " + y.ToString() + "\r\n";
                message += "\tfilePath: " + (String.IsNullOrEmpty(filePath) ? "(NULL)" : filePath) + "\r\n";
                LogFile.Append(message);
            }

            // Unlike the stored-image route, the file is not resized, and the raster dimensions
            // come straight from the loaded bitmap.
            if (0 > x || PPLB.MAX_LABEL_WH < x || 0 > y || PPLB.MAX_LABEL_WH < y
                || !File.Exists(filePath))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Errors from loading the file and from mono conversion are both reported as
            // BarcodePrinterIllegalArgumentException.
            try
            {
                using (Bitmap srcBMP = new Bitmap(filePath))
                {
                    __PrintGraphic(x, y, srcBMP);
                }
            }
            catch
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
        }

        public void PrintGraphic(int x, int y, Bitmap bitmap)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.PrintGraphic()\r\n";
                message += "\tx: " + x.ToString() + "\r\n";
                message += "\ty: " + y.ToString() + "\r\n";
                message += " bitmap: " + ((null == bitmap || typeof(System.Drawing.Bitmap) != bitmap.GetType()) ? "(NULL)" : bitmap.Width.ToString() + "x" + bitmap.Height.ToString() + " image") + "\r\n";
                LogFile.Append(message);
            }

            if (0 > x || PPLB.MAX_LABEL_WH < x || 0 > y || PPLB.MAX_LABEL_WH < y
                || null == bitmap || typeof(System.Drawing.Bitmap) != bitmap.GetType())
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // The caller's bitmap is passed straight through, so a mono conversion failure arrives
            // as BarcodePrinterGeneralException, and the bitmap is not disposed here.
            __PrintGraphic(x, y, bitmap);
        }

        /// <summary>
        /// "*" is allowed in the name here, like DeleteStoreForm, and as there the command is
        /// buffered twice for any name other than exactly "*".
        /// </summary>
        public void DeleteStoreGraphic(string imagename)
        {
            if (LogFile.Enabled)
            {
                string message = "PPLB.PPLB_GraphicsUtil.DeleteStoreGraphic()\r\n";
                message += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogFile.Append(message);
            }

            if (!PPLB_InternalFun.__IsObjectName(imagename, true))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
            // Example: LOGO queues the line GK"LOGO" plus CRLF twice, while "*" queues that line
            // once.
            string buffer = String.Format(CultureInfo.InvariantCulture, "GK\"{0}\"\r\n", imagename);
            if ("*" != imagename)
            {
                buffer += buffer;
            }
            BarcodePrinter_API.Util.Out.CopyToBuffer(buffer, parent.queueBuf);
        }

    }
}
