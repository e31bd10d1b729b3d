/*
 * Lists parity options for a serial link, numbered zero through four.
 */
namespace BarcodePrinter_API.Comm
{
    public enum SerialParity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4
    }
}
