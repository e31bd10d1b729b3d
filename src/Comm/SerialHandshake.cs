/*
 * Lists serial flow-control choices: none, software XON/XOFF, hardware RTS, or both.
 */
namespace BarcodePrinter_API.Comm
{
    public enum SerialHandshake
    {
        None = 0,
        XOnXOff = 1,
        RequestToSend = 2,
        RequestToSendXOnXOff = 3
    }
}
