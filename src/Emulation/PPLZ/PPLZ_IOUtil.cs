/*
 * Turns the parent PPLZ emulation's queue of command chunks into a complete label stream, returned
 * as one byte array or written piece by piece to the parent's connection. It also adds raw bytes,
 * strings or file contents to that queue. Output is wrapped in the ^XA start and ^XZ end markers,
 * and a trailing start marker left in the queue is dropped together with the end marker. The queue
 * is shared with the other helpers of the same PPLZ, so the order of Append and Set calls is the
 * order of commands in the output. PrintOut always empties the queue afterwards; ToArray empties
 * it only when asked.
 */
using System;
using System.IO;
using System.Linq;
using BarcodePrinter_API.Util;
using BarcodePrinter_API;

namespace BarcodePrinter_API.Emulation.PPLZ
{
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
	public class PPLZ_IOUtil
	{
		/// <summary>
		/// Owning emulation; its queueBuf is read and cleared here and appended to by the Append
		/// methods.
		/// </summary>
		private PPLZ parent;

		/// <summary>
		/// Logs the argument when logging is on, then rejects null so every later method can use
		/// parent without checking.
		/// </summary>
		public PPLZ_IOUtil(PPLZ emulation)
		{
			if (BarcodePrinter_API.Util.LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.PPLZ_IOUtil()" + Environment.NewLine;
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

			this.parent = emulation;
		}

		/// <summary>
		/// Returns null, not an empty array, when nothing is queued, and leaves the queue alone in
		/// that case. Otherwise it builds the stream in a MemoryStream and clears the queue in
		/// finally only when isClear is true, so an exception while building still empties it.
		/// </summary>
		internal byte[] __ToArray(bool isClear)
		{
			if (parent.queueBuf.Count == 0)
				return null;

			try {
				MemoryStream ms = new MemoryStream();
				String str;
				Byte[] data = new byte[0];

				// Start Label
				str = "^XA\r\n";
				// data now holds the start marker's bytes and keeps them until the loop, where it
				// is the value the last chunk is compared with.
				Out.CopyToBuffer(str, 0, ref data);
				ms.Write(data, 0, data.Length);

				// Middle Label
				int cnt = 0;
				bool isEndLabel = false;

				foreach(byte[] binary in parent.queueBuf) {
					// Check the end command
					if (cnt == (parent.queueBuf.Count - 1)) {
						if (binary.SequenceEqual<byte>(data)) {
							// Is End Data ?
							isEndLabel = true;
							break;	// Skip End Command						
						}
					}

					ms.Write(binary, 0, binary.Length);
					cnt++;
				}

				// End Label
				if (!isEndLabel) {
					str = "^XZ\r\n";
					Out.CopyToBuffer(str, 0, ref data);
					ms.Write(data, 0, data.Length);
				}

				// The whole assembled stream is logged once, followed by a line break.
				if (LogFile.Enabled) {
					byte[] bin = ms.ToArray();
					LogFile.Append(bin, 0, bin.Length);
					LogFile.Append("\r\n");
				}
				return ms.ToArray();
			} catch {
				throw;
			} finally {
				if (isClear) {
					Out.ClearQueue(parent.queueBuf);
				}
			}
		}
		
		/// <summary>
		/// Same framing and last-chunk check as __ToArray, but each piece is written straight to
		/// parent.Parent.Connection instead of being buffered. An empty queue sends nothing, and
		/// otherwise the queue is cleared in finally whether or not a write throws.
		/// </summary>
		public void PrintOut()
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.PrintOut()" + Environment.NewLine;

				LogFile.Append(logMsg);
			}

			if (parent.queueBuf.Count == 0)
				return;

			try {
				String str;
				Byte[] data = new byte[0];

				// Start Label
				str = "^XA\r\n";
				Out.CopyToBuffer(str, 0, ref data);
				if (LogFile.Enabled) {
					LogFile.Append(data, 0, data.Length);
				}
				parent.Parent.Connection.Write(data);

				// Middle Label
				int cnt = 0;
				bool isEndLabel = false;

				foreach(byte[] binary in parent.queueBuf) {
					// Check the end command
					if (cnt == (parent.queueBuf.Count - 1)) {
						// data still holds the start marker here, so this is the same
						// trailing-marker check as in __ToArray.
						if (binary.SequenceEqual<byte>(data)) {
							// Is End Data ?
							isEndLabel = true;
							break;	// Skip End Command
						}
					}
					if (LogFile.Enabled) {
						LogFile.Append(binary, 0, binary.Length);
					}
					parent.Parent.Connection.Write(binary, 0, binary.Length);
					cnt++;
				}

				// End Label
				if (!isEndLabel) {
					str = "^XZ\r\n";
					Out.CopyToBuffer(str, 0, ref data);
					if (LogFile.Enabled) {
						LogFile.Append(data, 0, data.Length);
						LogFile.Append("\r\n");
					}
					parent.Parent.Connection.Write(data);
				}
			} catch {
				throw;
			} finally {
				Out.ClearQueue(parent.queueBuf);
			}
		}

		/// <summary>
		/// Leaves the queue intact, so repeated calls return the same bytes until the queue
		/// changes.
		/// </summary>
		public Byte[] ToArray()
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.ToArray()" + Environment.NewLine;

				LogFile.Append(logMsg);
			}

			return __ToArray(false);
		}
		
		public Byte[] ToArray(bool isClear)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.ToArray()" + Environment.NewLine;
				logMsg += "\tisClear: " + isClear.ToString() + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			return __ToArray(isClear);
		}

		/// <summary>
		/// File.Exists is false for a null, empty or missing path, so all of these raise the
		/// illegal-argument exception before any read. Any failure while reading becomes the
		/// general exception, and the queue is touched only after the read finished.
		/// </summary>
		public void AppendFile(String filePath)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.AppendFile()" + Environment.NewLine;
				logMsg += "\tfilePath: " + ((String.IsNullOrEmpty(filePath)) ? "(NULL)" : filePath) + Environment.NewLine;
				LogFile.Append(logMsg);
			}

			if (!File.Exists(filePath)) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			Byte[] data = null;

			try {
				using(FileStream fs = File.OpenRead(filePath)) {
					data = new Byte[fs.Length];
					fs.Read(data, 0, (int)fs.Length);
					fs.Close();
				}
			} catch {
				throw new BarcodePrinterGeneralException();
			}

			Out.CopyToBuffer(data, 0, data.Length, this.parent.queueBuf);
		}

		/// <summary>
		/// Rejects a null array or a negative offset or count. The log records the whole array
		/// rather than just the offset/count slice.
		/// </summary>
		public void AppendData(Byte[] array, int offset, int count)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.AppendData()" + Environment.NewLine;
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

			if (array == null || offset < 0 || count < 0) {
				throw new BarcodePrinterIllegalArgumentException();
			}

			Out.CopyToBuffer(array, offset, count, this.parent.queueBuf);
		}

		/// <summary>
		/// Unlike the byte overload, this does no argument check of its own before handing the
		/// string to Out.CopyToBuffer.
		/// </summary>
		public void AppendData(String str)
		{
			if (LogFile.Enabled) {
				string logMsg = "PPLZ.PPLZ_IOUtil.AppendData()" + Environment.NewLine;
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
