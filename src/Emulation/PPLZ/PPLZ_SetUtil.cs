/*
 * Turns printer settings into command lines ending in CRLF and appends each to the parent PPLZ's
 * shared queue, where PPLZ_IOUtil later frames them and either sends or returns them. Every method
 * follows the same path: log the arguments if logging is on, validate, build the text, then queue
 * it. A rejected argument throws before anything is queued, so no partial command is left behind.
 * Enum settings are written as the character whose code is the member's underlying value.
 * SetPrintOut also ends the current label and opens the next one.
 */
using System;
using BarcodePrinter_API.Util;
using BarcodePrinter_API.Comm;
using System.Globalization;

namespace BarcodePrinter_API.Emulation.PPLZ
{
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
	public class PPLZ_SetUtil
	{
		/// <summary>
		/// Emulation whose queueBuf receives every command built here.
		/// </summary>
		private PPLZ parent;

		/// <summary>
		/// Null is refused after logging, so the methods below can use parent directly.
		/// </summary>
		public PPLZ_SetUtil(PPLZ emulation)
		{
			if (BarcodePrinter_API.Util.LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.PPLZ_SetUtil()" + Environment.NewLine;
				logMsg += "\temulation : ";
				if (emulation == null) {
					logMsg += "(NULL)";
				} else {
					logMsg += emulation.ToString();
				}
				logMsg += Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if (emulation == null) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			parent = emulation;
		}

		public void SetReset()
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetReset()" + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// A parameterless command; like every command here, it reaches the printer only when
			// the queue is printed or read out.
			String str = "~JR\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetUnit(PPLZUnitType unit)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetUnit()" + Environment.NewLine;
				logMsg += "\tunit: " + unit.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Enum.IsDefined rejects integers cast to the enum that match no member, which would
			// otherwise become an arbitrary character.
			if (!Enum.IsDefined(typeof(PPLZUnitType), unit)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// Convert.ToChar on the enum yields the character whose code is the member's value; a
			// member with value 77 would give ^MUM.
			String str = "^MU" + Convert.ToChar(unit) + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetHexIndicator(char indicator)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetHexIndicator()" + Environment.NewLine;
				logMsg += "\tindicator: " + ((indicator == '\0') ? "(NULL)" : indicator.ToString(CultureInfo.InvariantCulture)) + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// A '\0' argument is replaced by '_'; any other character must pass
			// CharCheck.IsPrintable or the call throws.
			if (indicator == '\0') indicator = '_';

			if (!CharCheck.IsPrintable(indicator.ToString(CultureInfo.InvariantCulture))) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			String str = "^FH" + indicator.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetLabelLength(int length)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetLabelLength()" + Environment.NewLine;
				logMsg += "\tlength: " + length.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Accepted range is 1 to PPLZ.MAX_LABEL_WH inclusive.
			if (length < 1 || length > PPLZ.MAX_LABEL_WH) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			String str = "^LL" + length.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetPrintWidth(int width)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetPrintWidth()" + Environment.NewLine;
				logMsg += "\twidth: " + width.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Only a lower bound of 2 is enforced; there is no upper limit here, unlike label
			// length and home position.
			if (width < 2) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			String str = "^PW" + width.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetMediaTrack(PPLZMediaTrack type)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetMediaTrack()" + Environment.NewLine;
				logMsg += "\ttype: " + type.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if (!Enum.IsDefined(typeof(PPLZMediaTrack), type)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// Same enum-to-character conversion as SetUnit, guarded by the same IsDefined check.
			String str = "^MN" + Convert.ToChar(type) + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetHomePosition(int x, int y)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetHomePosition()" + Environment.NewLine;
				logMsg += "\tx: " + x.ToString() + Environment.NewLine;
				logMsg += "\ty: " + y.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Each coordinate may be 0 up to PPLZ.MAX_LABEL_WH inclusive; for example, (10, 20)
			// queues ^LH10,20.
			if ((x < 0 || x > PPLZ.MAX_LABEL_WH) || (y < 0 || y > PPLZ.MAX_LABEL_WH)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			String str = "^LH" + x.ToString() + "," + y.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetOrientation(bool isInvert)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetOrientation()" + Environment.NewLine;
				logMsg += "\tisInvert: " + isInvert.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// true maps to I, false to N.
			char mode = (isInvert) ? 'I' : 'N';

			String str = "^PO" + mode.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetMirror(bool isMirror)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetMirror()" + Environment.NewLine;
				logMsg += "\tisMirror: " + isMirror.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// true maps to Y, false to N.
			char mode = (isMirror) ? 'Y' : 'N';
			
			String str = "^PM" + mode.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetPrintMode(PPLZPrintMode mode)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetPrintMode()" + Environment.NewLine;
				logMsg += "\tmode: " + mode.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if (!Enum.IsDefined(typeof(PPLZPrintMode), mode)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// The mode member's value becomes the single ^MM parameter character.
			String str = "^MM" + Convert.ToChar(mode) + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetMediaType(PPLZMediaType type)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetMediaType()" + Environment.NewLine;
				logMsg += "\ttype: " + type.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if (!Enum.IsDefined(typeof(PPLZMediaType), type)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// The type member's value becomes the single ^MT parameter character.
			String str = "^MT" + Convert.ToChar(type) + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		/// <summary>
		/// Set Backfeed.
		/// </summary>
		/// <param name="length">Validate Range = -255 to 255</param>
		public void SetBackfeed(int length)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetBackfeed()" + Environment.NewLine;
				logMsg += "\tlength: " + length.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if (length < -255 || length > 255) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// Negative values keep their sign in the text, so -20 queues ~TA-20.
			String str = "~TA" + length.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetDarkness(int darkness)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetDarkness()" + Environment.NewLine;
				logMsg += "\tdarkness: " + darkness.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Accepted range is 0 to 30 inclusive.
			if (darkness < 0 || darkness > 30) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// Two commands share one line, with ^MD0 ahead of ~SD and the value, so darkness 15
			// queues ^MD0~SD15 followed by CRLF.
			String str = "^MD0~SD" + darkness.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		/// <summary>
		/// Set Print Rate.
		/// </summary>
		/// <param name="printSpeed">Validate Range = 1 to 12</param>
		/// <param name="feedSpeed">Validate Range = 1 to 12</param>
		/// <param name="backfeedSpeed">Validate Range = 1 to 12</param>
		public void SetPrintRate(int printSpeed, int feedSpeed, int backfeedSpeed)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetPrintRate()" + Environment.NewLine;
				logMsg += "\tprintSpeed: " + printSpeed.ToString() + Environment.NewLine;
				logMsg += "\tfeedSpeed: " + feedSpeed.ToString() + Environment.NewLine;
				logMsg += "\tbackfeedSpeed: " + backfeedSpeed.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if ((printSpeed < 1 || printSpeed > 12) ||
			    (feedSpeed < 1 || feedSpeed > 12) ||
			    (backfeedSpeed < 1 || backfeedSpeed > 12)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// For example, (4, 6, 2) queues ^PR4,6,2.
			String str = "^PR" + printSpeed.ToString() + "," + feedSpeed.ToString() + "," + backfeedSpeed.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		/// <summary>
		/// Single-speed overload: only the first ^PR parameter is written, and the other two are
		/// left out of the command.
		/// </summary>
		public void SetPrintRate(int printSpeed)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetPrintRate()" + Environment.NewLine;
				logMsg += "\tprintSpeed: " + printSpeed.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Same 1 to 12 range as each speed in the three-argument overload.
			if (printSpeed < 1 || printSpeed > 12) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			String str = "^PR" + printSpeed.ToString() + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetSerial(int baudRate, SerialParity parity, int dataBits, SerialStopBits stopBits)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetSerial()" + Environment.NewLine;
				logMsg += "\tbaudRate: " + baudRate.ToString() + Environment.NewLine;
				logMsg += "\tparity: " + parity.ToString() + Environment.NewLine;
				logMsg += "\tdataBits: " + dataBits.ToString() + Environment.NewLine;
				logMsg += "\tstopBits: " + stopBits.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// Fields are written in the order baud rate, data bits, parity, stop bits, which
			// differs from the argument order. For example, 9600 with Even, 8 and One queues
			// ^SC9600,8,E,1.
			String str = "^SC";

			// Only the listed rates are accepted; any other value throws before the command is
			// queued.
			switch (baudRate) {
				case 600:
				case 1200:
				case 2400:
				case 4800:
				case 9600:
				case 19200:
				case 38400:
				case 57600:
				case 115200:
					str += baudRate.ToString();
					break;
				default:
					throw new BarcodePrinterIllegalArgumentException();
			}

			// Only 7 or 8 data bits are accepted.
			switch (dataBits) {
				case 7:
				case 8:
					str += "," + dataBits.ToString();
					break;
				default:
					throw new BarcodePrinterIllegalArgumentException();
			}

			switch (parity) {
				case SerialParity.None:
					str += ",N";
					break;
				case SerialParity.Odd:
					str += ",O";
					break;
				case SerialParity.Even:
					str += ",E";
					break;
				default:
					throw new BarcodePrinterIllegalArgumentException();
			}

			// Only one or two stop bits are accepted; any other enum value throws.
			switch (stopBits) {
				case SerialStopBits.One:
					str += ",1";
					break;
				case SerialStopBits.Two:
					str += ",2";
					break;
				default:
					throw new BarcodePrinterIllegalArgumentException();
			}

			str += "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		public void SetMediaCalibration()
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetMediaCalibration()" + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// A parameterless command queued as is.
			String str = "~JC\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}

		/// <summary>
		/// Queues the ^PQ command, then ^XZ to end the current label and ^XA to open the next, so
		/// later commands belong to a new label. When nothing follows, that trailing ^XA is what
		/// PPLZ_IOUtil's last-chunk check drops.
		/// </summary>
		public void SetPrintOut(int totalLabel, int pauseCutValue, int copies, bool usePauseCut)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_SetUtil.SetPrintOut()" + Environment.NewLine;
				logMsg += "\ttotalLabel: " + totalLabel.ToString() + Environment.NewLine;
				logMsg += "\tpauseCutValue: " + pauseCutValue.ToString() + Environment.NewLine;
				logMsg += "\tcopies: " + copies.ToString() + Environment.NewLine;
				logMsg += "\tusePauseCut: " + usePauseCut.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// totalLabel must be at least 1; pauseCutValue and copies may be 0 but not negative.
			if (totalLabel < 1 || pauseCutValue < 0 || copies < 0) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			// usePauseCut true writes N and false writes Y as the last field; for example, (10, 0,
			// 1, true) queues ^PQ10,0,1,N.
			String str = "^PQ" + totalLabel.ToString() + "," + pauseCutValue.ToString() + "," + copies.ToString() + ((usePauseCut) ? ",N" : ",Y") + "\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);

			str = "^XZ\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);

			str = "^XA\r\n";

			Out.CopyToBuffer(str, parent.queueBuf);
		}
	}
}
