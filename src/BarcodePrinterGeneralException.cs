using System;

namespace BarcodePrinter_API
{
    /// <summary>
    /// An operation failed for a reason other than a bad argument, the connection or a timeout.
    /// </summary>
    public class BarcodePrinterGeneralException : Exception
    {
        public BarcodePrinterGeneralException()
        {
        }

        public BarcodePrinterGeneralException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
