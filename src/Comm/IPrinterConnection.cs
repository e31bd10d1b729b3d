/*
 * Defines a byte-stream link to a printer: open and close it, write or read raw bytes, and check
 * for or wait on incoming data, with separate read and write timeouts.
 */
namespace BarcodePrinter_API.Comm
{
    public interface IPrinterConnection
    {
        int WriteTimeout { get; set; }
        int ReadTimeout { get; set; }

        bool CanWrite { get; }
        bool CanRead { get; }
        bool IsConnected { get; }
        bool IsAsync { get; }

        string ToString();
        void Open();
        void Close();

        void Write(byte[] array);
        void Write(byte[] array, int offset, int count);
        int Read(byte[] array, int offset, int count);

        int BytesAvailable();
        void WaitForData(int maxTimeout);
    }
}
