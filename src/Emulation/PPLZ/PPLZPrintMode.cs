/*
 * Media handling modes, each stored as its ASCII letter T, P or C.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZPrintMode : byte
{
        Tear_Off = (byte)'T',
        Peel_Off = (byte)'P',
        Cutter = (byte)'C'
    }
}
