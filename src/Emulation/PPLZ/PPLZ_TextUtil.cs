using System;
using System.Drawing;

namespace BarcodePrinter_API.Emulation.PPLZ
{

/// <summary>
/// Exposed to COM late binding, so scripting clients can call these methods by name.
/// </summary>
[System.Runtime.InteropServices.ClassInterface(
	System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch
)]
public class PPLZ_TextUtil {
	/// <summary>
	/// Owning emulation; commands are appended to its queueBuf, and graphics work goes through its
	/// GraphicsUtil.
	/// </summary>
	private PPLZ parent;

	/**
	 * Create PPLZ text utility instance.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 * </ul>
	 *
	 * @param emulation
	 * Target printer emulation : cannot be NULL
	 */
	public PPLZ_TextUtil(PPLZ emulation) {
		// The argument is logged before validation, so a null emulation is still recorded before
		// the exception.
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ_TextUtil.PPLZ_TextUtil()" + "\r\n";
			buf += "\temulation : ";
			if ( emulation == null ) {
				buf += "(NULL)";
			} else {
				buf += emulation.ToString();
			}
			buf += "\r\n";

			Util.LogFile.Append(buf);
		}

		if ( emulation == null ) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		parent = emulation;
	}

	/**
	 * Print text data set by low-level parameters.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 * </ul>
	 *
	 * @param x
	 * X-axis coordinate : range is 0 to PPLZ.MAX_LABEL_WH
	 *
	 * @param y
	 * Y-axis coordinate : range is 0 to PPLZ.MAX_LABEL_WH
	 *
	 * @param orient
	 * Text rotation direction : cannot be NULL
	 *
	 * @param font
	 * Text font type : cannot be NULL
	 *
	 * @param width
	 * Font width : range is font-specific (1 to PPLZ.MAX_LABEL_WH)
	 *
	 * @param height
	 * Font height : range is font-specific (1 to PPLZ.MAX_LABEL_WH)
	 *
	 * @param data
	 * Output text data : cannot be NULL
	 *
	 * @param increase
	 * Character width expansion ratio : pass zero if not changed from default
	 */
	public void PrintText(int x, int y, PPLZOrient orient, PPLZFont font, int width, int height, byte[] data, int increase) {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ_TextUtil.PrintText()" + "\r\n";
			buf += "\tx: " + x.ToString() + "\r\n";
			buf += "\ty: " + y.ToString() + "\r\n";
			buf += "\torient: " + orient.ToString() + "\r\n";
			buf += "\tfont: " + font.ToString() + "\r\n";
			buf += "\twidth: " + width.ToString() + "\r\n";
			buf += "\theight: " + height.ToString() + "\r\n";

			buf += "\tdata: ";
			if ( data == null ) {
				buf += "(NULL)";
				Util.LogFile.Append(buf);
			} else {
				Util.LogFile.Append(buf);
				Util.LogFile.Append(
					data,
					0,
					data.Length
				);
			}

			buf = "\r\n";
			buf += "\tincrease: " + increase.ToString() + "\r\n";
			Util.LogFile.Append(buf);
		}

		// These are general bounds only. The per-font limits below narrow width and height
		// further, and an empty data array is rejected here.
		if (
			(x < 0) || (x > PPLZ.MAX_LABEL_WH) ||
			(y < 0) || (y > PPLZ.MAX_LABEL_WH) ||
			(width < 1) || (width > PPLZ.MAX_LABEL_WH) ||
			(height < 1) || (height > PPLZ.MAX_LABEL_WH) ||
			(data == null) || (data.Length == 0) ||
			(Enum.IsDefined(typeof(PPLZOrient), orient) == false) ||
			(Enum.IsDefined(typeof(PPLZFont), font) == false)
		) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		int widthMin = 1;
		int heightMin = 1;
		int widthMax;
		int heightMax;
		// The font enum value is taken as its command-letter character. The same character is
		// written into the ^A command below, so cases must match the enum's underlying values.
		switch ( Convert.ToChar(font) ) {

		case 'A' : {
			widthMax = 50;
			heightMax = 90;
			break;
		}

		case 'B': {
			widthMax = 70;
			heightMax = 110;
			break;
		}

		case 'C': {
			widthMax = 100;
			heightMax = 180;
			break;
		}

		case 'D': {
			widthMax = 100;
			heightMax = 180;
			break;
		}

		case 'E': {
			widthMax = 150;
			heightMax = 280;
			break;
		}

		case 'F': {
			widthMax = 130;
			heightMax = 260;
			break;
		}

		case 'G': {
			widthMax = 400;
			heightMax = 600;
			break;
		}

		case 'H': {
			widthMax = 130;
			heightMax = 210;
			break;
		}

		// Scalable fonts accept any size from 10 up to the label maximum instead of a fixed cap.
		case 'P':
		case 'Q':
		case 'R':
		case 'S':
		case 'T':
		case 'U':
		case 'V': {
			widthMin = 10;
			heightMin = 10;
			widthMax = PPLZ.MAX_LABEL_WH;
			heightMax = PPLZ.MAX_LABEL_WH;
			break;
		}

		case '0' : {
			widthMin = 10;
			heightMin = 10;
			widthMax = PPLZ.MAX_LABEL_WH;
			heightMax = PPLZ.MAX_LABEL_WH;
			break;
		}

		// Int32.MinValue makes every width fail the check below. A defined enum value with no case
		// here is therefore rejected, not printed with unchecked sizes.
		default : {
			widthMax = Int32.MinValue;
			heightMax = Int32.MinValue;
			break;
		}
		}

		// Checked after the switch because the bounds depend on the font. For example, font 'A'
		// with height 100 fails since its heightMax is 90.
		if (
			(height < heightMin) || (height > heightMax) ||
			(width < widthMin) || (width > widthMax)
		) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		// copy field origin command to buffer

		// FO...
		string tmp = "^FO" + x.ToString() + ",";
		// Output so far is "^FO<x>,<y>^", and the next character starts the ^A font command. For
		// example, x=10, y=20 gives "^FO10,20^".
		tmp += y.ToString();
		tmp += "^";

		// ...A...
		tmp += "A";
		// Font letter then orientation letter, followed by height before width. For example, font
		// 'A' at height 30, width 20 gives "AA<o>,30,20".
		tmp += Convert.ToChar(font).ToString();
		tmp += Convert.ToChar(orient).ToString();
		tmp += ",";
		tmp += height.ToString();
		tmp += ",";
		tmp += width.ToString();

		// ...FD
		tmp += "^FD";

		// end of command
		Util.Out.CopyToBuffer(
			tmp,
			parent.queueBuf
		);

		// insert data
		Util.Out.CopyToBuffer(
			data,
			0,
			data.Length,
			parent.queueBuf
		);

		// set "^SF" command if expand character
		if ( increase != 0 ) {
			// The field data is already queued, so ^SF is placed after the text and before the
			// closing ^FS.
			string mask;
			string step;
			PPLZ_InternalFun.__SFcommand(
				data,
				increase,
				out mask,
				out step
			);

			tmp = "^SF" + mask + ",";
			// Only the step carries the sign, so a negative increase emits
			// "^SF<mask>,-<step>".
			if ( increase < 0 ) {
				tmp += "-";
			}
			tmp += step;
			tmp += "^FS" + "\r\n";
		} else {
			tmp = "^FS" + "\r\n";
		}

		// tail sequence
		Util.Out.CopyToBuffer(
			tmp,
			parent.queueBuf
		);
	}

	/**
	 * Render given text data to a bitmap and store it.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 *
	 * @param fontname
	 * Font name : cannot be NULL or empty string
	 *
	 * @param fontsize
	 * Font size in point : range is 0 or greater
	 *
	 * @param useBold
	 * Enable bold character
	 *
	 * @param useItalic
	 * Enable italic character
	 *
	 * @param useUnderline
	 * Enable underline character
	 *
	 * @param useStrikeout
	 * Enable strikeout character
	 *
	 * @param storageType
	 * Location of the target memory : cannot be NULL
	 *
	 * @param imagename
	 * Target image name : cannot be NULL or empty string
	 *
	 * @param data
	 * Output text : cannot be NULL or empty string
	 */
	public void StoreTextGraphic(string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, PPLZStorage storageType, string imagename, string data) {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ_TextUtil.StoreTextGraphic()" + "\r\n";
			buf += "\tfontname: " + (string.IsNullOrEmpty(fontname) ? "(NULL)" : fontname) + "\r\n";
			buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
			buf += "\tuseBold: " + useBold.ToString() + "\r\n";
			buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
			buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
			buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
			buf += "\tstorageType: " + storageType.ToString() + "\r\n";
			buf += "\timagename: " + (string.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
			buf += "\tdata: " + (string.IsNullOrEmpty(data) ? "(NULL)" : data) + "\r\n";
			Util.LogFile.Append(buf);
		}

		// A fontsize of zero is allowed; only negative sizes are rejected. imagename must pass the
		// object-name check, not just be non-empty.
		if (
			(string.IsNullOrEmpty(fontname)) ||
			(fontsize < 0) ||
			(PPLZ_InternalFun.__IsObjectName(imagename) == false) ||
			(string.IsNullOrEmpty(data)) ||
			(Enum.IsDefined(typeof(PPLZStorage), storageType) == false)
		) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		// Any failure while rendering or storing, including from the helpers, is reported as
		// BarcodePrinterGeneralException and the original exception is dropped.
		try {
			Bitmap bitmap = Util.BitmapEx.CreateTextBitmap(
				fontname,
				fontsize,
				useBold,
				useItalic,
				useUnderline,
				useStrikeout,
				data
			);

			// This overload always stores as Hex_Compressed; use the formatType overload to choose
			// another encoding.
			parent.GraphicsUtil.__StoreGraphicEx(
				bitmap,
				storageType,
				imagename,
				PPLZDataFormat.Hex_Compressed
			);

			// Dispose is reached only on success. If storing throws, the bitmap is left for the
			// finalizer.
			bitmap.Dispose();
		} catch {
			throw new BarcodePrinterGeneralException();
		}
	}

	/**
	 * Render given text data to a bitmap and store it with the given encoding.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 *
	 * @param fontname
	 * Font name : cannot be NULL or empty string
	 *
	 * @param fontsize
	 * Font size in point : range is 0 or greater
	 *
	 * @param useBold
	 * Enable bold character
	 *
	 * @param useItalic
	 * Enable italic character
	 *
	 * @param useUnderline
	 * Enable underline character
	 *
	 * @param useStrikeout
	 * Enable strikeout character
	 *
	 * @param storageType
	 * Location of the target memory : cannot be NULL
	 *
	 * @param imagename
	 * Target image name : cannot be NULL or empty string
	 *
	 * @param data
	 * Output text : cannot be NULL or empty string
	 *
	 * @param formatType
	 * Bitmap encoding method : cannot be NULL
	 */
	public void StoreTextGraphic(string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, PPLZStorage storageType, string imagename, string data, PPLZDataFormat formatType) {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ_TextUtil.StoreTextGraphic()" + "\r\n";
			buf += "\tfontname: " + (string.IsNullOrEmpty(fontname) ? "(NULL)" : fontname) + "\r\n";
			buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
			buf += "\tuseBold: " + useBold.ToString() + "\r\n";
			buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
			buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
			buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
			buf += "\tstorageType: " + storageType.ToString() + "\r\n";
			buf += "\timagename: " + (string.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
			buf += "\tdata: " + (string.IsNullOrEmpty(data) ? "(NULL)" : data) + "\r\n";
			buf += "\tformatType: " + formatType.ToString() + "\r\n";
			Util.LogFile.Append(buf);
		}

		if (
			(string.IsNullOrEmpty(fontname)) ||
			(fontsize < 0) ||
			(PPLZ_InternalFun.__IsObjectName(imagename) == false) ||
			(string.IsNullOrEmpty(data)) ||
			(Enum.IsDefined(typeof(PPLZStorage), storageType) == false) ||
			(Enum.IsDefined(typeof(PPLZDataFormat), formatType) == false)
		) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		try {
			Bitmap bitmap = Util.BitmapEx.CreateTextBitmap(
				fontname,
				fontsize,
				useBold,
				useItalic,
				useUnderline,
				useStrikeout,
				data
			);

			parent.GraphicsUtil.__StoreGraphicEx(
				bitmap,
				storageType,
				imagename,
				formatType
			);

			bitmap.Dispose();
		} catch {
			throw new BarcodePrinterGeneralException();
		}
	}

	/**
	 * Rotate given text data to supplied orientation and store the resultant bitmap.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 *
	 * @param fontname
	 * Font name : cannot be NULL or empty string
	 *
	 * @param fontsize
	 * Font size in point : range is 0 or greater
	 *
	 * @param useBold
	 * Enable bold character
	 *
	 * @param useItalic
	 * Enable italic character
	 *
	 * @param useUnderline
	 * Enable underline character
	 *
	 * @param useStrikeout
	 * Enable strikeout character
	 *
	 * @param storageType
	 * Location of the target memory : cannot be NULL
	 *
	 * @param imagename
	 * Target image name : cannot be NULL or empty string
	 *
	 * @param data
	 * Output text : cannot be NULL or empty string
	 *
	 * @param formatType
	 * Bitmap encoding method : cannot be NULL
	 *
	 * @param orient
	 * Text rotation direction : cannot be NULL
	 *
	 * @param width
	 * Bitmap width : range is 0 or greater
	 */
	public void StoreTextGraphic(string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, PPLZStorage storageType, string imagename, string data, PPLZDataFormat formatType, PPLZOrient orient, int width) {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ_TextUtil.StoreTextGraphic()" + "\r\n";
			buf += "\tfontname: " + (string.IsNullOrEmpty(fontname) ? "(NULL)" : fontname) + "\r\n";
			buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
			buf += "\tuseBold: " + useBold.ToString() + "\r\n";
			buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
			buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
			buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
			buf += "\tstorageType: " + storageType.ToString() + "\r\n";
			buf += "\timagename: " + (string.IsNullOrEmpty(imagename) ? "(NULL)" : imagename) + "\r\n";
			buf += "\tdata: " + (string.IsNullOrEmpty(data) ? "(NULL)" : data) + "\r\n";
			buf += "\tformatType: " + formatType.ToString() + "\r\n";
			buf += "\torient: " + orient.ToString() + "\r\n";
			buf += "\twidth: " + width.ToString() + "\r\n";
			Util.LogFile.Append(buf);
		}

		if (
			(string.IsNullOrEmpty(fontname)) ||
			(fontsize < 0) ||
			(PPLZ_InternalFun.__IsObjectName(imagename) == false) ||
			(string.IsNullOrEmpty(data)) ||
			(Enum.IsDefined(typeof(PPLZStorage), storageType) == false) ||
			(Enum.IsDefined(typeof(PPLZDataFormat), formatType) == false) ||
			(Enum.IsDefined(typeof(PPLZOrient), orient) == false) ||
			(width < 0)
		) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		try {
			// The width is passed to rendering here, unlike the shorter overloads, so it affects
			// the bitmap before rotation.
			Bitmap bitmap = Util.BitmapEx.CreateTextBitmap(
				fontname,
				fontsize,
				useBold,
				useItalic,
				useUnderline,
				useStrikeout,
				data,
				width
			);

			// Orientation is mapped to clockwise degrees for rotation. Validation above has
			// already rejected undefined values, so default only covers 0 degrees.
			int tmpDegrees = 0;
			switch ( orient ) {
			case PPLZOrient.Clockwise_90_Degrees : {
				tmpDegrees = 90;
				break;
			}
			case PPLZOrient.Clockwise_180_Degrees : {
				tmpDegrees = 180;
				break;
			}
			case PPLZOrient.Clockwise_270_Degrees : {
				tmpDegrees = 270;
				break;
			}
			case PPLZOrient.Clockwise_0_Degrees:
			default: {
				tmpDegrees = 0;
				break;
			}
			}

			// Rotation returns a separate bitmap, so both the source and the rotated image are
			// disposed afterwards.
			Bitmap rotated = Util.BitmapEx.RotateToDegrees(
				bitmap,
				tmpDegrees
			);

			parent.GraphicsUtil.__StoreGraphicEx(
				rotated,
				storageType,
				imagename,
				formatType
			);

			rotated.Dispose();
			bitmap.Dispose();
		} catch {
			throw new BarcodePrinterGeneralException();
		}
	}

	/**
	 * Draw bitmap containing text data at specified position.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 *
	 * @param x
	 * X-axis upper left coordinate : range is 0 to MAX_LABEL_WH
	 *
	 * @param y
	 * Y-axis upper left coordinate : range is 0 to MAX_LABEL_WH
	 *
	 * @param fontname
	 * Font name : cannot be NULL or empty string
	 *
	 * @param fontsize
	 * Font size in point : range is 0 or greater
	 *
	 * @param useBold
	 * Enable bold character
	 *
	 * @param useItalic
	 * Enable italic character
	 *
	 * @param useUnderline
	 * Enable underline character
	 *
	 * @param useStrikeout
	 * Enable strikeout character
	 *
	 * @param data
	 * Output text : cannot be NULL or empty string
	 *
	 * @param formatType
	 * Bitmap encoding method : cannot be NULL
	 *
	 * @param orient
	 * Text rotation direction : cannot be NULL
	 *
	 * @param width
	 * Bitmap width : range is 0 or greater
	 */
	public void PrintTextGraphic(int x, int y, string fontname, int fontsize, bool useBold, bool useItalic, bool useUnderline, bool useStrikeout, string data, PPLZDataFormat formatType, PPLZOrient orient, int width) {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ_TextUtil.PrintTextGraphic()" + "\r\n";
			buf += "\tx: " + x.ToString() + "\r\n";
			buf += "\ty: " + y.ToString() + "\r\n";
			buf += "\tfontname: " + (string.IsNullOrEmpty(fontname) ? "(NULL)" : fontname) + "\r\n";
			buf += "\tfontsize: " + fontsize.ToString() + "\r\n";
			buf += "\tuseBold: " + useBold.ToString() + "\r\n";
			buf += "\tuseItalic: " + useItalic.ToString() + "\r\n";
			buf += "\tuseUnderline: " + useUnderline.ToString() + "\r\n";
			buf += "\tuseStrikeout: " + useStrikeout.ToString() + "\r\n";
			buf += "\tdata: " + (string.IsNullOrEmpty(data) ? "(NULL)" : data) + "\r\n";
			buf += "\tformatType: " + formatType.ToString() + "\r\n";
			buf += "\torient: " + orient.ToString() + "\r\n";
			buf += "\twidth: " + width.ToString() + "\r\n";
			Util.LogFile.Append(buf);
		}

		// No storage or name checks are made here because the image is printed directly at x,y
		// rather than stored.
		if (
			(x < 0) || (x > PPLZ.MAX_LABEL_WH) ||
			(y < 0) || (y > PPLZ.MAX_LABEL_WH) ||
			(string.IsNullOrEmpty(fontname)) ||
			(fontsize < 0) ||
			(string.IsNullOrEmpty(data)) ||
			(Enum.IsDefined(typeof(PPLZDataFormat), formatType) == false) ||
			(Enum.IsDefined(typeof(PPLZOrient), orient) == false) ||
			(width < 0)
		) {
			throw new BarcodePrinterIllegalArgumentException();
		}

		try {
			Bitmap bitmap = Util.BitmapEx.CreateTextBitmap(
				fontname,
				fontsize,
				useBold,
				useItalic,
				useUnderline,
				useStrikeout,
				data,
				width
			);

			int tmpDegrees = 0;
			switch ( orient ) {
			case PPLZOrient.Clockwise_90_Degrees : {
				tmpDegrees = 90;
				break;
			}
			case PPLZOrient.Clockwise_180_Degrees : {
				tmpDegrees = 180;
				break;
			}
			case PPLZOrient.Clockwise_270_Degrees : {
				tmpDegrees = 270;
				break;
			}
			case PPLZOrient.Clockwise_0_Degrees:
			default : {
				tmpDegrees = 0;
				break;
			}
			}

			Bitmap rotated = Util.BitmapEx.RotateToDegrees(
				bitmap,
				tmpDegrees
			);

			// The rotated bitmap's top-left corner lands at x,y, so after a 90 or 270 rotation the
			// footprint swaps width and height.
			parent.GraphicsUtil.__PrintGraphic(
				x,
				y,
				rotated,
				formatType
			);

			rotated.Dispose();
			bitmap.Dispose();
		} catch {
			throw new BarcodePrinterGeneralException();
		}
	}
}

}
