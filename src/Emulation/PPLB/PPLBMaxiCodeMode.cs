/*
 * MaxiCode modes 2 and 3, stored as ASCII digit characters, not numbers.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBMaxiCodeMode : byte
    {
        Mode_2 = (byte)'2',
        Mode_3 = (byte)'3'
    }
}
