/*
 * Turns printer setup settings into PPLB command text and appends it to the parent emulation's
 * queue buffer. Each public method first logs its arguments when LogFile.Enabled is set. It then
 * validates them, throwing BarcodePrinterIllegalArgumentException before anything is queued. Last,
 * it builds one or more CRLF-terminated command lines and hands them to Out.CopyToBuffer with
 * parent.queueBuf. Nothing is sent from here; commands pile up in the shared buffer in the order
 * the methods are called, so call order is the order of the job. The only state is the parent
 * reference fixed by the constructor.
 */
using System;
using System.Runtime.InteropServices;
using BarcodePrinter_API.Util;
using System.IO.Ports;

namespace BarcodePrinter_API.Emulation.PPLB {
    /// <summary>
    /// AutoDispatch exposes the class to COM clients through late-bound IDispatch calls.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
public class PPLB_SetUtil {
        #region Private members
        /// <summary>
        /// Owning emulation whose queueBuf receives every command built here; set once by the
        /// constructor and never null afterwards.
        /// </summary>
        private PPLB parent;
        #endregion
        #region Construct and Destruct
        /// <summary>
        /// Logging runs before the null check, so a null argument is still recorded as "(NULL)"
        /// before the constructor throws and no instance is produced.
        /// </summary>
        public PPLB_SetUtil(PPLB emulation) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.PPLB_SetUtil()\r\n";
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
        #region Public Members: System
        /// <summary>
        /// Queues a fixed reset command; there is nothing to validate.
        /// </summary>
        public void SetReset() {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetReset()\r\n";
                LogFile.Append(buf);
            }
            // PPLB
            string cmdBuf = "^@\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Queues the fixed N command with no arguments or checks.
        /// </summary>
        public void SetClearImageBuffer() {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetClearImageBuffer()\r\n";
                LogFile.Append(buf);
            }
            // PPLB
            string cmdBuf = "N\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        #endregion
        #region Public Members: Setup
        /// <summary>
        /// Queues "Z" followed by one character, e.g. "Z?\r\n" where the character comes from the
        /// storage value.
        /// </summary>
        public void SetStorage(PPLBStorage storageType) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetStorage()\r\n";
                buf += "\tstorageType: " + storageType.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            // Any integer can be cast to an enum type, so Enum.IsDefined is what rejects undefined
            // values. This matters because the next step turns the enum's numeric value into the
            // character sent after Z with Convert.ToChar.
            if (Enum.IsDefined(typeof(PPLBStorage), storageType) == false) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "Z" + System.Convert.ToChar(storageType).ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Builds "Q&lt;length&gt;,&lt;gap&gt;". For example, Gap_Mode with length 400 and gap 24
        /// gives "Q400,24\r\n". Black_Line_Mode with the same numbers gives "Q400,B24\r\n".
        /// Continuous_Media_Mode always sends ",0" and ignores gap.
        /// </summary>
        public void SetLabelLength(PPLBMediaTrack type, int length, int gap) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetLabelLength()\r\n";
                buf += "\ttype: " + type.ToString() + "\r\n";
                buf += "\tlength: " + length.ToString() + "\r\n";
                buf += "\tgap: " + gap.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            // Length must lie in 1..MAX_LABEL_WH inclusive, whatever the media mode.
            if (length < 1 || length > PPLB.MAX_LABEL_WH || Enum.IsDefined(typeof(PPLBMediaTrack), type) == false) {
                throw new BarcodePrinterIllegalArgumentException();
            }
            else if (type != PPLBMediaTrack.Continuous_Media_Mode && (gap < 16 || gap > 600)) {
                // The gap range 16..600 is enforced only for the gap and black-line modes, since
                // continuous mode never uses gap.
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "Q" + length.ToString();
            // The default branch can only fire if PPLBMediaTrack defines members beyond the three
            // handled here, because undefined values were already rejected above.
            switch (type) {
                case PPLBMediaTrack.Continuous_Media_Mode:
                    cmdBuf += ",0\r\n";
                    break;
                case PPLBMediaTrack.Gap_Mode:
                    cmdBuf += "," + gap.ToString() + "\r\n";
                    break;
                case PPLBMediaTrack.Black_Line_Mode:
                    cmdBuf += ",B" + gap.ToString() + "\r\n";
                    break;
                default:
                    throw new BarcodePrinterIllegalArgumentException();
            }
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Only a lower bound of 2 is checked; there is no upper limit. For example, width 800
        /// queues "q800\r\n".
        /// </summary>
        public void SetPrintWidth(int width) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetPrintWidth()\r\n";
                buf += "\twidth: " + width.ToString() + "\r\n";
                LogFile.Append(buf);
            }
            
            if (width < 2) {
                throw new BarcodePrinterIllegalArgumentException();
            }
            
            // PPLB
            string cmdBuf = "q" + width.ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Both coordinates must lie in 0..MAX_LABEL_WH inclusive; x=20, y=10 queues "R20,10\r\n".
        /// </summary>
        public void SetHomePosition(int x, int y) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetHomePosition()\r\n";
                buf += "\tx: " + x.ToString() + "\r\n";
                buf += "\ty: " + y.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            if (x < 0 || x > PPLB.MAX_LABEL_WH) {
                throw new BarcodePrinterIllegalArgumentException();
            }
            if (y < 0 || y > PPLB.MAX_LABEL_WH) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "R" + x.ToString() + "," + y.ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Uses the same Z prefix as SetStorage: false queues "ZT\r\n" and true queues "ZB\r\n".
        /// </summary>
        public void SetOrientation(bool isInvert) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetOrientation()\r\n";
                buf += "\tisInvert: " + isInvert.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            char data = isInvert == false ? 'T' : 'B';

            // PPLB
            string cmdBuf = "Z" + data.ToString() + "\r\n";
		    Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Starts from "O", adds "D" only for direct thermal media, then adds the print-mode
        /// letter. Examples: direct thermal with Cutter and 5 gives "OD,C5"; thermal transfer with
        /// Peel_Off gives "OP"; thermal transfer with Tear_Off gives a bare "O".
        /// </summary>
        public void SetHardwareOption(PPLBMediaType mediaType, PPLBPrintMode printMode, int cutValue) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetHardwareOption()\r\n";
                buf += "\tmediaType: " + mediaType.ToString() + "\r\n";
                buf += "\tprintMode: " + printMode.ToString() + "\r\n";
                buf += "\tcutValue: " + cutValue.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            // cutValue is range-checked (1..255) only in Cutter mode; the other modes ignore it
            // entirely.
            if (((printMode == PPLBPrintMode.Cutter)
                    && ((cutValue < 1) || (cutValue > 255)))
                || (Enum.IsDefined(typeof(PPLBMediaType), mediaType) == false)
                || (Enum.IsDefined(typeof(PPLBPrintMode), printMode) == false)) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "O";

            switch (mediaType) {
                case PPLBMediaType.Direct_Thermal_Media:
                    cmdBuf += "D";
                    break;
                case PPLBMediaType.Thermal_Transfer_Media:
                    break;
                default:
                    throw new BarcodePrinterIllegalArgumentException();
            }

            switch (printMode) {
                case PPLBPrintMode.Tear_Off:
                    break;
                case PPLBPrintMode.Peel_Off:
                    // A length of 1 means only "O" is present, so no comma is needed before the
                    // mode letter.
                    cmdBuf += (cmdBuf.Length == 1) ? "P" : ",P";
                    break;
                case PPLBPrintMode.Cutter:
                    cmdBuf += (cmdBuf.Length == 1) ? "C" : ",C";
                    cmdBuf += cutValue.ToString();
                    break;
            }

            cmdBuf += "\r\n";

            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Queues two lines: "JF" or "JB" depending on isEnable, then "f" with 100 plus offset. The
        /// allowed offsets -30..30 map to f70..f130; for example, offset -5 gives "f95". The f line
        /// is queued even when backfeed is disabled.
        /// </summary>
        public void SetBackfeed(bool isEnable, int offset) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetBackfeed()\r\n";
                buf += "\tisEnable: " + isEnable.ToString() + "\r\n";
                buf += "\toffset: " + offset.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            if (offset < -30 || offset > 30) {
                throw new BarcodePrinterIllegalArgumentException();
            }


            // PPLB
            string cmdBuf = (isEnable == true) ? "JF" : "JB";
            cmdBuf += "\r\n";

            cmdBuf += "f" + (100 + offset).ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Darkness must be 0..15 and is sent as is, e.g. 8 queues "D8\r\n".
        /// </summary>
        public void SetDarkness(int darkness) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetDarkness()\r\n";
                buf += "\tdarkness: " + darkness.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            if (darkness < 0 || darkness > 15) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "D" + darkness.ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Speed must be 1..12, e.g. 4 queues "S4\r\n".
        /// </summary>
        public void SetPrintRate(int printSpeed) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetPrintRate()\r\n";
                buf += "\tprintSpeed: " + printSpeed.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            if (printSpeed < 1 || printSpeed > 12) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "S" + printSpeed.ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        /// <summary>
        /// Each parameter goes through a switch whose default throws, so only the listed baud
        /// rates, None/Odd/Even parity, 7 or 8 data bits and one or two stop bits are accepted. The
        /// string is queued only at the end, so any rejected value leaves the buffer unchanged.
        /// Example: 9600, None, 8, One queues "Y96,N,8,1\r\n".
        /// </summary>
        public void SetSerial(int baudRate, BarcodePrinter_API.Comm.SerialParity parity, int dataBits, BarcodePrinter_API.Comm.SerialStopBits stopBits) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetSerial()\r\n";
                buf += "\tbaudRate: " + baudRate.ToString() + "\r\n";
                buf += "\tparity: " + parity.ToString() + "\r\n";
                buf += "\tdataBits: " + dataBits.ToString() + "\r\n";
                buf += "\tstopBits: " + stopBits.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            // PPLB
            string cmdBuf = "Y";
            // Each baud rate is encoded as its first two digits, so 115200 becomes "11" and 19200
            // becomes "19".
            switch (baudRate) {
                case 2400:
                    cmdBuf += "24";
                    break;
                case 4800:
                    cmdBuf += "48";
                    break;
                case 9600:
                    cmdBuf += "96";
                    break;
                case 19200:
                    cmdBuf += "19";
                    break;
                case 38400:
                    cmdBuf += "38";
                    break;
                case 57600:
                    cmdBuf += "57";
                    break;
                case 115200:
                    cmdBuf += "11";
                    break;
                default:
                    throw new BarcodePrinterIllegalArgumentException();
            }

            switch (parity) {
                case BarcodePrinter_API.Comm.SerialParity.None:
                    cmdBuf += ",N";
                    break;
                case BarcodePrinter_API.Comm.SerialParity.Odd:
                    cmdBuf += ",O";
                    break;
                case BarcodePrinter_API.Comm.SerialParity.Even:
                    cmdBuf += ",E";
                    break;
                default:
                    throw new BarcodePrinterIllegalArgumentException();
            }
            switch (dataBits) {
                case 7:
                case 8:
                    cmdBuf += "," + dataBits.ToString();
                    break;
                default:
                    throw new BarcodePrinterIllegalArgumentException();
            }
            switch (stopBits) {
                case BarcodePrinter_API.Comm.SerialStopBits.One:
                    cmdBuf += ",1";
                    break;
                case BarcodePrinter_API.Comm.SerialStopBits.Two:
                    cmdBuf += ",2";
                    break;
                default:
                    throw new BarcodePrinterIllegalArgumentException();
            }


            cmdBuf += "\r\n";

            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        #endregion
        #region Public Members: Media Calibration, Pre-Printing
        /// <summary>
        /// Queues a fixed calibration command with no arguments.
        /// </summary>
        public void SetMediaCalibration() {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetMediaCalibration()\r\n";
                LogFile.Append(buf);
            }

            // PPLB
            string cmdBuf = "xa\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        #endregion
        #region Public Members: Setup, Pre-Printing
        /// <summary>
        /// Both counts must be 1..65535; for example, 3 label sets of 2 copies each queues
        /// "P3,2\r\n".
        /// </summary>
        public void SetPrintOut(int numberOfLabelSet, int numberOfCopyOfEachLabel) {
            if (LogFile.Enabled) {
                string buf = "PPLB.PPLB_SetUtil.SetPrintOut()\r\n";
                buf += "\tnumberOfLabelSet: " + numberOfLabelSet.ToString() + "\r\n";
                buf += "\tnumberOfCopyOfEachLabel: " + numberOfCopyOfEachLabel.ToString() + "\r\n";
                LogFile.Append(buf);
            }

            // [param] {numberOfLabelSet}
            if (numberOfLabelSet < 1 || numberOfLabelSet > 65535) {
                throw new BarcodePrinterIllegalArgumentException();
            }
            // [param] {numberOfCopyOfEachLabel}
            if (numberOfCopyOfEachLabel < 1 || numberOfCopyOfEachLabel > 65535) {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // PPLB
            string cmdBuf = "P" + numberOfLabelSet.ToString() + "," + numberOfCopyOfEachLabel.ToString() + "\r\n";
            Out.CopyToBuffer(cmdBuf, parent.queueBuf);
        }
        #endregion
    }
}
