/*
 * Media sensing modes, implicitly numbered 0, 1 and 2 by declaration order.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBMediaTrack
    {
        Continuous_Media_Mode,
        Gap_Mode,
        Black_Line_Mode
    }
}
