/*
 * Media types as ASCII letters: 'T' thermal transfer, 'D' direct thermal.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZMediaType : byte
    {
        Thermal_Transfer_Media = (byte)'T',
        Direct_Thermal_Media = (byte)'D'
    }
}
