/*
 * Gives a PPLB emulation its output side. Commands queued in parent.queueBuf are either written to
 * the parent printer's connection by PrintOut or joined into one byte array by ToArray. AppendFile
 * and AppendData add raw bytes to the same queue. Each method logs its call and arguments when
 * LogFile is enabled. PrintOut needs the emulation's Parent set and its connection open, while
 * ToArray empties the queue only when asked to.
 */
using System;
using System.IO;
using BarcodePrinter_API.Util;
using BarcodePrinter_API;

namespace BarcodePrinter_API.Emulation.PPLB
{
	/// <summary>
	/// PPLB labels are framed by the caller's own N ... P commands, so unlike PPLZ_IOUtil nothing
	/// is added around the queued commands.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
	public class PPLB_IOUtil
	{
		/// <summary>
		/// The queue and printer belong to the emulation; this object only reads and clears them.
		/// </summary>
		private PPLB parent;

		public PPLB_IOUtil(PPLB emulation)
		{
			if (BarcodePrinter_API.Util.LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.PPLB_IOUtil()" + Environment.NewLine;
				logMsg += "\temulation : ";
				if (emulation == null) {
					logMsg += "(NULL)";
				} else {
					logMsg += emulation.ToString();
				}
				logMsg += Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// The argument is logged before it is checked, so a null emulation still shows up in
			// the log.
			if (emulation == null) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			this.parent = emulation;
		}

		internal byte[] __ToArray(bool isClear)
		{
			// An empty queue gives null, not an empty array.
			if (parent.queueBuf.Count == 0)
				return null;

			try {
				MemoryStream ms = new MemoryStream();

				foreach(byte[] binary in parent.queueBuf) {
					ms.Write(binary, 0, binary.Length);
				}

				if (LogFile.Enabled) {
					byte[] bin = ms.ToArray();
					LogFile.Append(bin, 0, bin.Length);
					LogFile.Append("\r\n");
				}
				return ms.ToArray();
			} finally {
				// Clearing in the finally block empties the queue even if copying fails.
				if (isClear) {
					Out.ClearQueue(parent.queueBuf);
				}
			}
		}

		/// <summary>
		/// Writes every queued buffer to the connection in order. The queue is always cleared,
		/// even if a write throws partway through, so a failed send is not retried with the same
		/// commands.
		/// </summary>
		public void PrintOut()
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.PrintOut()" + Environment.NewLine;

				LogFile.Append(logMsg);
			}

			try {
				foreach(byte[] binary in parent.queueBuf) {
					if (LogFile.Enabled) {
						LogFile.Append(binary, 0, binary.Length);
					}
					// Each queued buffer goes out as its own Write, in queue order.
					parent.Parent.Connection.Write(binary, 0, binary.Length);
				}
			} finally {
				Out.ClearQueue(parent.queueBuf);
			}
		}

		public Byte[] ToArray()
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.ToArray()" + Environment.NewLine;

				LogFile.Append(logMsg);
			}

			// Leaves the queue intact, so the same commands can still be printed or read again.
			return __ToArray(false);
		}

		public Byte[] ToArray(bool isClear)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.ToArray()" + Environment.NewLine;
				logMsg += "\tisClear: " + isClear.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			return __ToArray(isClear);
		}

		public void AppendFile(String filePath)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.AppendFile()" + Environment.NewLine;
				logMsg += "\tfilePath: " + ((String.IsNullOrEmpty(filePath)) ? "(NULL)" : filePath) + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// A null or empty path fails File.Exists and is rejected here, before any read.
			if (!File.Exists(filePath)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			Byte[] data = null;

			try {
				data = File.ReadAllBytes(filePath);
			} catch {
				// Any read failure becomes a general exception, and nothing is queued.
				throw new BarcodePrinterGeneralException();
			}

			Out.CopyToBuffer(data, 0, data.Length, this.parent.queueBuf);
		}

		public void AppendData(Byte[] array, int offset, int count)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.AppendData()" + Environment.NewLine;
				logMsg += "\tarray: ";
				if (array == null) {
					logMsg += "(NULL)";
					LogFile.Append(logMsg);
				} else {
					LogFile.Append(logMsg);
					LogFile.Append(array, 0, array.Length);
				}
				logMsg = Environment.NewLine;
				logMsg += "\toffset: " + offset.ToString() + Environment.NewLine;
				logMsg += "\tcount: " + count.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			// A null array or a negative offset or count is rejected before anything is queued.
			if (array == null || offset < 0 || count < 0) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			Out.CopyToBuffer(array, offset, count, this.parent.queueBuf);
		}

		public void AppendData(String str)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLB.PPLB_IOUtil.AppendData()" + Environment.NewLine;
				logMsg += "\tstr: ";
				if (str == null) {
					logMsg += "(NULL)";
					LogFile.Append(logMsg);
				} else {
					LogFile.Append(logMsg);
					LogFile.Append(str);
				}
				logMsg = Environment.NewLine;
				LogFile.Append(logMsg);
			}

			Out.CopyToBuffer(str, this.parent.queueBuf);
		}
	}
}
