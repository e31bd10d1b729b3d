namespace BarcodePrinter_API.Emulation.PPLZ
{

[System.Runtime.InteropServices.ClassInterface(
	System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch
)]
public class PPLZ : IEmulation {
	private BarcodePrinter parent;
	private PPLZ_BarcodeUtil barcodeUtil;
	private PPLZ_FormatUtil formatUtil;
	private PPLZ_GraphicsUtil graphicsUtil;
	private PPLZ_IOUtil ioUtil;
	private PPLZ_SetUtil setUtil;
	private PPLZ_TextUtil textUtil;
	/// <summary>
	/// Utility classes queue command bytes here; IOUtil frames them with ^XA and ^XZ when they
	/// are sent or read back.
	/// </summary>
	internal System.Collections.Concurrent.ConcurrentQueue<byte[]> queueBuf;

	/// <summary>
	/// Upper bound for coordinates and sizes in dots, shared by the validation in the utility
	/// classes.
	/// </summary>
	public static int MAX_LABEL_WH {
		get {
			return 32000;
		}
	}
	public BarcodePrinter Parent {
		set {
			if ( value == null ) {
				throw new BarcodePrinterIllegalArgumentException();
			}
			parent = value;
		}

		get {
			return parent;
		}
	}
	public PPLZ_BarcodeUtil BarcodeUtil {
		get {
			return barcodeUtil;
		}
	}
	public PPLZ_FormatUtil FormatUtil {
		get {
			return formatUtil;
		}
	}
	public PPLZ_GraphicsUtil GraphicsUtil {
		get {
			return graphicsUtil;
		}
	}
	public PPLZ_IOUtil IOUtil {
		get {
			return ioUtil;
		}
	}
	public PPLZ_SetUtil SetUtil {
		get {
			return setUtil;
		}
	}
	public PPLZ_TextUtil TextUtil {
		get {
			return textUtil;
		}
	}

	/**
	 * Create printer emulation instance.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterIllegalArgumentException</li>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 */
	public PPLZ() {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLZ.PPLZ()" + "\r\n";
			Util.LogFile.Append(buf);
		}

		// Every utility receives this instance and writes to queueBuf, so the queue is created
		// before any of them.
		try {
			queueBuf = new System.Collections.Concurrent.ConcurrentQueue<byte[]>();
			barcodeUtil = new PPLZ_BarcodeUtil(this);
			formatUtil = new PPLZ_FormatUtil(this);
			graphicsUtil = new PPLZ_GraphicsUtil(this);
			ioUtil = new PPLZ_IOUtil(this);
			setUtil = new PPLZ_SetUtil(this);
			textUtil = new PPLZ_TextUtil(this);
		} catch ( BarcodePrinterIllegalArgumentException e ) {
			throw e;
		} catch {
			throw new BarcodePrinterGeneralException();
		}
	}

	/**
	 * Send the queued label to the parent printer's connection.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 */
	public void PrintOut()
	{
		ioUtil.PrintOut();
	}

	public override string ToString() {
		return "PPLZ";
	}
}

}
