/*
 * Media types, implicitly numbered 0 and 1, with no character byte mapping.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBMediaType
    {
        Thermal_Transfer_Media,
        Direct_Thermal_Media
    }
}
