/*
 * Sends raw bytes to a USB printer by opening its device interface path with CreateFile and
 * wrapping the handle in a FileStream. Open creates the handle and stream. In async mode it also
 * creates the callback and shared state through which Write and EndWriteCallback hand over one
 * overlapped write at a time under WriteTimeout. Close disposes all of these and leaves the object
 * ready to be opened again. Reading is not supported, and GetDevicePaths lists the paths to pass
 * to the constructor.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace BarcodePrinter_API.Comm
{
  /// <summary>
  /// Description: Printer connection to a USB printer, opened by its device interface path.
  /// </summary>

  [ClassInterface(ClassInterfaceType.AutoDispatch)]  // For COM Client
  public class USBConnection : IPrinterConnection, IDisposable
  {
    #region Fields

    /// <summary>
    /// Null whenever the device is closed; IsConnected tests only this field.
    /// </summary>
    private Microsoft.Win32.SafeHandles.SafeFileHandle m_safehandle = null;
    private FileStream m_fStream = null;
    private string m_devicePath;
    /// <summary>
    /// Handles created by Open are inheritable and use the default security descriptor.
    /// </summary>
    private Kernel32Declarations.SECURITY_ATTRIBUTES m_security;
    private AsyncCallback m_asyncWriteCallback;
    /// <summary>
    /// Shared by Write and EndWriteCallback. Its active flag marks a write in flight, ManualEvent
    /// signals completion, and ExceptionInfo carries a failure back to the waiting thread.
    /// </summary>
    private ASyncStateEx m_asyncWriteState;

    /// <summary>
    /// Same value as Timeout.Infinite, so it can be passed straight to WaitOne.
    /// </summary>
    public const int InfiniteTimeout = -1;

    private const int StreamBufferSize = 2048;
    /// <summary>
    /// Polling step, in milliseconds, for Dispose and WaitForData.
    /// </summary>
    private const int WaitIncrement = 10;

    #endregion

    #region Constructors

    public USBConnection(string devicePath) :
      this(devicePath, true)
    {
    }

    /// <summary>
    /// Timeouts start infinite, so Write waits as long as the device takes unless WriteTimeout is
    /// set.
    /// </summary>
    public USBConnection(string devicePath, bool useAsync)
    {
      if (String.IsNullOrEmpty(devicePath)) throw new BarcodePrinterIllegalArgumentException();

      m_devicePath = devicePath;
      this.IsAsync = useAsync;
      this.WriteTimeout = InfiniteTimeout;
      this.ReadTimeout = InfiniteTimeout;

      m_security.lpSecurityDescriptor = (IntPtr)0;
      m_security.bInheritHandle = true;
      m_security.nLength = (uint)Marshal.SizeOf(m_security);
    }

    #endregion Constructors

    #region Destructors

    ~USBConnection()
    {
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
        if (disposing)
        {
          if (null != m_fStream)
          {
            // Flushing before Close pushes out any bytes still held in the stream's buffer.
            m_fStream.Flush();
            m_fStream.Close();
          }

          // Waits until any background write has finished before the shared state is released.
          if (null != m_asyncWriteState)
          {
            while (!m_asyncWriteState.IsInactiveEx()) Thread.Sleep(WaitIncrement);
            m_asyncWriteState.Dispose();
          }
        }
      }
      catch (IOException ex) { throw new BarcodePrinterConnectionException(ex); }
      catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException); }
      finally
      {
        // The handle is released even when the stream failed to close, so the device can be
        // opened again.
        if (disposing && null != m_safehandle) m_safehandle.Dispose();
        // Clearing the fields makes IsConnected false and lets Open start afresh after Close.
        m_fStream = null;
        m_safehandle = null;
        m_asyncWriteState = null;
      }
    }

    /// <summary>
    /// Device interface paths of the USB printers present; hardwareIds and modelNames get each
    /// printer's hardware ID and model name, index-aligned with the paths.
    /// </summary>
    public static string[] GetDevicePaths(ref string[] hardwareIds, ref string[] modelNames)
    {
      try
      {
        // Any failure while enumerating is wrapped, with the original exception kept as the inner
        // exception.
        DeviceDetails[] devices = DeviceManagement.FindDevicesFromGuid(new Guid(DeviceManagement.USBDeviceUUID), null);
        hardwareIds = devices.Select(d => d.HardwareID).ToArray();
        modelNames = devices.Select(d => d.ModelName).ToArray();
        return devices.Select(d => d.DevicePath).ToArray();
      }
      catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex); }
    }

    /// <summary>
    /// Runs on a completion thread when the overlapped write finishes. If the stream was closed in
    /// the meantime, EndWrite is skipped.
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
      catch (Exception ex)
      {
        // Stored rather than thrown, since nothing on this thread would catch it; Write rethrows
        // it as a connection exception.
        if (null != state) state.ExceptionInfo = ex;
      }
      finally
      {
        if (null != state)
        {
          // Marking the state inactive before setting the event means a waiter woken by the event
          // already finds the state free for the next write.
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

    #endregion Properties

    #region Overridden Methods

    public override string ToString()
    {
      return "USB:" + m_devicePath;
    }

    #endregion

    #region Sending and Receiving Methods
    /// <summary>
    /// Opens the device and allocates the resources needed for writing.
    /// </summary>
    public void Open()
    {
      bool success = false;
      uint flags = Kernel32Declarations.FILE_ATTRIBUTE_NORMAL;

      try
      {
        if (this.IsAsync)
        {
          // The overlapped flag and FileStream's isAsync argument must agree; FileStream rejects a
          // handle opened the other way.
          flags |= Kernel32Declarations.FILE_FLAG_OVERLAPPED;
        }

        m_safehandle = Kernel32Declarations.CreateFile(
          m_devicePath,
          Kernel32Declarations.GENERIC_READ | Kernel32Declarations.GENERIC_WRITE,
          Kernel32Declarations.FILE_SHARE_READ | Kernel32Declarations.FILE_SHARE_WRITE,
          ref m_security,
          Kernel32Declarations.OPEN_EXISTING,
          flags,
          IntPtr.Zero);

        if (m_safehandle.IsInvalid)
        {
          // The error code is read at once, before any other call can overwrite the last Win32
          // error.
          int error = Marshal.GetLastWin32Error();
          m_safehandle = null;
          throw new BarcodePrinterConnectionException(new System.ComponentModel.Win32Exception(error));
        }

        // The stream is write-only, in line with CanRead being false.
        m_fStream = new FileStream(m_safehandle, FileAccess.Write, StreamBufferSize, this.IsAsync);

        if (this.IsAsync)
        {
          m_asyncWriteCallback = new AsyncCallback(this.EndWriteCallback);
          m_asyncWriteState = new ASyncStateEx(0, m_fStream);
        }

        success = true;
      }
      catch (BarcodePrinterConnectionException) { throw; }
      catch (IOException ex) { throw new BarcodePrinterConnectionException(ex); }
      catch (ArgumentException ex) { throw new BarcodePrinterConnectionException(ex); }
      catch (Exception ex) { throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException); }
      finally
      {
        // On any failure Close releases whatever was created. Its own exceptions are swallowed so
        // that the original exception reaches the caller.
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
      // Close is Dispose, so the same cleanup runs whichever one the caller uses.
      Dispose();
    }

    public void Write(byte[] array)
    {
      Write(array, 0, array.Length);
    }

    public void Write(byte[] array, int offset, int count)
    {
      // A Write before Open or after Close fails with a connection exception.
      if (false == this.IsConnected) throw new BarcodePrinterConnectionException();

      try
      {
        if (this.IsAsync)
        {
          // Only one background write may be in flight, as in ParallelConnection.
          if (!m_asyncWriteState.IsInactiveEx()) throw new BarcodePrinterWriteTimeoutException();

          // The event is reset before BeginWrite, so a fast completion cannot be missed or mixed
          // up with the previous write.
          m_asyncWriteState.ManualEvent.Reset();
          m_asyncWriteState.ActiveEx();

          m_fStream.BeginWrite(array, offset, count, m_asyncWriteCallback, m_asyncWriteState);
          // On timeout the write stays active in the background. Until the callback runs, the next
          // Write finds the state busy and fails at once.
          bool waitOk = m_asyncWriteState.ManualEvent.WaitOne(WriteTimeout, true);

          // A failure recorded by the callback takes precedence over a timeout.
          if (null != m_asyncWriteState.ExceptionInfo)
            throw new BarcodePrinterConnectionException(m_asyncWriteState.ExceptionInfo.Message);
          else if (false == waitOk)
            throw new BarcodePrinterWriteTimeoutException();
        }
        else
        {
          m_fStream.Write(array, offset, count);
          // Flush makes a synchronous Write return only after the buffered bytes are passed to the
          // device handle.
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

    public int Read(byte[] array, int offset, int count)
    {
      return 0;
    }

    public int BytesAvailable()
    {
      return 0;
    }

    /// <summary>
    /// BytesAvailable is always 0, so a finite timeout is slept out and an infinite one never
    /// returns; zero or other negative values return at once.
    /// </summary>
    public void WaitForData(int maxTimeout)
    {
      while (InfiniteTimeout == maxTimeout || 0 < maxTimeout)
      {
        if (0 != BytesAvailable()) return;

        // Example: with maxTimeout 25 the loop sleeps 10, 10 and 5 ms, then ends when the count
        // reaches 0.
        int increment = (InfiniteTimeout == maxTimeout) ? WaitIncrement : Math.Min(WaitIncrement, maxTimeout);
        Thread.Sleep(increment);
        if (InfiniteTimeout != maxTimeout) maxTimeout -= increment;
      }
    }
    #endregion
  }
}
