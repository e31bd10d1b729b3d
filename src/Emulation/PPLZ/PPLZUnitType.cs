/*
 * Measurement units as ASCII letters: 'D' dots, 'I' inches, 'M' millimeters.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZUnitType : byte
    {
        Dot = (byte)'D',
        Inch = (byte)'I',
        Millimeter = (byte)'M'
    }
}
