/*
 * Buffers incoming bytes for an asynchronous reader as a queue of copied chunks, alongside a
 * caller-supplied stream object, a fixed-size work buffer and an atomic active/inactive flag.
 * SendDataToQueue appends a chunk, adds to the running byte count and sets DataEvent, and
 * GetDataFromQueue drains bytes and resets DataEvent once the count reaches zero. Both take a lock
 * on the queue's SyncRoot, so the total and the queue change together. A partly read head chunk
 * stays queued, and the read position inside it is carried between calls in m_queueBufLastIndex.
 */
using System;
using System.Threading;
using System.Collections;

namespace BarcodePrinter_API.Comm
{
    internal class ASyncStateEx : IDisposable
    {
        /// <summary>
        /// Holds Inactive or Active and is only read or changed through Interlocked calls.
        /// </summary>
        private int m_active;
        private const int Inactive = 0;
        private const int Active = 1;

        private bool      m_disposed  = false;
        private object    m_stream    = null;
        private byte[]    m_buffer    = null;
        /// <summary>
        /// ManualEvent is exposed but never set or reset here; DataEvent is driven by queued data
        /// and by ExceptionInfo.
        /// </summary>
        private ManualResetEvent m_manualEvent   = null;
        private ManualResetEvent m_dataEvent     = null;
        private Exception m_lastException = null;

        private Queue m_queueList = null;
        /// <summary>
        /// Bytes of the head chunk already handed out by earlier reads, so the next read resumes
        /// there.
        /// </summary>
        private int   m_queueBufLastIndex    = 0;
        /// <summary>
        /// Unread bytes across all queued chunks, as counted by the send and get methods.
        /// </summary>
        private int   m_queueBufTotalAvailable = 0;

        //
        // Constructor and Destructor 
        //
        public ASyncStateEx(int bufferSize, object stream)
        {
            m_buffer    = new byte[bufferSize];
            m_stream    = stream;
            m_manualEvent   = new ManualResetEvent(false);
            m_dataEvent   = new ManualResetEvent(false);
            m_queueList = new Queue();
        }
        ~ASyncStateEx()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer passes false, so the events and queue are released only on an explicit
        /// Dispose. After that the queue is null and the send and get methods cannot lock on it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
                return;

            if(disposing)
            {
                m_buffer     = null;
                m_queueList?.Clear();
                m_queueList  = null;
                m_manualEvent?.Close();
                m_manualEvent?.Dispose();
                m_manualEvent    = null;

                m_dataEvent?.Close();
                m_dataEvent?.Dispose();
                m_dataEvent    = null;
            }
            m_disposed = true;         
        }

        //
        // Public properties 
        //
        public object Stream
        {
            get { return m_stream; }
        }
        public byte[] Buffer
        {
            get { return m_buffer; }
        }
        public int Available
        {
            get {return m_queueBufTotalAvailable; }
        }

        public ManualResetEvent ManualEvent
        {
            get { return m_manualEvent; }
        }
        public ManualResetEvent DataEvent
        {
            get { return m_dataEvent; }
        }
        public Exception ExceptionInfo
        {
            get { return m_lastException; }
            // Setting DataEvent wakes any thread waiting for data, so it can notice the stored
            // error.
            set { m_lastException = value; m_dataEvent.Set(); }
        }

        //
        // Private members 
        //
        private void CopyToBuffer(byte[] src, int index, int len, Queue queue)
        {
            // A null source or zero length enqueues nothing.
            if(src == null || len == 0)
            {
            }
            else
            {
                try
                {
                    // Queuing a private copy means later reuse of the caller's array cannot alter
                    // bytes already queued.
                    byte[] chunk = new byte[len];
                    Array.Copy(src, index, chunk, 0, len);
                    queue.Enqueue(chunk);
                }
                catch
                {
                    // Any copy failure, such as index and len running past src, is rethrown as
                    // BarcodePrinterGeneralException.
                    throw new BarcodePrinterGeneralException();
                }
            }
        }
        /// <summary>
        /// Example: chunks of 5 and 3 bytes, offset 0, len 6. The first pass reads 5, dequeues the
        /// chunk and leaves len 1. The second pass reads 1 of 3, sets offset to 1 and stops,
        /// returning 6.
        /// </summary>
        private int ReadFromQueue(byte[] destination, int index, int len, Queue queue, ref Int32 offset)
        {
            if (destination == null || len == 0)
            {
                return 0;
            }
            else
            {
                try
                {
                    int read, total = 0;
                    while (queue.Count != 0)
                    {
                        byte[] chunk = (byte[])queue.Peek();
                        read = Math.Min(chunk.Length - offset, len);
                        Array.Copy(chunk, offset, destination, index, read);
                        total += read;
                        if (chunk.Length == read + offset)
                        {
                            queue.Dequeue();
                            offset = 0;
                            len -= read;
                            index += read;
                        }
                        else
                        {
                            offset = offset + read;
                            break;
                        }
                    }
                    return total;
                }
                catch
                {
                    throw new BarcodePrinterGeneralException();
                }
            }
        }

        //
        // Public methods 
        //
        public void ActiveEx()
        {
            // Only moves Inactive to Active, so a repeated call changes nothing.
            Interlocked.CompareExchange(ref m_active, Active, Inactive);
        }

        public void InactiveEx()
        {
            Interlocked.CompareExchange(ref m_active, Inactive, Active);
        }

        public bool IsInactiveEx()
        {
            // Comparing with Inactive and writing Inactive back serves as an atomic read that never
            // changes the state. Any value other than Active counts as inactive.
            return Interlocked.CompareExchange(ref m_active, Inactive, Inactive) != Active;
        }

        public void SendDataToQueue(byte[] array, int offset, int count)
        {
            lock(m_queueList.SyncRoot)
            {
                CopyToBuffer(array, offset, count, m_queueList);
                // Updated under the same lock as the queue, so readers never see the count and the
                // chunks out of step.
                m_queueBufTotalAvailable += count;
                m_dataEvent.Set();
            }
        }

        public int GetDataFromQueue(byte[] array, int offset, int count)
        {
            int result;
            lock(m_queueList.SyncRoot)
            {
                result = ReadFromQueue(array, offset, count, m_queueList, ref m_queueBufLastIndex);
                m_queueBufTotalAvailable -= result;
                // DataEvent is reset only when fully drained, so waiters still wake while any
                // bytes remain.
                if (m_queueBufTotalAvailable == 0)
                    m_dataEvent.Reset();
            }
            return result;
        }
    }
}
