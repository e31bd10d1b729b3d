/*
 * Lists serial stop-bit settings; OnePointFive takes value 3, placed after Two.
 */
namespace BarcodePrinter_API.Comm
{
    public enum SerialStopBits
    {
        None = 0,
        One = 1,
        Two = 2,
        OnePointFive = 3
    }
}
