/*
 * RSS variants stored as ASCII digits '1' to '6', so RSS_14 is byte 49, not 1.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZRSSType : byte
    {
        RSS_14 = (byte)'1',
        RSS_Truncated = (byte)'2',
        RSS_Stacked = (byte)'3',
        RSS_Stacked_Omnidirectional = (byte)'4',
        RSS_Limited = (byte)'5',
        RSS_Expanded = (byte)'6'
    }
}
