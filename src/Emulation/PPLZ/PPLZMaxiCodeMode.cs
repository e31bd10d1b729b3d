/*
 * MaxiCode modes 2 and 3, held as ASCII digit characters.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZMaxiCodeMode : byte
    {
        Mode_2 = (byte)'2',
        Mode_3 = (byte)'3'
    }
}
