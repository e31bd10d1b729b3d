/*
 * Rotations in 90-degree clockwise steps, encoded as ASCII digits '0' through '3'.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBOrient : byte
    {
        Clockwise_0_Degrees = (byte)'0',
        Clockwise_90_Degrees = (byte)'1',
        Clockwise_180_Degrees = (byte)'2',
        Clockwise_270_Degrees = (byte)'3'
    }
}
