using System;

namespace BarcodePrinter_API
{
    /// <summary>
    /// No data arrived within the connection's ReadTimeout.
    /// </summary>
    public class BarcodePrinterReadTimeoutException : Exception
    {
        public BarcodePrinterReadTimeoutException()
        {
        }

        public BarcodePrinterReadTimeoutException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
