/*
 * Starting register values for a CRC computation: all zeros, 0xFFFF, or 0x1D0F.
 */
namespace BarcodePrinter_API.Util
{
    internal enum InitialCrcValue
    {
        Zeros = 0x0000,
        NonZero1 = 0xffff,
        NonZero2 = 0x1d0f
    }
}
