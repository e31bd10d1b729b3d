/*
 * RSS symbology variants, numbered 1 to 6 because RSS_14 starts at 1.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBRSSType
    {
        RSS_14 = 1,
        RSS_Truncated,
        RSS_Stacked,
        RSS_Stacked_Omnidirectional,
        RSS_Limited,
        RSS_Expanded
    }
}
