using System;
using System.Linq;
using System.Management;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Runtime.InteropServices;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Printer connection over a serial port.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]  // Needed for COM/VB6
    public class SerialConnection : IPrinterConnection, IDisposable
    {
        #region Class members

        SerialPort m_serialPort = null;
        string m_portName = null;
        int m_baudRate;
        Parity m_parity;
        int m_dataBits;
        StopBits m_stopBits;
        Handshake m_handshake;
        int m_writeTimeout;
        int m_readTimeout;
        bool m_isNonVirtualPort; 

        /// <summary>
        /// Indicates an infinite time-out period.
        /// </summary>
        public const int InfiniteTimeout = -1;
        /// <summary>
        /// The default port name is "COM1".
        /// </summary>
        public const string DefaultPortName = "COM1";
        /// <summary>
        /// The default baud rate is 9600.
        /// </summary>
        public const int DefaultBaudRate = 9600;
        /// <summary>
        /// The default parity is 'SerialParity.None'
        /// </summary>
        public const SerialParity DefaultParity = SerialParity.None;
        /// <summary>
        /// The default number of data bits is eight.
        /// </summary>
        public const int DefaultDataBits = 8;
        /// <summary>
        /// The default stop bits is 'SerialStopBits.One'
        /// </summary>
        public const SerialStopBits DefaultStopBits = SerialStopBits.One;
        /// <summary>
        /// The default handshake is 'SerialHandshake.None'
        /// </summary>
        public const SerialHandshake DefaultHandshake = SerialHandshake.None;
        #endregion


        #region timout properties
        /// <summary>
        /// Gets or sets a value that determines
        /// how long the serial port will wait for a write operation to complete 
        /// before it times out.
        /// </summary>
        public int WriteTimeout
        {
            get
            {
                return this.m_writeTimeout;
            }
            set
            {
                this.m_writeTimeout = value;
                // Without an open port the value is only stored and applied on the next Open.
                if (null != m_serialPort)
                {
                    m_serialPort.WriteTimeout = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines
        /// how long the serial port will wait for a read operation to complete 
        /// before it times out.
        /// </summary>
        public int ReadTimeout
        {
            get
            {
                return this.m_readTimeout;
            }
            set
            {
                this.m_readTimeout = value;
                if (null != m_serialPort)
                {
                    m_serialPort.ReadTimeout = value;
                }
            }
        }
        #endregion timout properties


        #region IPrinterConnection

        /// <summary>
        /// Determines whether data can be written to the connection.
        /// </summary>
        public bool CanWrite
        {
            get { return true; }
        }
        /// <summary>
        /// Determines whether data can be read from the connection.
        /// </summary>
        public bool CanRead
        {
            get { return true; }
        }
        /// <summary>
        /// Determines whether the connection is open.
        /// </summary>
        public bool IsConnected
        {
            get { return null != m_serialPort && m_serialPort.IsOpen; }
        }
        /// <summary>
        /// Determines whether the connection is open in asynchronous mode.
        /// </summary>
        public bool IsAsync
        {
            get { return true; }
        }

        #endregion //IPrinterConnection

        /// <summary>
        /// Gets the name of the serial port.
        /// </summary>
        public string PortName
        {
            get { return m_portName; }
        }


        /// <summary>
        /// private helper 
        /// </summary>
        private void InitConstructors(string portName,
				int baudRate,
				SerialParity parity,
				int dataBits,
				SerialStopBits stopBits,
				SerialHandshake handshake)
        {
            /// portName
            if (0 == portName.IndexOf("COM"))
            {
                // The name must start with "COM", compared case-sensitively. "COM3" is accepted,
                // while "com3" or "\\.\COM3" are rejected. A null name throws
                // NullReferenceException from IndexOf.
                m_portName = portName;
            }
            else
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            /// baudRate
            if (0 < baudRate)
            {
                m_baudRate = baudRate;
            }
            else
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            /// parity
            if (Enum.IsDefined(typeof(SerialParity), parity))
            {
                // Converts by numeric value, relying on SerialParity matching
                // System.IO.Ports.Parity. The StopBits and Handshake casts below rely on the same
                // match.
                m_parity = (Parity)parity;
            }
            else
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            /// dataBits
            if (5 <= dataBits
                && 8 >= dataBits)
            {
                m_dataBits = dataBits;
            }
            else
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            /// stopBits
            if (Enum.IsDefined(typeof(SerialStopBits), stopBits) && (stopBits != SerialStopBits.None))
            {
                m_stopBits = (StopBits)stopBits;
            }
            else
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            /// handshake
            if (Enum.IsDefined(typeof(SerialHandshake), handshake))
            {
                m_handshake = (Handshake)handshake;
            }
            else
            {
                throw new BarcodePrinterIllegalArgumentException();
            }

            // Any previous port reference is dropped here. The port counts as non-virtual until
            // Open finds otherwise.
            this.m_serialPort = null;
            this.m_isNonVirtualPort = true;

        }

        /// <summary>
        /// Creates a connection with the default settings.
        /// </summary>
        public SerialConnection()
            : this(DefaultPortName,
                DefaultBaudRate,
                DefaultParity,
                DefaultDataBits,
                DefaultStopBits,
                DefaultHandshake)
        {
        }

		public SerialConnection(string portName)
            : this(portName,
                DefaultBaudRate,
                DefaultParity,
                DefaultDataBits,
                DefaultStopBits,
                DefaultHandshake)
        {
        }

        public SerialConnection(string portName,
				int baudRate,
				SerialParity parity,
				int dataBits,
				SerialStopBits stopBits,
				SerialHandshake handshake)
        {
            InitConstructors
            (
                portName,
                baudRate,
                parity,
                dataBits,
                stopBits,
                handshake
            );
            // Both timeouts default to infinite. At this point no port exists, so the setters only
            // store the values, and Open applies them.
            this.WriteTimeout = InfiniteTimeout;
            this.ReadTimeout = InfiniteTimeout;
        }

        ~SerialConnection()
        {
            Dispose(false);
        }

        ///<summary>
        /// Releases all resources used by this SerialConnection.
        /// </summary>
        public void Dispose()
        {
            // Interface IDisposable method
            Dispose(true);
            // Take yourself off of the finalization queue
            // to prevent finalization code from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                int i = 0;

                if (disposing)
                {
                    if (IsConnected)
                    {
                        // There may still be data in the output buffer let's wait for it to be output
                        // The wait ends after 500 ms without progress, so a long job still draining
                        // at a low baud rate is not cut off.
                        while (0 != m_serialPort.BytesToWrite && i < 5)
                        {
                            int pending = m_serialPort.BytesToWrite;
                            Thread.Sleep(100);
                            i = (m_serialPort.BytesToWrite < pending) ? 0 : i + 1;
                        }
                        m_serialPort.DiscardInBuffer();
                        m_serialPort.DiscardOutBuffer();
                        m_serialPort.Close();
                        m_serialPort.Dispose();
                        if (!this.m_isNonVirtualPort)
                        {
                            // Ports not identified as ACPI devices get an extra 500 ms after
                            // closing before the reference is dropped.
                            Thread.Sleep(500);
                        }
                        m_serialPort = null;
                    }
                }

                //// Release unmanaged resources. If disposing is false, 
                //// only the following code is executed.			
            }
            catch (System.IO.IOException e)
            {
                throw new BarcodePrinterConnectionException(e);
            }
            catch (Exception e)
            {
                throw new BarcodePrinterGeneralException(e.Message, e.InnerException);
            }
            finally
            {
                try
                {
                    if (disposing)
                    {
                        // Covers a port that was created but never opened, such as after a failed
                        // Open, since the block above only handles a connected port.
                        if (null != m_serialPort)
                        {
                            m_serialPort.Close();
                        }
                    }
                }
                finally
                {
                    // Runs even when an exception escapes above, so IsConnected reads false after
                    // any Dispose. From the finalizer (disposing false) this is the only step that
                    // runs, and the port itself is not touched.
                    m_serialPort = null;
                }
            }
        }




        /// <summary>
        /// Gets a string array of port names
        /// </summary>
        /// <returns></returns>
        public static string[] GetPortNames()
        {
            try
            {
                string[] descriptions = new string[0];
                string[] deviceIds = new string[0];
                // The description and device id arrays are filled by EnumPort but not used here.
                return EnumPort.GetPortNames(EnumPort.SearchType.Serial, ref descriptions, ref deviceIds);
            }
            catch (Exception e)
            {
                throw new BarcodePrinterGeneralException(e.Message, e.InnerException);
            }
        }



        /// <summary>
        /// Reinitializes the SerialConnection with specified port name
        /// </summary>
        /// <param name="portName"></param>
        public void Init(string portName)
        {
            this.Init(
                    portName,
                    DefaultBaudRate,
                    DefaultParity,
                    DefaultDataBits,
                    DefaultStopBits,
                    DefaultHandshake);
        }

        public void Init(
                string portName,
				int baudRate,
				SerialParity parity,
				int dataBits,
				SerialStopBits stopBits,
				SerialHandshake handshake)
        {
            // Closes any open port before the settings change. Init does not reopen it, so Open
            // must be called afterwards. The timeouts are kept, because InitConstructors does not
            // touch them.
            this.Close();
            this.InitConstructors(
                    portName,
                    baudRate,
                    parity,
                    dataBits,
                    stopBits,
                    handshake);
        }

        /// <summary>
        /// Serializes SerialConnection members to a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces text such as "Serial:COM1:9600:8:None:One:None". Note that data bits come
            // before parity here.
            return "Serial:"
                + this.m_portName + ":"
                + this.m_baudRate + ":"
                + this.m_dataBits + ":"
                + this.m_parity + ":"
                + this.m_stopBits + ":"
                + this.m_handshake; ;
        }
        /// <summary>
        /// Opens the serial port
        /// </summary>
        public void Open()
        {
            bool bSuccessfulOpen = false;
            try
            {
                // A fresh SerialPort is built from the stored settings on every Open, so settings
                // changed through Init take effect here.
                m_serialPort = new SerialPort();
                m_serialPort.PortName = this.m_portName;
                m_serialPort.BaudRate = this.m_baudRate;
                m_serialPort.Parity = this.m_parity;
                m_serialPort.DataBits = this.m_dataBits;
                m_serialPort.StopBits = this.m_stopBits;
                m_serialPort.Handshake = this.m_handshake;
                m_serialPort.RtsEnable = true; // Set RTS = high, needed for some virtual USB printers
                m_serialPort.ReadTimeout = ReadTimeout;
                m_serialPort.WriteTimeout = WriteTimeout;
                m_serialPort.Open();
                //--------------------------------------
                // Check if the port is a COM,
                // if yes - check if it is non-virtual
                //--------------------------------------
                string[] descriptions = new string[0];
                string[] deviceIds = new string[0];
                string[] portNames = EnumPort.GetPortNames(EnumPort.SearchType.Serial, ref descriptions, ref deviceIds);
                for (int i = 0; i < portNames.Length; i++)
                {
                    if (portNames[i] == this.m_portName)
                    {
                        // Looks up deviceIds at the port's index in portNames, so the two arrays
                        // are taken to line up. A port missing from the enumeration keeps the
                        // value set by InitConstructors, which is true.
                        this.m_isNonVirtualPort = deviceIds[i].Contains(@"ACPI\");
                        break;
                    }
                }
                bSuccessfulOpen = true;
            }
            catch (System.IO.IOException e)
            {
                throw new BarcodePrinterConnectionException(e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new BarcodePrinterIllegalArgumentException(e);
            }
            catch (Exception e)
            {
                throw new BarcodePrinterGeneralException(e.Message, e.InnerException);
            }
            finally
            {
                // bSuccessfulOpen is set only after the port has opened and been classified, so
                // any earlier failure releases the partly built port.
                if (!bSuccessfulOpen)
                {
                    try
                    {
                        // Close runs Dispose, which also suppresses the finalizer. Its own
                        // exceptions are swallowed so the wrapped exception from the catch blocks
                        // is the one that propagates.
                        this.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }

        #region IPrinterConnection

        /// <summary>
        /// Closes the serial port
        /// </summary>
        public void Close()
        {
            // Closing goes through Dispose, so the object can still be reopened with Open, which
            // creates a new port.
            this.Dispose();
        }

        public void Write(byte[] array)
        {
            // A null array throws NullReferenceException before the connection is checked.
            this.Write(array, 0, array.Length);
        }

        public void Write(byte[] array, int offset, int count)
        {
            if (!IsConnected)
            {
                throw new BarcodePrinterConnectionException();
            }

            try
            {
                int written = 0;
                while (written < count)
                {
                    // Writes no more than the free space left in the driver's write buffer. For
                    // example, WriteBufferSize 2048 with 1500 bytes still pending gives a chunk of
                    // 548 bytes, or less if fewer bytes remain in the request. With the buffer full
                    // one byte is written, so the write waits for room within WriteTimeout.
                    int size = Math.Min(Math.Max(1, m_serialPort.WriteBufferSize - m_serialPort.BytesToWrite), count - written);
                    m_serialPort.Write(array, offset + written, size);
                    written += size;
                }
            }
            catch (TimeoutException e)
            {
                throw new BarcodePrinterWriteTimeoutException(e);
            }
            catch (IOException e)
            {
                throw new BarcodePrinterConnectionException(e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new BarcodePrinterIllegalArgumentException(e);
            }
            catch (Exception e)
            {
                throw new BarcodePrinterGeneralException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Reads up to 'count' characters into a buffer
        /// </summary>
        /// <exception caption="InvalidOperationException">The specified port is not open.</exception>
        /// <exception caption="ArgumentOutOfRangeException">The offset or count parameters are outside a valid region of the buffer being passed. Either offset or count is less than zero.
        /// -or- offset plus count is greater than the length of the buffer. </exception>
        /// <exception caption="TimeoutException">No bytes were available to read.</exception>
        public int Read(byte[] array, int offset, int count)
        {
            if (!IsConnected)
            {
                throw new BarcodePrinterConnectionException();
            }

            try
            {
                return m_serialPort.Read(array, offset, count);
            }
            catch (TimeoutException e)
            {
                throw new BarcodePrinterReadTimeoutException(e);
            }
            catch (IOException e)
            {
                throw new BarcodePrinterConnectionException(e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new BarcodePrinterIllegalArgumentException(e);
            }
            catch (Exception e)
            {
                throw new BarcodePrinterGeneralException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Gets the number of bytes of data ready to read in the serial port input buffer.
        /// Returns 'int' the number of available bytes 
        /// </summary>
        public int BytesAvailable()
        {
            // A closed connection reports 0 rather than throwing.
            return IsConnected ? m_serialPort.BytesToRead : 0;

        }

        /// <summary>
        /// Returns when data is available or timeout is passed
        /// </summary>
        /// <param name="maxTimeout">–1 = infinite</param>
        public void WaitForData(int maxTimeout)
        {
            const int interval = 10;

            // Only -1 means "wait forever". A value of 0 or any other negative number returns at
            // once without checking for data. On timeout the method returns silently, so the
            // caller must check BytesAvailable itself. While closed, BytesAvailable stays 0, so
            // the full timeout is slept.
            while (InfiniteTimeout == maxTimeout || 0 < maxTimeout)
            {
                if (0 != BytesAvailable())
                {
                    return;
                }

                if (InfiniteTimeout == maxTimeout)
                {
                    Thread.Sleep(interval);
                }
                else
                {
                    // The last sleep is shortened so the total matches the timeout. For example,
                    // maxTimeout 25 sleeps 10, 10, then 5.
                    int curInterval = Math.Min(interval, maxTimeout);
                    Thread.Sleep(curInterval);
                    maxTimeout -= curInterval;
                }
            }
        }

        #endregion // IPrinterConnection
    }
}
