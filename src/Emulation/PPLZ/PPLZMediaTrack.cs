/*
 * Media sensing choices as ASCII letters: 'N' continuous, 'Y' web sensing, 'M' mark sensing.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZMediaTrack : byte
    {
        Continuous_Media = (byte)'N',
        Non_Continuous_Mdeia_Web_Sensing = (byte)'Y',
        Non_Continuous_Media_Mark_Sensing = (byte)'M'
    }
}
