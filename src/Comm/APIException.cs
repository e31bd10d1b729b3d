using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// A failed device management call; Win32 carries the call's Win32 error code as the inner
    /// exception.
    /// </summary>
    internal class APIException : Exception
    {
        public APIException(string message)
            : base(message)
        {
        }

        public APIException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Call right after the failed API call, before anything else can change the last error.
        /// </summary>
        public static APIException Win32(string message)
        {
            return new APIException(message, new Win32Exception(Marshal.GetLastWin32Error()));
        }
    }
}
