/*
 * Memory targets: Dram is byte 'N' and Flash is byte 'S'.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBStorage : byte
    {
        Dram = (byte)'N',
        Flash = (byte)'S'
    }
}
