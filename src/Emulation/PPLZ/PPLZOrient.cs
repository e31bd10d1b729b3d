namespace BarcodePrinter_API.Emulation.PPLZ
{
    /// <summary>
    /// Rotation letters in clockwise order: N, R, I, B.
    /// </summary>
    public enum PPLZOrient : byte
    {
        Clockwise_0_Degrees = (byte)'N',
        Clockwise_90_Degrees = (byte)'R',
        Clockwise_180_Degrees = (byte)'I',
        Clockwise_270_Degrees = (byte)'B'
    }
}
