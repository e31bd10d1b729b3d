using System;

namespace BarcodePrinter_API
{
    /// <summary>
    /// A write did not complete within the connection's WriteTimeout.
    /// </summary>
    public class BarcodePrinterWriteTimeoutException : Exception
    {
        public BarcodePrinterWriteTimeoutException()
        {
        }

        public BarcodePrinterWriteTimeoutException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
