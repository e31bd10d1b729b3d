using System;
using System.Collections.Concurrent;
using System.Text;

namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// Copies command text and data into an emulation's queue. Every call queues at most one
    /// array, so the queue keeps the order and the boundaries of the calls; null or empty input
    /// queues nothing. Command text is ASCII, one byte per character.
    /// </summary>
    internal static class Out
    {
        internal static void CopyToBuffer(string src, ConcurrentQueue<byte[]> queue)
        {
            if (String.IsNullOrEmpty(src))
                return;

            queue.Enqueue(Encoding.ASCII.GetBytes(src));
        }

        /// <summary>
        /// The bytes are copied, so the caller may reuse its array after the call. A range outside
        /// src is reported as a general exception and queues nothing.
        /// </summary>
        internal static void CopyToBuffer(byte[] src, int offset, int count, ConcurrentQueue<byte[]> queue)
        {
            if (src == null || count == 0)
                return;

            try
            {
                byte[] data = new byte[count];
                Array.Copy(src, offset, data, 0, count);
                queue.Enqueue(data);
            }
            catch
            {
                throw new BarcodePrinterGeneralException();
            }
        }

        /// <summary>
        /// Replaces dest with the bytes of src from the character at offset on, so dest holds
        /// exactly those bytes and can be compared with a queued command.
        /// </summary>
        internal static void CopyToBuffer(string src, int offset, ref byte[] dest)
        {
            dest = Encoding.ASCII.GetBytes(src.Substring(offset));
        }

        /// <summary>
        /// Queues the array itself, not a copy; the caller must not change it afterwards.
        /// </summary>
        internal static void AppendtoBuffer(byte[] src, ConcurrentQueue<byte[]> queue)
        {
            if (src == null || src.Length == 0)
                return;

            queue.Enqueue(src);
        }

        internal static void ClearQueue(ConcurrentQueue<byte[]> queue)
        {
            byte[] data;
            while (queue.TryDequeue(out data))
            {
            }
        }
    }
}
