/*
 * Produces PPLB text output in two ways: printer-font text commands written to the parent
 * emulation's queue buffer, and text rendered into bitmaps handed to the parent's graphics
 * utility. Both PrintText overloads write one A command in three pieces: the field header, then
 * either raw data bytes in quotes or an unquoted variable or counter name, then CRLF. The
 * text-graphic methods render with BitmapEx.CreateTextBitmap, and for the orientation-aware
 * overloads rotate the bitmap. The result is then either stored under an image name or printed at
 * a position. Every method validates before queuing anything, and the bitmap methods turn any
 * failure into BarcodePrinterGeneralException.
 */
using System.Runtime.InteropServices;
using BarcodePrinter_API.Util;
using System.Drawing;
using System;

namespace BarcodePrinter_API.Emulation.PPLB {
    /// <summary>
    /// AutoDispatch exposes the class to COM clients through late-bound IDispatch calls.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
public class PPLB_TextUtil {
        #region Private members
        /// <summary>
        /// Owning emulation; supplies queueBuf for text commands and GraphicsUtil for rendered
        /// text, and is never null once constructed.
        /// </summary>
        private PPLB parent;
        #endregion
        #region Construct and Destruct
        /// <summary>
        /// Logs before checking, so a null argument is still recorded as "(NULL)" before the
        /// constructor throws.
        /// </summary>
        public PPLB_TextUtil(PPLB emulation) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_TextUtil.PPLB_TextUtil()\r\n";
                buf += "\temulation : ";
                if (emulation == null) {
                    buf += "(NULL)";
                }
                else {
                    buf += emulation.ToString();
                }
                buf += "\r\n";
                LogFile.Append(buf);
            }

            if (emulation == null) {
                throw new BarcodePrinterIllegalArgumentException();
            }
            parent = emulation;
        }
        #endregion
        #region Internal Functions
        /// <summary>
        /// Shared by both PrintText overloads to pick the final option letter of the A command. It
        /// is static internal, so other types in the assembly can reuse it without an instance.
        /// </summary>
        static internal char __ConvertReverseImageCommand(bool reverseImage) {
            // A command: 
            // N = Normal 
            // R = Reverse (Like- negative) 
            return ((reverseImage == true) ? 'R' : 'N');
        }
        #endregion
        #region Public Members: Text
        /// <summary>
        /// Example: x=50, y=100, widthMultiple 1, heightMultiple 2, not reversed, data bytes "ABC".
        /// This queues "A50,100,&lt;orient&gt;,&lt;font&gt;,1,2,N,\"ABC\"\r\n", where orient and
        /// font are the characters given by the enums' numeric values.
        /// </summary>
        public void PrintText(int x, int y, PPLBOrient orient, PPLBFont font, int widthMultiple, int heightMultiple, bool reverseImage, byte[] data) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_TextUtil.PrintText()\r\n";
                buf += "\tx: " + x.ToString() + "\r\n";
                buf += "\ty: " + y.ToString() + "\r\n";
                buf += "\torient: " + orient.ToString() + "\r\n";
                buf += "\tfont: " + font.ToString() + "\r\n";
                buf += "\twidthMultiple: " + widthMultiple.ToString() + "\r\n";
                buf += "\theightMultiple: " + heightMultiple.ToString() + "\r\n";
                buf += "\treverseImage: " + reverseImage.ToString() + "\r\n";
                buf += "\tdata: ";
                // The data is logged as raw bytes through the byte overload of LogFile.Append
                // rather than being converted to a string.
                if (data == null) {
                    buf += "(NULL)";
                    LogFile.Append(buf);
                }
                else {
                    LogFile.Append(buf);
                    LogFile.Append(data, 0, data.Length);
                }
                buf = "\r\n";
                LogFile.Append(buf);
            }

            // Both positions must be 0..MAX_LABEL_WH and both multipliers 1..MAX_MULTIPLE_WH. Data
            // must be non-null and non-empty, and both enums must hold defined values.
            if (x < 0 || x > PPLB.MAX_LABEL_WH || y < 0 || y > PPLB.MAX_LABEL_WH ||
                widthMultiple < 1 || widthMultiple > PPLB.MAX_MULTIPLE_WH ||
                heightMultiple < 1 || heightMultiple > PPLB.MAX_MULTIPLE_WH ||
                data == null || data.Length == 0 ||
                Enum.IsDefined(typeof(PPLBOrient), orient) == false ||
                Enum.IsDefined(typeof(PPLBFont), font) == false) {
                    throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "A" + x.ToString() + "," + y.ToString();
            // Convert.ToChar turns each enum's numeric value into the single character written in
            // that field.
            cmdBuf += "," + System.Convert.ToChar(orient).ToString();       // rotation
            cmdBuf += "," + System.Convert.ToChar(font).ToString();     // font name
            cmdBuf += "," + widthMultiple.ToString();                     // width multiplier
            cmdBuf += "," + heightMultiple.ToString();                    // height multiplier
            cmdBuf += "," + __ConvertReverseImageCommand(reverseImage).ToString();
            cmdBuf += ",\"";
            // The header goes in first, and the data bytes are copied unchanged in a separate
            // call, so they are never converted to a string.
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);

            Out.CopyToBuffer(data, 0, data.Length, parent.queueBuf);
            cmdBuf = "\"\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Same layout as the byte overload, but the last field is a name written without quotes.
        /// The name must pass either __IsVariableName or __IsCounterName.
        /// </summary>
        public void PrintText(int x, int y, PPLBOrient orient, PPLBFont font, int widthMultiple, int heightMultiple, bool reverseImage, string variableName) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_TextUtil.PrintText()\r\n";
                buf += "\tx: " + x.ToString() + "\r\n";
                buf += "\ty: " + y.ToString() + "\r\n";
                buf += "\torient: " + orient.ToString() + "\r\n";
                buf += "\tfont: " + font.ToString() + "\r\n";
                buf += "\twidthMultiple: " + widthMultiple.ToString() + "\r\n";
                buf += "\theightMultiple: " + heightMultiple.ToString() + "\r\n";
                buf += "\treverseImage: " + reverseImage.ToString() + "\r\n";
                // Null and empty names are both logged as "(NULL)".
                buf += "\tvariableName: " + ((variableName == null || variableName.Length == 0) ? "(NULL)" : variableName) + "\r\n";
                LogFile.Append(buf);
            }

            if (x < 0 || x > PPLB.MAX_LABEL_WH || y < 0 || y > PPLB.MAX_LABEL_WH ||
                widthMultiple < 1 || widthMultiple > PPLB.MAX_MULTIPLE_WH ||
                heightMultiple < 1 || heightMultiple > PPLB.MAX_MULTIPLE_WH ||
                Enum.IsDefined(typeof(PPLBOrient), orient) == false ||
                Enum.IsDefined(typeof(PPLBFont), font) == false ||
                (PPLB_InternalFun.__IsVariableName(variableName) == false && PPLB_InternalFun.__IsCounterName(variableName) == false)) {
                throw new BarcodePrinterIllegalArgumentException();
            }
            
            // PPLB
            string cmdBuf = "A" + x.ToString() + "," + y.ToString();
            cmdBuf += "," + System.Convert.ToChar(orient).ToString();       // rotation
            cmdBuf += "," + System.Convert.ToChar(font).ToString();     // font name
            cmdBuf += "," + widthMultiple.ToString();                     // width multiplier
            cmdBuf += "," + heightMultiple.ToString();                    // height multiplier
            cmdBuf += "," + __ConvertReverseImageCommand(reverseImage).ToString();
            cmdBuf += ",";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);

            Out.CopyToBuffer(variableName, parent.queueBuf);
            cmdBuf = "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        #endregion
        #region Public Members: TextGraphic
        /// <summary>
        /// Renders data in the named font and style with BitmapEx.CreateTextBitmap and stores the
        /// bitmap under imagename through parent.GraphicsUtil.__StoreGraphicEx. There is no
        /// rotation or width limit in this overload. Only a negative fontsize is rejected, so 0
        /// passes validation.
        /// </summary>
        public void StoreTextGraphic(string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, string imagename, string data) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_TextUtil.StoreTextGraphic()\r\n";
                buf += "\tfontname: " + ((string.IsNullOrEmpty(fontname) == true) ? "(NULL)" : fontname) + "\r\n";
                buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
                buf += "\tuseBold: " + useBold.ToString() + "\r\n";
                buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
                buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
                buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
                buf += "\timagename: " + ((string.IsNullOrEmpty(imagename) == true) ? "(NULL)" : imagename) + "\r\n";
                buf += "\tdata: " + ((string.IsNullOrEmpty(data) == true) ? "(NULL)" : data) + "\r\n";
                LogFile.Append(buf);
            }

            // imagename must satisfy __IsObjectName; fontname and data must be non-empty.
            if (string.IsNullOrEmpty(fontname) == true || fontsize < 0 ||
                PPLB_InternalFun.__IsObjectName(imagename) == false ||
                string.IsNullOrEmpty(data) == true) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Any exception from rendering or storing is replaced by
            // BarcodePrinterGeneralException, so callers see one exception type whatever the
            // cause.
            try {
                Bitmap imageSrc = BitmapEx.CreateTextBitmap(fontname, fontsize, useBold, useItalic, useUnderline, useStrikeout, data);
                parent.GraphicsUtil.__StoreGraphicEx(imageSrc, imagename);
                imageSrc.Dispose();
            }
            catch {
                throw new BarcodePrinterGeneralException();
            }
        }
        /// <summary>
        /// Like the overload above, but width is passed to CreateTextBitmap and the bitmap is
        /// rotated to the requested orientation before storing, so the stored image is already
        /// turned. Width 0 passes the check; only negative widths are rejected.
        /// </summary>
        public void StoreTextGraphic(string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, string imagename, string data, PPLBOrient orient, int width) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_TextUtil.StoreTextGraphic()\r\n";
                buf += "\tfontname: " + ((string.IsNullOrEmpty(fontname) == true) ? "(NULL)" : fontname) + "\r\n";
                buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
                buf += "\tuseBold: " + useBold.ToString() + "\r\n";
                buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
                buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
                buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
                buf += "\timagename: " + ((string.IsNullOrEmpty(imagename) == true) ? "(NULL)" : imagename) + "\r\n";
                buf += "\tdata: " + ((string.IsNullOrEmpty(data) == true) ? "(NULL)" : data) + "\r\n";
                buf += "\torient: " + orient.ToString() + "\r\n";
                buf += "\twidth: " + width.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            if (string.IsNullOrEmpty(fontname) == true || fontsize < 0 ||
                PPLB_InternalFun.__IsObjectName(imagename) == false ||
                string.IsNullOrEmpty(data) == true ||
                Enum.IsDefined(typeof(PPLBOrient), orient) == false ||
                width < 0) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            try {
                Bitmap imageSrc = BitmapEx.CreateTextBitmap(fontname, fontsize, useBold, useItalic, useUnderline, useStrikeout, data, width);

                // The three clockwise members map to 90, 180 and 270. Any other defined
                // orientation falls to 0 and still passes through RotateToDegrees.
                int deg = 0;
                switch (orient) {
                    case PPLBOrient.Clockwise_90_Degrees:
                        deg = 90;
                        break;
                    case PPLBOrient.Clockwise_180_Degrees:
                        deg = 180;
                        break;
                    case PPLBOrient.Clockwise_270_Degrees:
                        deg = 270;
                        break;
                    default:
                        deg = 0;
                        break;
                }

                Bitmap imageRotate = BitmapEx.RotateToDegrees(imageSrc, deg);
                parent.GraphicsUtil.__StoreGraphicEx(imageRotate, imagename);
                // The rotated bitmap and the source bitmap are disposed only after
                // __StoreGraphicEx returns.
                imageRotate.Dispose();
                imageSrc.Dispose();
            }
            catch {
                throw new BarcodePrinterGeneralException();
            }
        }
        /// <summary>
        /// Uses the same render-and-rotate steps as the orientation-aware StoreTextGraphic, but
        /// sends the result to parent.GraphicsUtil.__PrintGraphic at x, y instead of storing it, so
        /// no image name is needed.
        /// </summary>
        public void PrintTextGraphic(int x, int y, string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, string data, PPLBOrient orient, int width) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_TextUtil.PrintTextGraphic()\r\n";
                buf += "\tx: " + x.ToString() + "\r\n";
                buf += "\ty: " + y.ToString() + "\r\n";
                buf += "\tfontname: " + ((string.IsNullOrEmpty(fontname) == true) ? "(NULL)" : fontname) + "\r\n";
                buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
                buf += "\tuseBold: " + useBold.ToString() + "\r\n";
                buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
                buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
                buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
                buf += "\tdata: " + ((string.IsNullOrEmpty(data) == true) ? "(NULL)" : data) + "\r\n";
                buf += "\torient: " + orient.ToString() + "\r\n";
                buf += "\twidth: " + width.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            // Position must be 0..MAX_LABEL_WH on both axes. fontname and data must be non-empty,
            // the orientation defined, and fontsize and width non-negative.
            if (x < 0 || x > PPLB.MAX_LABEL_WH ||
                y < 0 || y > PPLB.MAX_LABEL_WH ||
                string.IsNullOrEmpty(fontname) == true || fontsize < 0 ||
                string.IsNullOrEmpty(data) == true ||
                Enum.IsDefined(typeof(PPLBOrient), orient) == false ||
                width < 0) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Rendering, rotation or printing failures all surface as
            // BarcodePrinterGeneralException.
            try {
                Bitmap imageSrc = BitmapEx.CreateTextBitmap(fontname, fontsize, useBold, useItalic, useUnderline, useStrikeout, data, width);

                int deg = 0;
                switch (orient) {
                    case PPLBOrient.Clockwise_90_Degrees:
                        deg = 90;
                        break;
                    case PPLBOrient.Clockwise_180_Degrees:
                        deg = 180;
                        break;
                    case PPLBOrient.Clockwise_270_Degrees:
                        deg = 270;
                        break;
                    default:
                        deg = 0;
                        break;
                }

                Bitmap imageRotate = BitmapEx.RotateToDegrees(imageSrc, deg);
                // The bitmap is printed after rotation, so x and y locate the image in its rotated
                // form.
                parent.GraphicsUtil.__PrintGraphic(x, y, imageRotate);
                imageRotate.Dispose();
                imageSrc.Dispose();
            }
            catch {
                throw new BarcodePrinterGeneralException();
            }
        }
        #endregion
    }
}
