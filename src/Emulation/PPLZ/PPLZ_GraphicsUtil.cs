/*
 * Turns lines, boxes and images into PPLZ graphic commands and appends them to the parent PPLZ
 * object's queue buffer. Public methods log their arguments when LogFile is enabled and check
 * coordinates, names, enum values and file paths. A failed check throws
 * BarcodePrinterIllegalArgumentException before anything is written. Images become one-bit rows
 * through BitmapEx.ConvertColorToMono. __GetGraphicArray then encodes them as plain hex,
 * row-compressed hex, Base64 or deflated Base64 with a CRC-16 trailer. The result is framed either
 * as a stored ~DG object that ^XG recalls later, or as an inline ^GF field, always written as
 * header, data, then CRLF.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using System.IO.Compression;

using BarcodePrinter_API.Util;

namespace BarcodePrinter_API.Emulation.PPLZ
{
    /// <summary>
    /// 
    /// PPLZ_Graphics utility method implement
    /// 
    /// The PPLZ_Graphics utility issues PPLZ printer emulation graphics commands
    /// (lines, boxes, stored and inline images) to the buffer of the parent PPLZ object.
    /// 
    /// In the compressed hex format, ':' repeats the previous line, 'G'-'Y' give a repeat
    /// count of 1-19 and 'g'-'z' a repeat count of multiples of 20 for the following character.
    /// 
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class PPLZ_GraphicsUtil
    {
        #region Internal_Fields

        // parent PPLZ object instance referrence
        private PPLZ parent;

        #endregion

        #region Constructors_and_Destructors

        /// <summary>
        /// Every command this class builds goes to emulation.queueBuf. A null argument is logged,
        /// then rejected with BarcodePrinterIllegalArgumentException.
        /// </summary>
        public PPLZ_GraphicsUtil(PPLZ emulation)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.PPLZ_GraphicsUtil()\r\n";

                LogData += "\temulation : ";
                if (emulation == null)
                {
                    LogData += "(NULL)";
                }
                else
                {
                    LogData += emulation.ToString();
                }
                LogData += "\r\n";

                LogFile.Append(LogData);
            }

            if (emulation == null)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            this.parent = emulation;
        }

        #endregion

        #region Internal_Methods

        /// <summary>
        /// 
        /// __Draw_Box a PPLZ BOX
        /// 
        /// </summary>
        internal void __Draw_Box(int x, int y, int width, int height, int thickness)
        {
            // Both PrintLine and PrintBox end here. The invariant culture keeps the numbers free
            // of group separators whatever the process locale is.
            string out_str = String.Format(CultureInfo.InvariantCulture,
                "^FO{0},{1}^GB{2},{3},{4}^FS\r\n", x, y, width, height, thickness);

            Out.CopyToBuffer(out_str, parent.queueBuf);
        }
        
        /// <summary>
        /// Encodes one-bit image rows as hex text, row by row. A row identical to the one before
        /// becomes a single ':'. Any other row is run-length coded when that makes it shorter than
        /// 90% of its plain hex length, and written as plain hex otherwise. Rows are concatenated
        /// with no separator. monodata must hold height equal-length rows, and a height of zero
        /// throws DivideByZeroException in the first statement.
        /// </summary>
        internal byte[] __GetHexCompressArray(byte[] monodata, int width, int height)
        {
            // Row length in mono bytes; each byte later becomes two hex characters.
            int BytesCountPerLine = monodata.Length / height;

            //array pointer
            byte[] arrSrc;
            byte[] arrDes;

            // Each run of characters emits one 'z' per full 400, a multiple-of-20 letter, a 1-19
            // letter and the character itself, never more bytes than the run is long.
            byte[] arrDes_Compress_Data = new byte[BytesCountPerLine * 4];

            //two line buffers, current and previous, each with one extra byte at the end
            List<byte[]> arrLines = new List<byte[]>();

            // Each buffer holds one row of hex characters plus one spare byte for the end-of-run
            // sentinel.
            arrLines.Add(new byte[BytesCountPerLine * 2 + 1]);
            arrLines.Add(new byte[BytesCountPerLine * 2 + 1]);
            // Buffer 1 starts as the "previous row" so that row 0 is compared against it.
            arrDes = arrLines[1];

            //initial previous line
            arrDes.SetValueAll(255);

            // Only active in debug builds: confirms that the row length taken from the array size
            // matches what BitmapEx.PerLineByte gives for this width.
            Debug.Assert(BytesCountPerLine == BitmapEx.PerLineByte(width, 1, 1));
            using (MemoryStream ms = new MemoryStream())
            {
                // start_pos advances one row of mono bytes per pass, so row j is read from offset
                // j * BytesCountPerLine.
                for (int start_pos = 0, j = 0; j < height; j++, start_pos += BytesCountPerLine)
                {
                    //current line and previous line
                    arrSrc = arrLines[(j + 0) % 2];
                    // The buffers swap roles by parity: the row written into arrSrc now is the one
                    // read as arrDes on the next pass, so no row is copied.
                    arrDes = arrLines[(j + 1) % 2];

                    // Writes 2 * BytesCountPerLine hex characters into arrSrc from index 0,
                    // leaving the spare byte for the sentinel.
                    ByteArrayConverter.ToHexArray(monodata, start_pos, BytesCountPerLine, arrSrc, 0);

                    //reset the last byte in arrSrc & arrDes
                    arrSrc[arrSrc.Length - 1] = 0;
                    // The spare bytes may still hold a sentinel from an earlier pass. Zeroing both
                    // keeps ArraysEqual from reporting two identical rows as different.
                    arrDes[arrDes.Length - 1] = 0;

                    //same as previous line
                    if (arrSrc.ArraysEqual(arrDes))
                    {
                        // A repeated row costs one byte; several repeated rows in a row give
                        // consecutive ':' characters.
                        ms.WriteByte((byte)':');
                    }
                    else
                    {
                        // elemLength is the write position in the compressed buffer, and countRpt
                        // starts at 1 for arrSrc[0].
                        int elemLength = 0, countRpt = 1;
                        int hexLength = BytesCountPerLine * 2;

                        // The sentinel is set to differ from the last hex character, so the loop
                        // reaches a mismatch at i == hexLength and flushes the final run.
                        arrSrc[hexLength] = (byte)(arrSrc[hexLength - 1] + 1);
                        // i runs one past the last hex character, so the sentinel comparison
                        // closes the last run. Each mismatch emits the run that ended at i - 1.
                        for (int i = 1; i <= hexLength; i++)
                        {
                            // compute numbers of the same byte in this line
                            //
                            if (arrSrc[i] == arrSrc[i - 1])
                            {
                                // The run of identical characters grows by one.
                                countRpt++;
                            }
                            else
                            {
                                // Repeat counts add up, so a run longer than 400 first
                                // emits one 'z' (400) for each full 400.
                                for (; countRpt > 400; countRpt -= 400)
                                {
                                    // For example, a run of 450 emits one 'z' here and carries on
                                    // with 50.
                                    arrDes_Compress_Data[elemLength++] = (byte)'z';
                                }
                                // For example, a run of 45 gives longchar 2 and shortchar 5,
                                // emitted as "hK" before the character. A remaining 400 gives
                                // longchar 20 and shortchar 0, a single 'z'.
                                int shortchar = countRpt % 20, longchar = countRpt / 20;

                                // repeat count of multiples of 20: 'g'-'z'
                                //
                                if (longchar != 0)
                                {
#pragma warning disable S1854
                                    // 0x67 is ASCII 'g', so longchar 1 gives 'g' (20), 2 gives 'h'
                                    // (40), and up to 20 gives 'z' (400).
                                    arrDes_Compress_Data[elemLength++] = (byte)(0x67 + longchar - 1);
#pragma warning restore S1854
                                }

                                if (shortchar != 0)
                                {
#pragma warning disable S1854
                                    // 0x47 is ASCII 'G', so shortchar 1 gives 'G' and 10 gives
                                    // 'P'. A single character has no prefix letter only when
                                    // countRpt is 0, which never happens here.
                                    arrDes_Compress_Data[elemLength++] = (byte)(0x47 + shortchar - 1);
#pragma warning restore S1854
                                }

                                // current character
                                arrDes_Compress_Data[elemLength++] = arrSrc[i - 1];
                                // The character at i starts a new run of length 1.
                                countRpt = 1;
                            }
                        }
                        //end of loop

                        if ((double)elemLength / hexLength < 0.9)
                        {
                            // Otherwise the row is written as plain hex of hexLength characters, with
                            // no repeat letters.
                            ms.Write(arrDes_Compress_Data, 0, elemLength);
                        }
                        else //uncompress
                        {
                            // Reached when the coded row would be 90% or more of hexLength. For
                            // example, with hexLength 100, 95 coded characters fall back to this
                            // plain copy, while 85 would have been written coded.
                            ms.Write(arrSrc, 0, hexLength);
                        }
                    }
                }

                // Rows are joined with nothing between them, so the ':' markers and row lengths
                // alone tell the printer where each row starts.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Picks the data encoding for an image. monodata is the packed one-bit row data. width and
        /// height matter only for the compressed hex form, which works row by row. Any format value
        /// not listed returns null.
        /// </summary>
        internal byte[] __GetGraphicArray(byte[] monodata, int width, int height, PPLZDataFormat formatType)
        {
            string tmpString;
            byte[] tmpArray;

            Encoding enc = Encoding.ASCII;

            switch (formatType)
            {
                case PPLZDataFormat.Hex:
                    // Plain hex converts the whole buffer at once, with no row markers.
                    return ByteArrayConverter.ToHexArray(monodata);

                case PPLZDataFormat.Hex_Compressed:
                    return __GetHexCompressArray(monodata, width, height);

                case PPLZDataFormat.Base64:

                // Output is ":B64:", then the Base64 text, then ':' and the checksum, all as ASCII
                // bytes.
                using (MemoryStream ms = new MemoryStream())
                {
                    // The ":B64:" prefix marks Base64 data, and the trailer is ':' plus the CRC-16
                    // of the Base64 text as 4 uppercase hex digits.
                    tmpString = ":B64:";
                    tmpArray = enc.GetBytes(tmpString);
                    ms.Write(tmpArray, 0, tmpArray.Length);

                    tmpString = Convert.ToBase64String(monodata);
                    tmpArray = enc.GetBytes(tmpString);
                    ms.Write(tmpArray, 0, tmpArray.Length);

                    Crc16Ccitt crc16 = new Crc16Ccitt(InitialCrcValue.Zeros);
                    // tmpArray holds only the Base64 text at this point, so the checksum leaves
                    // out the prefix.
                    ushort checksum = crc16.ComputeChecksum(tmpArray);

                    // X4 pads the checksum to four uppercase hex digits; 0x1A2B becomes ":1A2B"
                    // and 0x00F0 becomes ":00F0".
                    tmpString = String.Format(CultureInfo.InvariantCulture, ":{0:X4}", checksum);
                    tmpArray = enc.GetBytes(tmpString);
                    ms.Write(tmpArray, 0, tmpArray.Length);

                    return ms.ToArray();
                }

                case PPLZDataFormat.Base64_LZ77:

                using (MemoryStream ms = new MemoryStream())
                {
                    // The ":Z64:" prefix marks compressed data; its CRC is over the Base64 text
                    // of the compressed block, as for B64.
                    tmpString = ":Z64:";
                    tmpArray = enc.GetBytes(tmpString);
                    ms.Write(tmpArray, 0, tmpArray.Length);

                    // compress image mono data, and got a standard compressed block, then output it
                    using (MemoryStream ms1 = new MemoryStream())
                    {
                        // Two header bytes are written ahead of the raw deflate output that
                        // DeflateStream produces.
                        ms1.WriteByte(0x78);
                        ms1.WriteByte(0x9c);
                        // leaveOpen is true so that closing the deflate stream flushes it without
                        // disposing ms1, which is read just after.
                        DeflateStream stream = new DeflateStream(ms1, CompressionMode.Compress, true);
                        stream.Write(monodata, 0, monodata.Length);
                        // Close must come before ToArray; until then the last compressed block may
                        // still be buffered inside DeflateStream.
                        stream.Close();

                        byte[] tmpBuffer = ms1.ToArray();
                        ms1.Close();

                        tmpString = Convert.ToBase64String(tmpBuffer, 0, tmpBuffer.Length);
                        tmpArray = enc.GetBytes(tmpString);
                        ms.Write(tmpArray, 0, tmpArray.Length);

                        Crc16Ccitt crc16 = new Crc16Ccitt(InitialCrcValue.Zeros);
                        ushort checksum = crc16.ComputeChecksum(tmpArray);

                        tmpString = String.Format(CultureInfo.InvariantCulture, ":{0:X4}", checksum);
                        tmpArray = enc.GetBytes(tmpString);
                        ms.Write(tmpArray, 0, tmpArray.Length);

                        return ms.ToArray();
                    }
                }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes a ~DG download: header, encoded data, then CRLF. The header's two numbers are the
        /// mono byte count and that count divided by the height, the bytes per row. For example, a
        /// 650-byte buffer for a 50-row image gives "…,650,13,". The encoding that follows can be
        /// any PPLZDataFormat.
        /// </summary>
        internal void __StoreGraphicEx(Bitmap bitmap, PPLZStorage storageType, string imagename, PPLZDataFormat formatType)
        {
            byte[] tmpArray = new byte[0];
            // The conversion reports failure by returning false; that case becomes
            // BarcodePrinterGeneralException. The public file overloads turn it into
            // BarcodePrinterIllegalArgumentException.
            if (!BitmapEx.ConvertColorToMono(bitmap, ref tmpArray))
            {
                throw new BarcodePrinterGeneralException();
            }

            int nWidth = bitmap.Width;
            int nHeight = bitmap.Height;

            // sending preparation command to label printer
            //
            string strCommand = String.Format(CultureInfo.InvariantCulture,
                "~DG{0}:{1}.GRF,{2},{3},", Convert.ToChar(storageType), imagename, tmpArray.Length, tmpArray.Length / nHeight);
            Out.CopyToBuffer(strCommand, parent.queueBuf);

            tmpArray = __GetGraphicArray(tmpArray, nWidth, nHeight, formatType);
            // The header is a string, while the encoded data is bytes, so it is appended with
            // AppendtoBuffer.
            Out.AppendtoBuffer(tmpArray, parent.queueBuf);

            strCommand = "\r\n";
            // The CRLF ends the ~DG data.
            Out.CopyToBuffer(strCommand, parent.queueBuf);
        }

        /// <summary>
        /// Writes an inline ^FO...^GF field at (x, y) whose data is the encoded image. Unlike
        /// __StoreGraphicEx, it takes the bytes per row from BitmapEx.PerLineByte on the width, not
        /// from length divided by height.
        /// </summary>
        internal void __PrintGraphic(int x, int y, Bitmap bitmap, PPLZDataFormat formatType)
        {
            byte[] original_data = new byte[0];
            if (!BitmapEx.ConvertColorToMono(bitmap, ref original_data))
            {
                throw new BarcodePrinterGeneralException();
            }
            byte[] formatted_data = __GetGraphicArray(original_data, bitmap.Width, bitmap.Height, formatType);

#pragma warning disable S1854
            int BytesCountPerLine = BitmapEx.PerLineByte(bitmap.Width, 1, 1);
#pragma warning restore S1854

            // out_str is assigned only for the four formats listed.
            string out_str = null;
            switch (formatType)
            {
                case PPLZDataFormat.Hex:
                case PPLZDataFormat.Hex_Compressed:
                case PPLZDataFormat.Base64:
                case PPLZDataFormat.Base64_LZ77:
                    // In the "A" (ASCII) form, both counts are the raw mono byte count; the hex
                    // text itself is longer. B64 and Z64 data stand in for the hex in this form.
                    out_str = String.Format(CultureInfo.InvariantCulture, "^FO{0},{1}^GF{2},{3},{4},{5},",
                        x, y, "A", original_data.Length, original_data.Length, BytesCountPerLine);
                    break;
            }

            // Header first, then the encoded bytes, then CRLF; the three writes must stay in this
            // order.
            Out.CopyToBuffer(out_str, parent.queueBuf);
            Out.AppendtoBuffer(formatted_data, parent.queueBuf);

            out_str = "\r\n";
            Out.CopyToBuffer(out_str, parent.queueBuf);
        }

        #endregion

        #region Public_Functions

        /// <summary>
        /// 
        /// draws a line
        /// 
        /// commands: ^FO^GB
        /// 
        /// </summary>
        public void PrintLine(int x, int y, int width, int height)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.PrintLine()\r\n";

                LogData += "\tx: " + x.ToString() + "\r\n";
                LogData += "\ty: " + y.ToString() + "\r\n";
                LogData += "\twidth: " + width.ToString() + "\r\n";
                LogData += "\theight: " + height.ToString() + "\r\n";

                LogFile.Append(LogData);
            }

            // Position may be 0 up to PPLZ.MAX_LABEL_WH, and width and height 1 up to the same
            // limit, inclusive.
            if (x < 0 || x > PPLZ.MAX_LABEL_WH ||
                    y < 0 || y > PPLZ.MAX_LABEL_WH ||
                    width < 1 || width > PPLZ.MAX_LABEL_WH||
                    height < 1 || height > PPLZ.MAX_LABEL_WH )
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // The thickness is the smaller side, so the box is filled solid: a width of 200 and
            // height of 3 gives thickness 3, a horizontal bar.
            __Draw_Box(x, y, width, height, width > height?height:width);
        }

        /// <summary>
        /// 
        /// draws a box
        /// 
        /// commands: ^FO^GB
        /// 
        /// </summary>
        public void PrintBox(int x, int y, int width, int height, int thickness)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.PrintBox()\r\n";

                LogData += "\tx: " + x.ToString() + "\r\n";
                LogData += "\ty: " + y.ToString() + "\r\n";
                LogData += "\twidth: " + width.ToString() + "\r\n";
                LogData += "\theight: " + height.ToString() + "\r\n";
                LogData += "\tthickness: " + thickness.ToString() + "\r\n";

                LogFile.Append(LogData);
            }

            // Thickness must be at least 1 and has the same upper limit as the sides; it is not
            // checked against width or height.
            if (x < 0 || x > PPLZ.MAX_LABEL_WH ||
                    y < 0 || y > PPLZ.MAX_LABEL_WH ||
                    width < 1 || width > PPLZ.MAX_LABEL_WH||
                    height < 1 || height > PPLZ.MAX_LABEL_WH ||
                    thickness < 1 || thickness > PPLZ.MAX_LABEL_WH)
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            __Draw_Box(x, y, width, height, thickness);
        }

        /// <summary>
        /// 
        /// Store a image
        /// 
        /// commands: ~DG
        /// 
        /// </summary>
        public void StoreGraphic(string filePath, PPLZStorage storageType, string imagename)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.StoreGraphic()\r\n";

                LogData += "\tfilePath: " + (String.IsNullOrEmpty(filePath) ? "(NULL)" : filePath) + "\r\n";
                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";

                LogFile.Append(LogData);
            }

            // File.Exists is false for a null or empty path, so those are rejected here too.
            if (!File.Exists(filePath) ||
                    !PPLZ_InternalFun.__IsObjectName(imagename) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Any exception from loading the file or from __StoreGraphicEx, including a failed
            // mono conversion, surfaces as BarcodePrinterIllegalArgumentException.
            try
            {
                using (Bitmap bitmap = new Bitmap(filePath))
                {
                    // This overload has no format argument, so it always sends row-compressed hex.
                    __StoreGraphicEx(bitmap, storageType, imagename, PPLZDataFormat.Hex_Compressed);
                }
            }
            catch
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
        }

        /// <summary>
        /// Same as the overload above, with the data encoding chosen by the caller and checked with
        /// Enum.IsDefined.
        /// </summary>
        public void StoreGraphic(string filePath, PPLZStorage storageType, string imagename, PPLZDataFormat formatType)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.StoreGraphic()\r\n";

                LogData += "\tfilePath: " + (String.IsNullOrEmpty(filePath) ? "(NULL)" : filePath) + "\r\n";
                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogData += "\tformatType: " + formatType.ToString() + "\r\n";

                LogFile.Append(LogData);
            }

            if (!File.Exists(filePath) ||
                    !PPLZ_InternalFun.__IsObjectName(imagename) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType) ||
                    !Enum.IsDefined(typeof(PPLZDataFormat), formatType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            try
            {
                using (Bitmap bitmap = new Bitmap(filePath))
                {
                    __StoreGraphicEx(bitmap, storageType, imagename, formatType);
                }
            }
            catch
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
        }

        /// <summary>
        /// The exact-type check rejects classes derived from Bitmap. Without a try block, a
        /// BarcodePrinterGeneralException from a failed conversion reaches the caller unchanged.
        /// </summary>
        public void StoreGraphic(Bitmap bitmap, PPLZStorage storageType, string imagename)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.StoreGraphic()\r\n";

                LogData += " bitmap: " + ((bitmap == null || bitmap.GetType() != typeof(Bitmap)) ?
                    "(NULL)" : bitmap.Width.ToString() + "x" + bitmap.Height.ToString() + " image") + "\r\n";
                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";

                LogFile.Append(LogData);
            }

            if (bitmap == null || bitmap.GetType() != typeof(Bitmap) ||
                    !PPLZ_InternalFun.__IsObjectName(imagename) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Defaults to row-compressed hex, like the file overload without a format.
            __StoreGraphicEx(bitmap, storageType, imagename, PPLZDataFormat.Hex_Compressed);
        }

        public void StoreGraphic(Bitmap bitmap, PPLZStorage storageType, string imagename, PPLZDataFormat formatType)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.StoreGraphic()\r\n";

                LogData += " bitmap: " + ((bitmap == null || bitmap.GetType() != typeof(Bitmap)) ?
                    "(NULL)" : bitmap.Width.ToString() + "x" + bitmap.Height.ToString() + " image") + "\r\n";
                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogData += "\tformatType: " + formatType.ToString() + "\r\n";

                LogFile.Append(LogData);
            }
            if (bitmap == null || bitmap.GetType() != typeof(Bitmap) ||
                    !PPLZ_InternalFun.__IsObjectName(imagename) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType) ||
                    !Enum.IsDefined(typeof(PPLZDataFormat), formatType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
            __StoreGraphicEx(bitmap, storageType, imagename, formatType);
        }

        /// <summary>
        /// 
        /// recall stored image
        /// 
        /// horizontal and vertical magnification factors from 1-10 are supported
        /// 
        /// commands: ^XG
        /// 
        /// </summary>
        public void PrintStoreGraphic(int x, int y,
                                PPLZStorage storageType, string imagename, int horizontal, int vertical)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.PrintStoreGraphic()\r\n";

                LogData += "\tx: " + x.ToString() + "\r\n";
                LogData += "\ty: " + y.ToString() + "\r\n";
                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
                LogData += "\thorizontal: " + horizontal.ToString() + "\r\n";
                LogData += "\tvertical: " + vertical.ToString() + "\r\n";

                LogFile.Append(LogData);
            }
            // Both magnification factors are limited to 1 through 10.
            if (x < 0 || x > PPLZ.MAX_LABEL_WH ||
                    y < 0 || y > PPLZ.MAX_LABEL_WH ||
                    !PPLZ_InternalFun.__IsObjectName(imagename) ||
                    horizontal < 1 || horizontal > 10 ||
                    vertical < 1 || vertical > 10 ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // The ".GRF" extension and storage character match the ~DG header written by
            // __StoreGraphicEx, so the same storage value and name recall that image.
            string out_str = String.Format(CultureInfo.InvariantCulture,
                "^FO{0},{1}^XG{2}:{3}.GRF,{4},{5}^FS\r\n", x, y,
                Convert.ToChar(storageType), imagename, horizontal, vertical);

            Out.CopyToBuffer(out_str, parent.queueBuf);
        }

        /// <summary>
        /// 
        /// Loads a image and writes the image command to buffer
        /// 
        /// commands: ^FO^GF
        /// </summary>
        public void PrintGraphic(int x, int y, string filePath, PPLZDataFormat formatType)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.PrintGraphic()\r\n";

                LogData += "\tx: " + x.ToString() + "\r\n";
                LogData += "\ty: " + y.ToString() + "\r\n";
                LogData += "\tfilePath: " + (String.IsNullOrEmpty(filePath) ? "(NULL)" : filePath) + "\r\n";
                LogData += "\tformatType: " + formatType.ToString() + "\r\n";

                LogFile.Append(LogData);
            }

            if (x < 0 || x > PPLZ.MAX_LABEL_WH ||
                    y < 0 || y > PPLZ.MAX_LABEL_WH ||
                    !File.Exists(filePath) ||
                    !Enum.IsDefined(typeof(PPLZDataFormat), formatType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Load and encode errors are reported as BarcodePrinterIllegalArgumentException, as in
            // StoreGraphic.
            try
            {
                using (Bitmap bitmap = new Bitmap(filePath))
                {
                    __PrintGraphic(x, y, bitmap, formatType);
                }
            }
            catch
            {
                throw new BarcodePrinterIllegalArgumentException();
            }
        }

        public void PrintGraphic(int x, int y, Bitmap bitmap, PPLZDataFormat formatType)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.PrintGraphic()\r\n";

                LogData += "\tx: " + x.ToString() + "\r\n";
                LogData += "\ty: " + y.ToString() + "\r\n";
                LogData += " bitmap: " + ((bitmap == null || bitmap.GetType() != typeof(Bitmap)) ?
                    "(NULL)" : bitmap.Width.ToString() + "x" + bitmap.Height.ToString() + " image") + "\r\n";
                LogData += "\tformatType: " + formatType.ToString() + "\r\n";

                LogFile.Append(LogData);
            }

            if (x < 0 || x > PPLZ.MAX_LABEL_WH ||
                    y < 0 || y > PPLZ.MAX_LABEL_WH ||
                    bitmap == null || bitmap.GetType() != typeof(Bitmap) ||
                    !Enum.IsDefined(typeof(PPLZDataFormat), formatType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Unlike the file overload, exceptions from __PrintGraphic are not wrapped here.
            __PrintGraphic(x, y, bitmap, formatType);
        }

        /// <summary>
        /// 
        /// delete stored image
        /// 
        /// commands: ^ID
        /// </summary>
        public void DeleteStoreGraphic(PPLZStorage storageType, string imagename)
        {
            if (LogFile.Enabled)
            {
                string LogData = "PPLZ.PPLZ_GraphicsUtil.DeleteStoreGraphic()\r\n";

                LogData += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogData += "\timagename: " + (String.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";

                LogFile.Append(LogData);
            }

            // Passes true as the second argument to __IsObjectName, as DeleteStoreFormat does,
            // unlike the store and print paths.
            if (!PPLZ_InternalFun.__IsObjectName(imagename, true) ||
                    !Enum.IsDefined(typeof(PPLZStorage), storageType))
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Targets name.GRF on the given storage, the same object StoreGraphic creates.
            string out_str = String.Format(CultureInfo.InvariantCulture,
                "^ID{0}:{1}.GRF\r\n",Convert.ToChar(storageType), imagename);

            Out.CopyToBuffer(out_str, parent.queueBuf);
        }
        #endregion
    }
}
