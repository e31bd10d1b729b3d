using System;

namespace BarcodePrinter_API
{
    /// <summary>
    /// An argument is out of range, undefined or malformed; the call queues or sends nothing.
    /// </summary>
    public class BarcodePrinterIllegalArgumentException : Exception
    {
        public BarcodePrinterIllegalArgumentException()
        {
        }

        public BarcodePrinterIllegalArgumentException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
