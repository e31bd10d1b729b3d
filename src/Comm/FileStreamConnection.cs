/*
 * Sends printer output to a file or network path through a FileStream, writing either directly or
 * asynchronously with a bounded wait. Open creates the stream, and in async mode it also creates
 * one callback and one shared state object that every later write reuses. Write either writes and
 * flushes at once, or starts BeginWrite and blocks on the state's event until EndWriteCallback
 * ends the write, records any error and signals. Dispose, which Close also calls, closes the
 * stream, waits for the state to turn inactive and clears the fields. Read and BytesAvailable
 * always return 0.
 */
#region Usings
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Windows.Forms;
#endregion

namespace BarcodePrinter_API.Comm
{
	// Establishing a connection to a file on a disk or to a network resource
       [ClassInterface(ClassInterfaceType.AutoDispatch)]
	public class FileStreamConnection : Object, IPrinterConnection, IDisposable
	{
		#region IPrinterConnection Members
		/// <summary>
		/// Only the async Write path uses this, as its WaitOne timeout in milliseconds;
		/// InfiniteTimeout (-1) waits without limit.
		/// </summary>
		public int WriteTimeout { get; set; } = InfiniteTimeout; // acceptable values: 0 ..  Int.MaxValue or InfiniteTimeout

		public int ReadTimeout {get; set;} = InfiniteTimeout; // not supported


    		public bool CanWrite => true;
    		public bool CanRead => false;

    		/// <summary>
    		/// True from a successful Open until Dispose nulls the stream.
    		/// </summary>
    		public bool IsConnected => (null != m_fileStream);
		/// <summary>
		/// Set at construction; it picks how the FileStream is opened and which Write path runs.
		/// The shorter constructors pass true.
		/// </summary>
		public bool IsAsync { get; internal set; }
		public string Name { get { return m_name; } }
		#endregion
	
		#region Constructors
                private void InitConstructors(string path, bool useAsync)
                {
                    m_name = path;
                    IsAsync = useAsync;
                }

		public FileStreamConnection()
		   : this( /*path*/ "", /*useAsync*/ true)
		{
		}

		public FileStreamConnection(string path)
			:    this(path, /*useAsync*/ true)
		{
		}

		public FileStreamConnection(string path, bool useAsync)
		{
                    InitConstructors(path, useAsync);
		}

		#endregion
		#region Destructor

		/// <summary>
		/// Passing false skips every close and dispose call, so only the finally block runs and
		/// clears the fields.
		/// </summary>
		~FileStreamConnection()
		{
			Dispose(/*managed*/ false);
		}

		#endregion

		#region Public Methods

		#region IDisposable Members
		/// IDisposable Members
		public void Dispose()
                {
			Dispose(/*managed*/ true);
                        GC.SuppressFinalize(this);
                }

                #endregion

	        /// <summary>
	        /// The stream is closed before the loop polls every 10 ms, with no limit, until the
	        /// callback marks the state inactive, so the state is not disposed while the callback
	        /// may still signal it.
	        /// </summary>
	        protected virtual void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (IsConnected)
					{
						m_fileStream.Close();
						if (null != m_asyncWriteState)
						{
							while (!m_asyncWriteState.IsInactiveEx())
							{
								Thread.Sleep(/*millisecondsTimeout:*/ 10);
							}
						}

						m_fileStream.Dispose();
						m_fileStream = null;
					}

					if (null != m_asyncWriteState)
					{
						m_asyncWriteState.Dispose();
						m_asyncWriteState = null;
					}

					m_asyncWriteCallback = null;
				}
			}
			catch (IOException ex)
			{
                               throw new BarcodePrinterConnectionException(ex);
			}
			catch (Exception ex)
			{
				throw new BarcodePrinterGeneralException(ex.Message, ex.InnerException);
			}
			finally
			{
				// The nested finally nulls the stream even if this second Close throws.
				try
				{
					if (disposing)
					{
						if (null != m_fileStream)
						{
							m_fileStream.Close();
						}
					}
				}
				finally
				{
					m_fileStream = null;
				}

				m_asyncWriteState = null;
				m_asyncWriteCallback = null;
			}
		}

		/// <summary>
		/// Runs when BeginWrite completes. Errors are stored in the state rather than thrown, so
		/// Write can rethrow them on its own thread. The finally block marks the state inactive and
		/// sets the event, which releases both Write's wait and Dispose's polling loop.
		/// </summary>
		private void EndWriteCallback(IAsyncResult asyncResult)
		{
			ASyncStateEx asyncState = null;

			try
			{
				asyncState = (ASyncStateEx)asyncResult.AsyncState;
                                var fileStream = asyncState.Stream as System.IO.FileStream;
				if ((null != fileStream)
			   	   && (fileStream.CanWrite)
                                   )
				{
						fileStream.EndWrite(asyncResult);
						fileStream.Flush();
				}
			}
			catch (InvalidCastException ex)
			{
				if (null != asyncState)
				{
					asyncState.ExceptionInfo = ex;
				}
			}
			catch (Exception ex)
			{
				if (null != asyncState)
				{
					asyncState.ExceptionInfo = ex;
				}
			}
			finally
			{
				if (null != asyncState)
				{
					asyncState.InactiveEx();
					asyncState.ManualEvent.Set();
				}
			}
		}
                public override string ToString()
                {
                  return "File:"+m_name;
                }

		#endregion

		#region IPrinterConnection Members

		public void Open()
		{
			bool succeeded = false;
			try
			{
                            // FileMode.Create creates or truncates the file, FileShare.None blocks
                            // other opens, and the buffer is 2048 bytes.
                            m_fileStream = new FileStream(
									m_name,
                                    System.IO.FileMode.Create,
                                    System.IO.FileAccess.Write,
                                    System.IO.FileShare.None,
                                    2048,
                                    IsAsync
                            );


                            if (IsAsync)
			    {
                                    m_asyncWriteCallback = new AsyncCallback(this.EndWriteCallback);
                                    m_asyncWriteState = new ASyncStateEx(0, m_fileStream);
			    }
			    succeeded = true;
			}
			catch (IOException ex)
			{
				throw new BarcodePrinterConnectionException(ex);
			}
			catch (Exception ex)
			{
				throw new BarcodePrinterGeneralException(ex.Message,ex.InnerException);
			}
			finally
			{
				// On failure the whole object is disposed, and errors from that are swallowed so
				// the wrapped exception from the catch blocks is what propagates.
				if (!succeeded)
				{
					try
					{
						Close();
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

                public void Write(byte[] array) {
			Write(array, 0, array.Length);
                }
		public void Write(byte[] array, int offset, int count)
		{
			if (! IsConnected)
			{
				throw new BarcodePrinterConnectionException();
			}

			try
			{
				if (IsAsync)
				{
					// Only one async write may be pending. If an earlier write timed out and is
					// still running, this call fails at once instead of starting another.
					if (m_asyncWriteState.IsInactiveEx() == false)
					{
						throw new BarcodePrinterWriteTimeoutException();
					}
					// Resetting before BeginWrite keeps a signal left by the previous write from
					// ending this wait early.
					m_asyncWriteState.ManualEvent.Reset();
					m_asyncWriteState.ActiveEx();
					m_fileStream.BeginWrite(array, offset, count, m_asyncWriteCallback, m_asyncWriteState);
					// WaitOne returns false on timeout: with WriteTimeout 5000 and no callback
					// within 5 s, timeoutOccured is true. A stored callback error is checked
					// first, so it takes precedence.
					bool timeoutOccured = !m_asyncWriteState.ManualEvent.WaitOne(WriteTimeout, /*exitContext*/ true);
					if (null != m_asyncWriteState.ExceptionInfo)
					{
						throw new BarcodePrinterConnectionException(m_asyncWriteState.ExceptionInfo.Message);
					}
					if (timeoutOccured)
					{
						throw new BarcodePrinterWriteTimeoutException();
					}
				}
				else
				{
					m_fileStream.Write(array, offset, count);
					m_fileStream.Flush();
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

                public Int32 Read(byte[] array, Int32 offset, Int32 count)
                {
                        return 0;
                }

		public int BytesAvailable()
		{
			return 0;
		}

                #endregion

		#region Public Methods
		/// <summary>
		/// Polls BytesAvailable in 10 ms steps. Because it always returns 0, this just sleeps:
		/// maxTimeout 25 sleeps 10, 10, then 5 ms. Zero or a negative value other than -1 returns
		/// at once.
		/// </summary>
		public void WaitForData(Int32 maxTimeout)
		{
			Int32 delta = 10; // ms
			while ((InfiniteTimeout == maxTimeout) || (maxTimeout > 0))
			{
				if (0 != this.BytesAvailable())
				{
					break;
				}

				if (InfiniteTimeout == maxTimeout)
				{
					Thread.Sleep(/*millisecondsTimeout:*/ delta);
				}
				else
				{
					Int32 dt = Math.Min(delta, maxTimeout);
					Thread.Sleep(dt);
					maxTimeout -= dt;
				}
			}
		}


#endregion

		#region Public Constants

		public const int InfiniteTimeout = -1;

		#endregion

		#region Private Members

		private string m_name;
                private System.IO.FileStream m_fileStream=null;

		private AsyncCallback m_asyncWriteCallback;
		/// <summary>
		/// Shared by Write, EndWriteCallback and Dispose; it exists only in async mode after Open.
		/// </summary>
		private ASyncStateEx m_asyncWriteState;

		#endregion
	}
}
