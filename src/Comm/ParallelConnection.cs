/*
 * Opens a parallel port by name with CreateFile and wraps the handle in a write-only FileStream,
 * so the port can serve as a printer connection that only sends data. The constructors check that
 * the name starts with "LPT" and set infinite timeouts, and Open must run before Write. Write
 * either writes and flushes synchronously, or starts BeginWrite and waits up to WriteTimeout on an
 * event that EndWriteCallback sets. A single state object is shared by all async writes, so only
 * one can be pending at a time. Close disposes the stream, handle and state, and reads always
 * report no data.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace BarcodePrinter_API.Comm
{
  /// <summary>
  /// Description: A class that allows you to perform simple Parallel Port Communications.
  /// </summary>

  [ClassInterface(ClassInterfaceType.AutoDispatch)]  // For COM Client
  public class ParallelConnection : IPrinterConnection, IDisposable
  {
    #region Fields

    /// <summary>
    /// Non-null after a successful Open, which is all IsConnected checks.
    /// </summary>
    private Microsoft.Win32.SafeHandles.SafeFileHandle m_safehandle = null;
    private FileStream m_fStream = null;
    private string m_portName;
    private Kernel32Declarations.SECURITY_ATTRIBUTES m_security;
    private AsyncCallback m_asyncWriteCallback;
    /// <summary>
    /// Reused for every async write: its active flag blocks overlapping writes, and its manual
    /// event tells Write that the callback has run.
    /// </summary>
    private ASyncStateEx m_asyncWriteState;

    public const int InfiniteTimeout = -1;
    public const string DefaultPortName = "LPT1";

    private const uint GENERIC_READ = 0x80000000;
    private const uint GENERIC_WRITE = 0x40000000;
    private const uint FILE_SHARE_READ = 0x00000001;
    private const uint FILE_SHARE_WRITE = 0x00000002;
    private const uint OPEN_EXISTING = 3;
    private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
    private const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;
    private const uint FILE_FLAG_OVERLAPPED = 0x40000000;
    private const uint ERROR_IO_DEVICE = 1117;
    private const int StreamBufferSize = 2048;
    /// <summary>
    /// Milliseconds slept per poll in Dispose and WaitForData.
    /// </summary>
    private const int WaitIncrement = 10;

    #endregion

    #region Constructors

    private void InitConstructors(string path, bool useAsync)
    {
      m_safehandle = null;

      // IndexOf returning 0 means the name begins with "LPT", so "LPT2" is accepted while "COM1"
      // or "\\.\LPT1" is rejected.
      if (0 == path.IndexOf("LPT")) m_portName = path;
      else throw new BarcodePrinterIllegalArgumentException();

      this.IsAsync = useAsync;
      this.WriteTimeout = InfiniteTimeout;
      this.ReadTimeout = InfiniteTimeout;

      // A zero descriptor gives the handle default security, inheritance lets child processes
      // receive it, and nLength must hold the structure's own size for CreateFile to accept it.
      m_security.lpSecurityDescriptor = (IntPtr)0;
      m_security.bInheritHandle = true;
      m_security.nLength = (uint)Marshal.SizeOf(m_security);
    }

    public ParallelConnection() :
      this(DefaultPortName, true)
    {
    }

    public ParallelConnection(string portName) :
      this(portName, true)
    {
    }

    public ParallelConnection(string portName, bool useAsync)
    {
      InitConstructors(portName, useAsync);
    }

    #endregion Constructors

    #region Destructors

    ~ParallelConnection()
    {
      // Passing false skips the managed clean-up and only clears the fields in the finally block.
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      try
      {
        try
        {
          if (disposing)
          {
            if (null != m_fStream)
            {
              m_fStream.Flush();
              m_fStream.Close();
              m_fStream = null;

              // Here the handle is only disposed when a stream existed; the finally block below
              // disposes it in every other case.
              if (null != m_safehandle && !m_safehandle.IsInvalid)
              {
                m_safehandle.Dispose();
                m_safehandle = null;
              }
            }

            // Waits with no time limit until the pending write's callback marks the state
            // inactive, so the state is not disposed while the callback still uses it.
            if (null != m_asyncWriteState)
            {
              while (!m_asyncWriteState.IsInactiveEx()) Thread.Sleep(WaitIncrement);
            }

            if (null!=m_asyncWriteState) m_asyncWriteState.Dispose();
            m_asyncWriteState = null;
          }
        }
        catch (BarcodePrinterConnectionException) { throw; }
        catch (IOException ex) { throw new BarcodePrinterConnectionException(ex); }
        catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException); }
      }
      finally
      {
        // Runs even if the block above threw, so the stream and handle still close and the fields
        // are cleared, leaving IsConnected false.
        try
        {
          if (disposing)
          {
            if (null != m_fStream) m_fStream.Close();
            if (null != m_safehandle) m_safehandle.Dispose();
          }
        }
        finally
        {
          m_fStream = null;
          m_safehandle = null;
        }
        m_asyncWriteState = null;
      }
    }

    public static string[] GetPortNames()
    {
      try
      {
        // EnumPort also fills these arrays through ref, but only the returned names are passed to
        // the caller.
        string[] friendlyNames = new string[0], deviceIds = new string[0];
        return EnumPort.GetPortNames(EnumPort.SearchType.Parallel, ref friendlyNames, ref deviceIds);
      }
      catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException); }
    }

    private void ThrowException()
    {
      // A device I/O error becomes IOException so callers wrap it as a connection error; all other
      // codes become a general error. The code is the one CreateFile left, saved by the runtime.
      int error = Marshal.GetLastWin32Error();
      if (ERROR_IO_DEVICE == error)
      {
        throw new IOException();
      }
      else
      {
        throw new BarcodePrinterGeneralException("GetLastError=" + error.ToString(),
          new Win32Exception(error));
      }
    }

    /// <summary>
    /// Runs when BeginWrite completes. It finishes the write, stores any exception on the state
    /// instead of throwing on the callback thread, and always signals Write in the finally block.
    /// </summary>
    private void EndWriteCallback(IAsyncResult asyncResult)
    {
      ASyncStateEx state = null;
      try
      {
        state = (ASyncStateEx)asyncResult.AsyncState;
        FileStream fStream = state.Stream as FileStream;
        if (null != fStream && fStream.CanWrite)
        {
          fStream.EndWrite(asyncResult);
          fStream.Flush();
        }
      }
      catch (InvalidCastException ex)
      {
        if (null != state) state.ExceptionInfo = ex;
      }
      catch (Exception ex)
      {
        if (null != state) state.ExceptionInfo = ex;
      }
      finally
      {
        if (null != state)
        {
          // Marked inactive before the event is set, so a Write that wakes on the signal and
          // returns lets the next Write pass its inactive check.
          state.InactiveEx();
          state.ManualEvent.Set();
        }
      }
    }

    #endregion

    #region Properties

    public int WriteTimeout { get; set; }

    public int ReadTimeout { get; set; }

    public bool CanWrite
    {
      get { return true; }
    }

    public bool CanRead
    {
      get { return false; }
    }

    public bool IsConnected
    {
      get { return null != m_safehandle; }
    }

    public bool IsAsync { get; internal set; }

    public string PortName
    {
      get { return m_portName; }
    }

    #endregion Properties
    
    #region Overridden Methods

    public override string ToString()
    {
      return "Parallel:" + m_portName;
    }

    #endregion

    #region Sending and Receiving Methods
    /// <summary>
    /// Opens the port and allocates the resources needed for writing.
    /// </summary>
    public void Open()
    {
      bool success = false;
      // FILE_FLAG_OVERLAPPED is added only in async mode, because the FileStream's isAsync
      // argument must match how the handle was opened.
      uint flags = FILE_FLAG_BACKUP_SEMANTICS | FILE_ATTRIBUTE_NORMAL;

      try
      {
        if (this.IsAsync) 
        {
          flags |= FILE_FLAG_OVERLAPPED;
        }

        m_safehandle = Kernel32Declarations.CreateFile(
          m_portName,
          GENERIC_READ | 
          GENERIC_WRITE,
          FILE_SHARE_READ | FILE_SHARE_WRITE,
          ref m_security,
          OPEN_EXISTING,
          flags,
          IntPtr.Zero);

        // ThrowException turns the last Win32 error into an exception, which the handlers below
        // map to a connection or general error.
        if (this.m_safehandle.IsInvalid) ThrowException();

        // Write access only, with a 2048-byte buffer, which Write flushes after each synchronous
        // write.
        m_fStream = new FileStream(m_safehandle, FileAccess.Write, StreamBufferSize, this.IsAsync);

        if (this.IsAsync)
        {
          m_asyncWriteCallback = new AsyncCallback(this.EndWriteCallback);
          m_asyncWriteState = new ASyncStateEx(0, m_fStream);
        }

        success = true;
      }
      catch (IOException ex) { throw new BarcodePrinterConnectionException(ex); }
      catch (ArgumentOutOfRangeException ex) { throw new BarcodePrinterIllegalArgumentException(ex); }
      catch (ArgumentException ex) { throw new BarcodePrinterConnectionException(ex); }
      catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException); }
      finally
      {
        // On any failure Close releases whatever was already acquired. Clean-up errors are
        // swallowed so the exception from the try block is the one that propagates.
        if (!success)
        {
          try
          {
            this.Close();
          }
          catch
          {
          }
        }
      }
    }

    public void Close()
    {
      Dispose();
    }

    public void Write(byte[] array)
    {
      Write(array, 0, array.Length);
    }

    public void Write(byte[] array, int offset, int count)
    {
      if (false == this.IsConnected) throw new BarcodePrinterConnectionException();

      try
      {
        if (this.IsAsync)
        {
          // A previous write that timed out but has not finished keeps the state active, so this
          // write fails at once.
          if (!m_asyncWriteState.IsInactiveEx()) throw new BarcodePrinterWriteTimeoutException();

          // The event is reset before the write starts so that a signal left from the previous
          // write cannot satisfy this wait.
          m_asyncWriteState.ManualEvent.Reset();
          m_asyncWriteState.ActiveEx();

          m_fStream.BeginWrite(array, offset, count, m_asyncWriteCallback, m_asyncWriteState);
          // With WriteTimeout at -1 this waits forever. On timeout the write keeps running and the
          // state stays active until the callback runs.
          bool waitOk = m_asyncWriteState.ManualEvent.WaitOne(WriteTimeout, true);

          // An error stored by the callback takes precedence over a timeout.
          if (null != m_asyncWriteState.ExceptionInfo)
            throw new BarcodePrinterConnectionException(m_asyncWriteState.ExceptionInfo.Message);
          else if (false == waitOk)
            throw new BarcodePrinterWriteTimeoutException();
        }
        else
        {
          m_fStream.Write(array, offset, count);
          m_fStream.Flush();
        }
      }
      catch (BarcodePrinterConnectionException) { throw; }
      catch (BarcodePrinterWriteTimeoutException) { throw; }
      catch (TimeoutException ex) { throw new BarcodePrinterWriteTimeoutException(ex); }
      catch (IOException ex) { throw new BarcodePrinterConnectionException(ex); }
      catch (ArgumentOutOfRangeException ex) { throw new BarcodePrinterIllegalArgumentException(ex); }
      catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException); }

    }

    /// <summary>
    /// Nothing is read because the connection is write-only (CanRead is false), so 0 bytes are
    /// always returned.
    /// </summary>
    public int Read(byte[] array, int offset, int count) 
    { 
      return 0; 
    }

    public int BytesAvailable() 
    { 
      return 0; 
    }

    /// <summary>
    /// BytesAvailable always returns 0, so this only sleeps until maxTimeout runs out. For example,
    /// 25 sleeps 10, 10, then 5 ms. A value of -1 loops forever, and 0 or other negative values
    /// return at once.
    /// </summary>
    public void WaitForData(int maxTimeout)
    {
      while (InfiniteTimeout == maxTimeout || 0 < maxTimeout)
      {
        if (0 != BytesAvailable()) return;

        if (InfiniteTimeout == maxTimeout)
        {
          Thread.Sleep(WaitIncrement);
        }
        else
        {
          int increment = Math.Min(WaitIncrement, maxTimeout);
          Thread.Sleep(increment);
          maxTimeout -= increment;
        }
      }
    }
    #endregion
  }
}
