/*
 * Drawing modes whose byte values are the ASCII letters O, E and W.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBDraw : byte
    {
        Draw_Black = (byte)'O',
        Draw_XOR = (byte)'E',
        Draw_White = (byte)'W'
    }
}
