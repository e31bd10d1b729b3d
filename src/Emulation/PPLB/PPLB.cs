/*
 * Builds one PPLB emulation object that owns a shared byte-array queue and six helper objects,
 * each constructed with this instance. The helpers are reachable through get-only properties, and
 * PrintOut passes control to the IO helper. The queue is assigned before any helper is built, so
 * it already exists while their constructors run.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{

[System.Runtime.InteropServices.ClassInterface(
	System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch
)]
public class PPLB : IEmulation {
	private BarcodePrinter parent;
	private PPLB_BarcodeUtil barcodeUtil;
	private PPLB_FormUtil formUtil;
	private PPLB_GraphicsUtil graphicsUtil;
	private PPLB_IOUtil ioUtil;
	private PPLB_SetUtil setUtil;
	private PPLB_TextUtil textUtil;
	/// <summary>
	/// Internal rather than private, so other classes in the assembly that hold this instance can
	/// reach it.
	/// </summary>
	internal System.Collections.Concurrent.ConcurrentQueue<byte[]> queueBuf;

	public static int MAX_LABEL_WH {
		get {
			return 32000;
		}
	}
	public static int MAX_MULTIPLE_WH {
		get {
			return 25;
		}
	}
	public BarcodePrinter Parent {
		set {
			// Null is rejected here. The constructor never assigns this field, so the getter
			// returns null until the first set.
			if ( value == null ) {
				throw new BarcodePrinterIllegalArgumentException();
			}
			parent = value;
		}

		get {
			return parent;
		}
	}
	public PPLB_BarcodeUtil BarcodeUtil {
		get {
			return barcodeUtil;
		}
	}
	public PPLB_FormUtil FormUtil {
		get {
			return formUtil;
		}
	}
	public PPLB_GraphicsUtil GraphicsUtil {
		get {
			return graphicsUtil;
		}
	}
	public PPLB_IOUtil IOUtil {
		get {
			return ioUtil;
		}
	}
	public PPLB_SetUtil SetUtil {
		get {
			return setUtil;
		}
	}
	public PPLB_TextUtil TextUtil {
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
	public PPLB() {
		if ( Util.LogFile.Enabled ) {
			string buf = "PPLB.PPLB()" + "\r\n";
			Util.LogFile.Append(buf);
		}

		try {
			queueBuf = new System.Collections.Concurrent.ConcurrentQueue<byte[]>();
			barcodeUtil = new PPLB_BarcodeUtil(this);
			formUtil = new PPLB_FormUtil(this);
			graphicsUtil = new PPLB_GraphicsUtil(this);
			ioUtil = new PPLB_IOUtil(this);
			setUtil = new PPLB_SetUtil(this);
			textUtil = new PPLB_TextUtil(this);
		} catch ( BarcodePrinterIllegalArgumentException e ) {
			throw e;
		} catch {
			throw new BarcodePrinterGeneralException();
		}
	}

	/**
	 * Copy data to queue buffer to parent printer driver.
	 * <br><br>
	 *
	 * <b>Throws :</b><br>
	 * <ul>
	 *   <li>BarcodePrinterGeneralException</li>
	 * </ul>
	 */
	public void PrintOut()
	{
		// No work is done here beyond calling the IO helper.
		ioUtil.PrintOut();
	}

	public override string ToString() {
		return "PPLB";
	}
}

}
