namespace BarcodePrinter_API.Util
{
    internal static class BitProcess
    {
        /// <summary>
        /// Flips every bit of count bytes from offset, in place.
        /// </summary>
        internal static void InvertBits(byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                data[i] = (byte)~data[i];
            }
        }
    }
}
