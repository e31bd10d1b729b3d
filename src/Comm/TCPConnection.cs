using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Implementation of a tcp communication connection used to send/receive information from a designated port.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class TCPConnection: IPrinterConnection, System.IDisposable
	{
		/// <summary>
		/// Null until Open and again after Dispose. IsConnected checks for null before Connected.
		/// </summary>
		private TcpClient m_tcpClient;

        private int m_writeTimeout;
        private int m_readTimeout;
        private AsyncCallback m_asyncWriteCallback;
        private ASyncStateEx m_asyncWriteState;
        private AsyncCallback m_asyncReadCallback;
        private ASyncStateEx m_asyncReadState;
        private Thread m_thread;

        /// <summary>
        /// In seconds. Dispose multiplies it by 1000, so each drain Receive may block up to 15000
        /// ms.
        /// </summary>
        internal const int MaxLingerTime = 15;

        public int WriteTimeout
        {
            get => m_writeTimeout;
            // The value is stored so that Open can apply it to a client created later. If a client
            // already exists it is applied at once; -1 means no timeout, which the client takes as 0.
            set
            {
                m_writeTimeout = value;
                if (m_tcpClient != null)
                {
                    m_tcpClient.SendTimeout = ClientTimeout(value);
                }
            }
        }
        public int ReadTimeout
        {
            get => m_readTimeout;
            // Same rule as WriteTimeout: stored for Open, applied now if a client exists.
            set
            {
                m_readTimeout = value;
                if (m_tcpClient != null)
                {
                    m_tcpClient.ReceiveTimeout = ClientTimeout(value);
                }
            }
        }
        /// <summary>
        /// TcpClient takes 0, not InfiniteTimeout, for no timeout.
        /// </summary>
        private static int ClientTimeout(int timeout) => (timeout == InfiniteTimeout) ? 0 : timeout;
        public bool CanWrite => true;
        public bool CanRead => true;
        public bool IsConnected
        {
            get
            {
                return (m_tcpClient != null && m_tcpClient.Connected);
            }
        }
        
        /// <summary>
        /// True for the two-argument constructors; only the three-argument constructor can select
        /// synchronous mode.
        /// </summary>
        public bool IsAsync { get; internal set; }
        public IPAddress Address { get; internal set; }
        public int Port { get; internal set; }

        public const int InfiniteTimeout = -1;

        #region Construction and Destruction

       	// private Constructor
		private void InitConstructors(IPAddress address, int port, bool useAsync)
		{
			// No need to create a client connection yet.
			// The socket connection should be internal and created when needed within other 
            // methods of this class 

			// Cache off the members for later use
            Address = address;
            Port = port;
            IsAsync = useAsync;
            // No client exists yet, so these setters only store -1 in the fields.
            WriteTimeout = InfiniteTimeout;
            ReadTimeout = InfiniteTimeout;
		}

		// private Constructor
		private void InitConstructors(string hostnameOrAddress, int port, bool useAsync)
		{
            try
            {
                IPAddress [] addressList;
                // Only the first resolved address is used. Its family later decides whether Open
                // creates an IPv4 or an IPv6 socket. An empty result makes the index fail, and the
                // catch-all reports that as a general exception.
                addressList = Dns.GetHostAddresses(hostnameOrAddress);
                InitConstructors(addressList[0], port, useAsync);
            }
            catch (BarcodePrinterIllegalArgumentException)
            {
                // Listed first so the library's own exception passes through unwrapped instead of
                // reaching the catch-all.
                throw;
            }
            catch (SocketException ex)
		    {
		        // Resolution failures such as an unknown host name are reported as connection
		        // errors.
		        throw new BarcodePrinterConnectionException(ex);
		    }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new BarcodePrinterIllegalArgumentException(ex);
            }

            catch (Exception ex)
            {
                throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException);
            }

		}

		// public Constructor
		public TCPConnection(IPAddress address, int port)
		{
            InitConstructors(address, port, true);
		}

		// public Constructor
		public TCPConnection(string hostnameOrAddress, int port)
		{
            InitConstructors(hostnameOrAddress, port, true);
		}

        // public Constructor
        public TCPConnection(string hostnameOrAddress, int port, bool useAsync)
        {
            InitConstructors(hostnameOrAddress, port, useAsync);
        }

		#endregion

        
		public const string DefaultAddress = "0.0.0.0";
        /// <summary>
        /// 9100 is the usual raw print port for network printers.
        /// </summary>
        public const int DefaultPort = 9100;

        #region Disposable Pattern

        /// <summary>
        /// Public class finalizer.
        /// </summary>
        ~TCPConnection() =>
            // Finalizer calls Dispose(false)
            Dispose(false);

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (IsConnected)
                    {
                        // Shutting down only the send side tells the printer no more data is
                        // coming while still allowing its remaining replies to be read. The loop
                        // below discards those bytes until the printer closes its side, which
                        // makes Receive return 0.
                        m_tcpClient.Client.Shutdown(SocketShutdown.Send);
                        byte[] buffer = new byte[128];

                        m_tcpClient.ReceiveTimeout = MaxLingerTime * 1000;

                        Stopwatch stopWatch = new Stopwatch();
                        stopWatch.Restart();

                        int bytesRead;
                        SocketError errorCode;
                        do
                        {
                            bytesRead = m_tcpClient.Client.Receive(buffer, 0, buffer.Length, SocketFlags.None, out errorCode);
                        } while (bytesRead != 0);
                                
                        stopWatch.Stop();
                        m_tcpClient.Client.Close();
                        m_tcpClient.Close();

                        // A drain that took 2000 ms or more adds a fixed 500 ms pause, so Dispose
                        // can last the drain time plus half a second.
                        if (stopWatch.ElapsedMilliseconds >= 2000)
                            System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        // Reached when Open never ran, which leaves the client null, or when the
                        // socket is already disconnected.
                        m_tcpClient?.Client.Close();
                        m_tcpClient?.Close();
                    }
                                	
                    // The socket is closed first so that any pending BeginRead or BeginWrite
                    // completes and its callback marks the state inactive. With the socket still
                    // open, a pending read could keep these loops waiting.
                    if (m_asyncReadState != null)
                    {
                        while(!m_asyncReadState.IsInactiveEx())
                            Thread.Sleep(10);
                    }                        
                    if (m_asyncWriteState != null)
                    {
                        while(!m_asyncWriteState.IsInactiveEx())
                            Thread.Sleep(10);
                    }      
                                	
                    m_tcpClient = null;
                    if (m_thread != null)
                    {
                        if (m_thread.IsAlive)
                        {
                            // Interrupt breaks the reader thread's wait on ManualEvent. Join waits
                            // until the thread has stopped touching m_asyncReadState, which is
                            // disposed just below.
                            m_thread.Interrupt();
                            m_thread.Join();
                        }

                        m_thread = null;
                    }

                    m_asyncWriteState?.Dispose();
                    m_asyncWriteState = null;

                    m_asyncReadState?.Dispose();
                    m_asyncReadState = null;
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new BarcodePrinterConnectionException(ex);
            }

            catch (System.Exception ex)
            {
                throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException);
            }
            finally
            {
                // Repeats the cleanup in case the try block threw partway. On the finalizer path
                // (disposing false), only the fields are cleared and no other managed object is
                // touched.
                try
                {
                    // This ensures that the underlying resources are immediately freed:
                    if (disposing)
                    {
                        m_tcpClient?.Client.Close();
                        m_tcpClient?.Close();
                    }
                } finally
                {
                    m_tcpClient = null;
                }
                            
                try
                {
                    if (disposing)
                    {
                        // Wait for thread to exit!
                        if (m_thread != null)
                        {
                              m_thread.Interrupt();
                              m_thread.Join();
                              m_thread = null;
                        }                                    
                    }
                } finally
                {
                    m_thread = null;
                }
                						
                m_asyncWriteState = null;
                m_asyncReadState = null;
            }
        }

        #endregion

        /// <summary>
        /// IPv4 is returned in dotted form. IPv6 is written as eight full 4-digit groups, with no
        /// "::" shortening and no dropped leading zeros; for example, fe80::1 becomes
        /// fe80:0000:0000:0000:0000:0000:0000:0001. Link-local addresses get "%scope" appended. Any
        /// other family yields an empty string.
        /// </summary>
        public static string IPAddressNonTransitional(bool isLower, IPAddress address)
        {
            var addressNonTransitional = address.ToString();
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                return addressNonTransitional;
            }
            
            addressNonTransitional = "";
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                var bytes = address.GetAddressBytes();
                
                for (var i = 0; i < 16; i += 2)
                {
                    if (i != 0)
                        addressNonTransitional += ":";
                    // Each pair of bytes forms one group; for example, bytes 0x0F and 0xA0 give
                    // "0fa0", or "0FA0" when isLower is false.
                    addressNonTransitional += string.Format(isLower ? "{0:x2}{1:x2}" : "{0:X2}{1:X2}",
                        bytes[i], bytes[i + 1]);
                }
                
                // Link-local addresses should include the scope index, as used by the current device.
                // http://technet.microsoft.com/en-us/library/cc740207(v=ws.10).aspx
                //          Find-NetRoute -RemoteIPAddress fe80::bbfd:263c:9cd1:cb19
                if (address.IsIPv6LinkLocal)
                {
                    addressNonTransitional += string.Format("%{0}", address.ScopeId);
                }

                return addressNonTransitional;
            }

            return addressNonTransitional;
        }

        private void ThreadProc(object data)
        {
            // Reads its state through the argument passed to Thread.Start, not through its own
            // instance.
            var conn = data as TCPConnection;
            var readState = conn.m_asyncReadState;
            try
            {
                while (true)
                {
                    // Reset comes before BeginRead so the wait below is released only by this
                    // read's callback.
                    readState.ManualEvent.Reset();
                    readState.ActiveEx();
                    var netStream = readState.Stream as System.Net.Sockets.NetworkStream;
                    var asyncResult = netStream.BeginRead(readState.Buffer, 0, readState.Buffer.Length, conn.m_asyncReadCallback, readState);
                    // The infinite wait ends either when the callback sets the event or when
                    // Dispose calls Interrupt. Interrupt raises ThreadInterruptedException, which
                    // the catch below records.
                    var success = readState.ManualEvent.WaitOne(InfiniteTimeout, true);
                    Debug.Assert(success);
                    if (!asyncResult.IsCompleted)
                    {
                        // Operation cancelled because stream closed.
                        break;
                    }
                    // Errors the callback stored are rethrown so the catch records them and the
                    // loop stops. After that, no further reads are issued on this connection.
                    if (readState.ExceptionInfo != null)
                    {
                        throw new System.Exception(readState.ExceptionInfo.Message);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Read and BytesAvailable report this stored exception as a connection error.
                readState.ExceptionInfo = e;
                readState.InactiveEx();
            }
        }

        /// <summary>
        /// Async callback that processes the write completion for asynchronous write operations.
        /// It completes the pending write and flushes the stream.
        /// </summary>
        /// <param name="asyncResult">Async callback context information</param>
        private void EndWriteCallback(IAsyncResult asyncResult)
        {
            // Runs on an I/O thread where an exception would have no caller, so failures are
            // stored in ExceptionInfo for Write to rethrow.
            ASyncStateEx writeState = null;
            try
            {
                writeState = (ASyncStateEx)asyncResult.AsyncState;
                if (writeState.Stream is NetworkStream netStream && netStream.CanWrite)
                {
                    netStream.EndWrite(asyncResult);
                    netStream.Flush();
                }
            }
            catch (System.Exception e)
            {
                if (writeState != null)
                {
                    writeState.ExceptionInfo = e;
                }
            }
            finally
            {
                if (writeState != null)
                {
                    // Marked inactive before Set, so a writer released by the event already sees
                    // the state as idle.
                    writeState.InactiveEx();
                    writeState.ManualEvent.Set();
                }
            }
        }

        /// <summary>
        /// Async callback that processes the read notification for asynchronous read operations.
        /// It reads incoming data and places it into a queue which can be read from the upper layers.
        /// </summary>
        /// <param name="asyncResult">Async callback context information</param>
        private void EndReadCallback(IAsyncResult asyncResult)
        {
            // Same pattern as the write callback. A 0-byte result from a remote close queues
            // nothing.
            ASyncStateEx readState = null;
            int bytesRead = -1;
            try
            {
                readState = (ASyncStateEx)asyncResult.AsyncState;
                if (readState.Stream is NetworkStream netStream && netStream.CanRead)
                {
                    bytesRead = netStream.EndRead(asyncResult);
                    if (bytesRead > 0)
                    {
                        readState.SendDataToQueue(readState.Buffer, 0, bytesRead);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (readState != null)
                {
                    readState.ExceptionInfo = e;
                }
            }
            finally
            {
                if (readState != null)
                {
                    readState.InactiveEx();
                    // After a remote close the reader thread is not woken to read again: it waits
                    // until Dispose interrupts it.
                    if (bytesRead != 0)
                        readState.ManualEvent.Set();
                }
            }
        }

        public override string ToString()
        {
            if (Address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return "TCP:[" + IPAddressNonTransitional(true, Address) + "]:" + Port;
            }
            else
                return "TCP:" + IPAddressNonTransitional(true, Address) + ":" + Port;
        }

		/// <summary>
		/// Opens a tcp port for read/write operations
		/// </summary>
		/// <exception cref="BarcodePrinter.BarcodePrinterConnectionException">Thrown if the port is already open or cannot be created properly</exception>
		public void Open()
		{
            // Open the actual internal socket based on the information that was 
            // stored within the constructor (i.e. address and port)
            if (m_tcpClient != null)
            {
                throw new BarcodePrinterConnectionException();
            }
            bool success = false;
            try
            {
                // The socket family must match Address or the connect fails.
                m_tcpClient = new TcpClient(Address.AddressFamily);
                m_tcpClient.SendTimeout = ClientTimeout(WriteTimeout);
                m_tcpClient.ReceiveTimeout = ClientTimeout(ReadTimeout);
                // Turning off Nagle's algorithm sends short printer commands at once instead of
                // holding them to combine with later data.
                m_tcpClient.Client.NoDelay = true;
                IAsyncResult asyncResult = m_tcpClient.BeginConnect(Address, Port, null, null);
                // Waiting on BeginConnect limits the connect to 3000 ms instead of the operating
                // system's much longer default. A timeout throws, and the finally block closes the
                // half-built client.
                bool callSuccess = asyncResult.AsyncWaitHandle.WaitOne(3000 /*Connection timeout value of 3 seconds*/, true);
                if (!callSuccess)
                {
                    throw new BarcodePrinterConnectionException();
                }
                // A refused or failed connect surfaces here as a SocketException.
                m_tcpClient.EndConnect(asyncResult);

                if (IsAsync)
                {
                    m_asyncWriteCallback = this.EndWriteCallback;
                    m_asyncWriteState = new ASyncStateEx(0, m_tcpClient.GetStream());
                
                    m_asyncReadCallback = this.EndReadCallback;
                    m_asyncReadState = new ASyncStateEx(2048, m_tcpClient.GetStream());

                    m_thread = new Thread(ThreadProc);
                    Debug.Assert(m_thread != null);
                    // Marked as a background thread so a reader left running cannot keep the
                    // process alive.
                    m_thread.IsBackground=true;
                    m_thread.Start(this);   // Hands this off to the thread!
                }

                success = true;
            }
		    catch (BarcodePrinterConnectionException)
		    {
		        throw;
		    }
            catch (SocketException ex)
		    {
		        throw new BarcodePrinterConnectionException(ex);
		    }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new BarcodePrinterIllegalArgumentException(ex);
            }

            catch (Exception ex)
            {
                throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException);
            }
            finally
            {
                // Any failure tears down the partial connection. Errors from Close are swallowed
                // so the original exception is the one that propagates.
                if (!success)
                {
                    try
                    {
                        Close();
                    }
                    catch { }
                }
            }
		}

		/// <summary>
		/// Close the tcp port for communication between the host and printer
		/// </summary>
		public void Close()
		{
			// Close and Dispose are the same operation, including the drain of remaining printer
			// data.
			Dispose();
		}

		/// <summary>
		/// Writes data to the tcp printer
		/// </summary>
		/// <param name="array">Array containing the data</param>
		/// <exception cref="BarcodePrinter.BarcodePrinterInvalidPortException">Thrown if the port is not valid</exception>
		/// <exception cref="BarcodePrinter.BarcodePrinterConnectionException">Thrown if the port is not open or cannot be read during this write operation</exception>
		/// <exception cref="System.TimeoutException">Thrown when there was a problem writting to the port.</exception>
		public void Write(byte[] array)
		{
			Write(array, 0, array.Length);
		}

        /// <summary>
        /// Writes data to the tcp printer
        /// </summary>
        /// <param name="array">Array containing the data</param>
        /// <param name="offset">Offset within the data array</param>
        /// <param name="count">Number of bytes to write</param>
        /// <exception cref="BarcodePrinter.BarcodePrinterInvalidPortException">Thrown if the port is not valid</exception>
        /// <exception cref="BarcodePrinter.BarcodePrinterConnectionException">Thrown if the port is not open or cannot be read during this write operation</exception>
        /// <exception cref="System.TimeoutException">Thrown when there was a problem writting to the port.</exception>
        public void Write(byte[] array, int offset, int count)
        {
            if (!IsConnected)
            {
                throw new BarcodePrinterConnectionException();
            }
            try
            {
                NetworkStream netStream = this.m_tcpClient.GetStream();

                if (IsAsync)
                {
                    // In async mode only one write may be outstanding. If an earlier write is
                    // still active, for example after a timeout, the next write fails at once
                    // without sending.
                    if (!this.m_asyncWriteState.IsInactiveEx())
                    {
                        throw new BarcodePrinterWriteTimeoutException();
                    }

                    // Reset comes before ActiveEx and BeginWrite so the wait only sees this
                    // write's completion.
                    this.m_asyncWriteState.ManualEvent.Reset();
                    this.m_asyncWriteState.ActiveEx();

                    netStream.BeginWrite(array, offset, count, this.m_asyncWriteCallback, this.m_asyncWriteState);
                    bool callSuccess = this.m_asyncWriteState.ManualEvent.WaitOne(this.WriteTimeout, true);
                    // A failure reported by the callback is checked before the timeout, so it
                    // takes precedence.
                    if (this.m_asyncWriteState.ExceptionInfo != null)
                    {
                        throw new BarcodePrinterConnectionException(this.m_asyncWriteState.ExceptionInfo.Message);
                    }

                    if (!callSuccess)
                    {
                        throw new BarcodePrinterWriteTimeoutException();
                    }
                }
                else
                {
                    // In sync mode a send timeout arrives as an IOException, so it is reported as
                    // a connection error, not as a write timeout.
                    netStream.Write(array, offset, count);
                    netStream.Flush();
                }
            }
		    catch (BarcodePrinterConnectionException)
		    {
		        throw;
		    }
            catch (BarcodePrinterWriteTimeoutException)
            {
                throw;
            }
            catch (TimeoutException ex)
            {
                throw new BarcodePrinterWriteTimeoutException(ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new BarcodePrinterConnectionException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new BarcodePrinterIllegalArgumentException(ex);
            }
            catch (Exception ex)
            {
                throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException);
            }
        }

		/// <summary>
		/// Read data from the port
		/// </summary>
		/// <param name="array">Array where the read data will be stored</param>
		/// <param name="offset">Offset within the array to begin storing the read data</param>
        /// <param name="count">The length of data to read into data.</param>
		/// <returns>The number of bytes actually read</returns>
		/// <exception cref="BarcodePrinter.BarcodePrinterInvalidPortException">Thrown if the port is not valid</exception>
		/// <exception cref="BarcodePrinter.BarcodePrinterConnectionException">Thrown if the port is not open or cannot be read during this read operation</exception>
		/// <exception cref="BarcodePrinter.BarcodePrinterIllegalArgumentException">Thrown if either offset or count are negative values</exception>
		/// <exception cref="System.TimeoutException">Thrown when there was a problem reading from the port.</exception>
		public int Read(byte[] array, int offset, int count)
		{
		    if (!IsConnected)
		    {
		        throw new BarcodePrinterConnectionException();
		    }

            try
            {
                int bytesRead;
                if (IsAsync)
                {
                    // The wait lasts until the reader thread queues data or ReadTimeout expires;
                    // -1 waits forever.
                    bool callSuccess = this.m_asyncReadState.DataEvent.WaitOne(this.ReadTimeout, true);
                    if (!callSuccess)
                    {
                        throw new BarcodePrinterReadTimeoutException();
                    }

                    if (this.m_asyncReadState.ExceptionInfo != null)
                    {
                        throw new BarcodePrinterConnectionException(this.m_asyncReadState.ExceptionInfo.Message);
                    }

                    // May return fewer than count bytes, depending on what is queued.
                    bytesRead = this.m_asyncReadState.GetDataFromQueue(array, offset, count);
                }
                else
                {
                    var netStream = this.m_tcpClient.GetStream();
                    // Returns 0 once the printer has closed the connection. A receive timeout
                    // arrives as an IOException and is reported as a connection error.
                    bytesRead = netStream.Read(array, offset, count);
                }
                return bytesRead;
            }
		    catch (BarcodePrinterConnectionException)
		    {
		        throw;
		    }
            catch (BarcodePrinterReadTimeoutException)
            {
                throw;
            }
            catch (TimeoutException ex)
            {
                throw new BarcodePrinterReadTimeoutException(ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new BarcodePrinterConnectionException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new BarcodePrinterIllegalArgumentException(ex);
            }
            catch (Exception ex)
            {
                throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Determines the number of bytes available (i.e. can be read) on a port.
        /// </summary>
        /// <returns>The number of bytes available on the port.</returns>
        public int BytesAvailable()
        {
            // Returns 0 when not connected instead of throwing.
            if (IsConnected) // Socket connections are either connected or not
            {
                if (IsAsync)
                {
                    if (this.m_asyncReadState.ExceptionInfo != null)
                    {
                        throw new BarcodePrinterConnectionException(this.m_asyncReadState.ExceptionInfo.Message);
                    }

                    // In async mode the reader thread has already pulled data off the socket, so
                    // only the queued count is meaningful here.
                    return this.m_asyncReadState.Available;
                }
                else
                {
                    return this.m_tcpClient.Client.Available;
                }
            }
            return 0;
        }

        /// <summary>
        /// Suspends the current thread until data becomes available on the port, or a maximum timeout is reached.
        /// </summary>
        /// <param name="maxTimeout">The maximum time to wait, in milliseconds.</param>
        public void WaitForData(int maxTimeout)
        {
            // -1 polls every 10 ms without end. A positive value is used up in steps of at most 10
            // ms; for example, 25 sleeps 10, 10, then 5. Zero or another negative value returns at
            // once. Running out of time returns normally, so callers must check BytesAvailable
            // themselves.
            while (InfiniteTimeout == maxTimeout || 0 < maxTimeout)
            {
                if (BytesAvailable() != 0)
                    return;
                
                if (InfiniteTimeout == maxTimeout)
                {
                    System.Threading.Thread.Sleep(10);
                }
                else
                {
                    var sleepTime = Math.Min(10, maxTimeout);
                    
                    System.Threading.Thread.Sleep(sleepTime);
                    maxTimeout -= sleepTime;
                }
            }
        }
	}
}
