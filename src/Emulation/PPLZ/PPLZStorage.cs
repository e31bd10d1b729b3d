/*
 * Storage targets as ASCII letters: 'R' DRAM, 'E' flash, 'B' extra storage.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZStorage : byte
    {
        Dram = (byte)'R',
        Flash = (byte)'E',
        Extra_Storage = (byte)'B'
    }
}
