/*
 * Media handling modes, implicitly numbered 0 to 2 in declaration order.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBPrintMode
    {
        Tear_Off,
        Peel_Off,
        Cutter
    }
}
