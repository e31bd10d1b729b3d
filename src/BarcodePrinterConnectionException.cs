using System;

namespace BarcodePrinter_API
{
    /// <summary>
    /// The connection is not open, could not be opened, or failed while in use.
    /// </summary>
    public class BarcodePrinterConnectionException : Exception
    {
        public BarcodePrinterConnectionException()
        {
        }

        public BarcodePrinterConnectionException(string message)
            : base(message)
        {
        }

        public BarcodePrinterConnectionException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
