/*
 * Declares the kernel32 entry points, constants and structures needed for raw and overlapped I/O
 * on port handles. A handle comes from CreateFile, and with FILE_FLAG_OVERLAPPED set, each
 * ReadFile or WriteFile takes an OVERLAPPED whose hEvent comes from CreateEvent. A call that
 * returns false with ERROR_IO_PENDING is still running; the caller waits on the event with
 * WaitForSingleObject or WaitForMultipleObjects and collects the byte count with
 * GetOverlappedResult. Most calls come in pairs of overloads: one takes the structure by ref, the
 * other an IntPtr, so IntPtr.Zero can be passed instead.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// Encapsulated entry points for the windows API from kernel32.dll,
    /// provides the API required to access the serial and parallel ports.
    /// </summary>
    internal sealed class Kernel32Declarations
    {
        #region Constants required by CreateFile()

        /// <summary>
        /// Access and share values are bit flags combined with OR, e.g. GENERIC_READ |
        /// GENERIC_WRITE gives 0xC0000000.
        /// </summary>
        internal const uint GENERIC_READ = 0x80000000;
        internal const uint GENERIC_WRITE = 0x40000000;
        internal const uint FILE_SHARE_READ = 0x00000001;
        internal const uint FILE_SHARE_WRITE = 0x00000002;
        /// <summary>
        /// Creation dispositions are whole values, not flags, so exactly one is passed to
        /// CreateFile.
        /// </summary>
        internal const uint CREATE_NEW = 0x00000001;
        internal const uint CREATE_ALWAYS = 0x00000002;
        internal const uint OPEN_EXISTING = 0x00000003;
        internal const uint OPEN_ALWAYS = 0x00000004;
        internal const uint TRUNCATE_EXISTING = 0x00000005;
        internal const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        internal const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;
        internal const uint FILE_FLAG_NO_BUFFERING = 0x20000000;
        /// <summary>
        /// Once a handle is opened with this flag, every read and write on it must supply an
        /// OVERLAPPED.
        /// </summary>
        internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;

        /// <summary>
        /// IntPtr cannot be a const, so this is a static field; -1 is the raw handle value
        /// CreateFile returns on failure.
        /// </summary>
        internal static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        #endregion

        #region Constants Required by various calls

        /// <summary>
        /// Return codes of the wait functions; for WaitForMultipleObjects, WAIT_OBJECT_0 plus an
        /// index names the signalled handle.
        /// </summary>
        internal const uint WAIT_TIMEOUT = 258;
        internal const uint WAIT_OBJECT_0 = 0;
        internal const uint WAIT_ABANDONED = 128;
        internal const uint WAIT_FAILED = 0xFFFFFFFF;

        internal const uint ERROR_IO_DEVICE = 1117;
        /// <summary>
        /// Returned by GetLastError when an overlapped read or write is still in progress rather
        /// than failed.
        /// </summary>
        internal const uint ERROR_IO_PENDING = 997;

        #endregion

        #region Structures

        /// <summary>
        /// With Pack = 1 the field offsets still match the native layout: 0, 8, 16, 20, 24 (32
        /// bytes) on 64-bit and 0, 4, 8, 12, 16 (20 bytes) on 32-bit, because each field already
        /// falls on its natural boundary.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct OVERLAPPED
        {
            /// <summary>
            /// The system writes a status into Internal and the transferred byte count into
            /// InternalHigh.
            /// </summary>
            public IntPtr Internal;
            public IntPtr InternalHigh;
            
            /// <summary>
            ///     Offset
            /// </summary>
            public uint Offset;
            
            /// <summary>
            ///     OffsetHigh
            /// </summary>
            public uint OffsetHigh;
            
            /// <summary>
            ///     hEvent
            /// </summary>
            public IntPtr hEvent;
        }

        /// <summary>
        /// Struct layout defaults to sequential; nLength is expected to hold the structure's size,
        /// and bool marshals as a 4-byte BOOL.
        /// </summary>
        internal struct SECURITY_ATTRIBUTES
        {
            public uint nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        #endregion

        /// <summary>
        /// With no CharSet given, the runtime's ANSI default applies and the name resolves to the A
        /// variant.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(
            string FileName,
            uint DesiredAccess,
            uint ShareMode,
            ref SECURITY_ATTRIBUTES SecurityAttributes,
            uint CreationDisposition,
            uint FlagsAndAttributes,
            IntPtr hTemplateFile);
        
        /// <summary>
        /// Returns nonzero on success, hence int rather than bool.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CancelIo", SetLastError = true)]
        internal static extern int CancelIo(IntPtr hFile);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        internal static extern bool WriteFile(
            IntPtr hFile,
            IntPtr lpBuffer,
            uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten,
            ref OVERLAPPED lpOverlapped);

        /// <summary>
        /// This overload lets a caller pass IntPtr.Zero for a handle opened without overlapped I/O.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        internal static extern bool WriteFile(
            IntPtr hFile,
            IntPtr lpBuffer,
            uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "FlushFileBuffers", SetLastError = true)]
        internal static extern bool FlushFileBuffers(IntPtr hFile);

        [DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        internal static extern bool ReadFile(
            IntPtr hFile,
            IntPtr lpBuffer,
            uint nNumberOfBytesToRead,
            out uint lpNumberOfBytesRead,
            ref OVERLAPPED lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        internal static extern bool ReadFile(
            IntPtr hFile,
            IntPtr lpBuffer,
            uint nNumberOfBytesToRead,
            out uint lpNumberOfBytesRead,
            IntPtr lpOverlapped);

        /// <summary>
        /// Because the other imports set SetLastError = true, the runtime also saves each call's
        /// error for Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetLastError", SetLastError = true)]
        internal static extern uint GetLastError();
        
        /// <summary>
        /// CharSet.Auto selects the wide variant on current Windows; a null lpName creates an
        /// unnamed event, and bManualReset true keeps it signalled until ResetEvent.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr CreateEvent(
            [In] ref SECURITY_ATTRIBUTES SecurityAttributes,
            [In] bool bManualReset,
            [In] bool bInitialState,
            [In, MarshalAs(UnmanagedType.LPTStr)] string lpName);

        [DllImport("kernel32.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr CreateEvent(
            [In] IntPtr SecurityAttributes,
            [In] bool bManualReset,
            [In] bool bInitialState,
            [In, MarshalAs(UnmanagedType.LPTStr)] string lpName);

        /// <summary>
        /// With bWait true the call blocks until the operation on lpOverlapped finishes.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetOverlappedResult", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool GetOverlappedResult(
            [In] IntPtr hFile,
            [In, Out] ref OVERLAPPED lpOverlapped,
            [Out] out uint lpNumberOfBytesTransferred,
            [In] bool bWait);
        
        [DllImport("kernel32.dll", EntryPoint = "GetOverlappedResult", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool GetOverlappedResult(
            [In] IntPtr hFile,
            [Out] IntPtr lpOverlapped,
            [Out] out uint lpNumberOfBytesTransferred,
            [In] bool bWait);
                
        /// <summary>
        /// Passing 0xFFFFFFFF as dwMilliseconds waits without limit; the result is one of the WAIT_
        /// codes above.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
        internal static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
        
        /// <summary>
        /// nCount must equal the array length; with two handles and only the second signalled, the
        /// result is WAIT_OBJECT_0 + 1.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitForMultipleObjects", SetLastError = true)]
        internal static extern uint WaitForMultipleObjects(
            uint nCount,
            [In] IntPtr[] hHandle,
            [In] bool bWaitAll,
            [In] uint dwMilliseconds);

        [DllImport("kernel32.dll", EntryPoint = "SetEvent", SetLastError = true)]
        internal static extern bool SetEvent(IntPtr hEvent);

        [DllImport("kernel32.dll", EntryPoint = "ResetEvent", SetLastError = true)]
        internal static extern bool ResetEvent(IntPtr hEvent);
        
        /// <summary>
        /// Sets the event and resets it at once, releasing only threads already waiting.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "PulseEvent", SetLastError = true)]
        internal static extern bool PulseEvent(IntPtr hEvent);
    }
}
