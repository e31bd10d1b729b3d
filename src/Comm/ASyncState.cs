/*
 * Holds the state for an asynchronous receive from a file or network stream, and keeps the
 * received chunks in a queue for a reader. Either Init overload attaches the stream and a
 * completion event. SendDataToQueue adds bytes and GetDataFromQueue takes them out, both under one
 * mutex that keeps the queue, read index and available count in step. dataEvent stays signaled
 * while unread bytes remain or after an error is recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// State object for receiving data from remote device.
    /// </summary>
    class ASyncState
    {
        private FileStream fStream;
        private NetworkStream netStream;
        private byte[] buffer;
        private Exception ex = null;

        private int counter;

        private ManualResetEvent manualEvent;
        private ManualResetEvent dataEvent;
        private Mutex mut;
        private Queue<byte[]> queueBuf;
        /// <summary>
        /// Read position passed by reference to Util.Out.ReadFromQueue, which carries it between
        /// calls; it is only touched while mut is held.
        /// </summary>
        private int queueBufLastIndex;
        private int queueBuftotalAvailable;

        public NetworkStream NetStream { get { return netStream; } }
        public FileStream FStream { get { return fStream; } }
        public byte[] Buffer { get { return buffer; } }
        public int Available { get { return queueBuftotalAvailable; } }
        public ManualResetEvent ManualEvent { get { return manualEvent; } }
        public ManualResetEvent DataEvent { get { return dataEvent; } }
        public Exception ExceptionInfo
        {
            get { return ex; }
            set
            {
                ex = value;
                // Signaling here wakes a reader blocked on DataEvent, so it sees the error instead
                // of waiting for data.
                dataEvent.Set();
            }
        }

        public int Counter { get { return counter; } set { counter = value; } }

        public ASyncState(int bufferSize)
        {
            buffer = new byte[bufferSize];
            fStream = null;
            manualEvent = null;
            // Starts unsignaled because the queue is empty.
            dataEvent = new ManualResetEvent(false);
            mut = new Mutex();
            queueBuf = new Queue<byte[]>();
            queueBufLastIndex = 0;
            queueBuftotalAvailable = 0;

            counter = 0;
        }

        ~ASyncState()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose the state;
        /// </summary>
        public void Dispose()
        {
            mut.Close();
            dataEvent.Close();
            queueBuf.Clear();
        }

        /// <summary>
        /// Init for receive from a file stream.
        /// </summary>
        public void Init(FileStream fStream, ManualResetEvent manualEvent)
        {
            this.fStream = fStream;
            this.manualEvent = manualEvent;
        }

        /// <summary>
        /// Init for receive from a tcp device.
        /// </summary>
        public void Init(NetworkStream netStream, ManualResetEvent manualEvent)
        {
            this.netStream = netStream;
            this.manualEvent = manualEvent;
        }

        /// <summary>
        /// Move the data into the queue.
        /// </summary>
        public void SendDataToQueue(byte[] array, int offset, int count)
        {
            mut.WaitOne();
            Util.Out.CopyToBuffer(array, offset, count, queueBuf);
            // The running total grows by count. For example, sending 512 bytes and then reading
            // 200 leaves Available at 312.
            queueBuftotalAvailable += count;
            dataEvent.Set();
            mut.ReleaseMutex();
        }

        /// <summary>
        /// Read data from the Queue.
        /// </summary>
        public int GetDataFromQueue(byte[] array, int offset, int count)
        {
            mut.WaitOne();
            int c = Util.Out.ReadFromQueue(array, offset, count, queueBuf, ref queueBufLastIndex);
            queueBuftotalAvailable -= c;
            // The event is reset only when the total reaches zero, so a reader that took part of
            // the data is still woken for the rest.
            if(0 == queueBuftotalAvailable)
                dataEvent.Reset();
            mut.ReleaseMutex();
            return c;
        }
    }
}
