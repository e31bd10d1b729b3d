namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// Bytes to uppercase ASCII hex, two characters per byte: 0x0F becomes "0F".
    /// </summary>
    internal static class ByteArrayConverter
    {
        private static readonly byte[] HexDigits = System.Text.Encoding.ASCII.GetBytes("0123456789ABCDEF");

        internal static byte[] ToHexArray(byte[] src)
        {
            byte[] dest = new byte[src.Length * 2];
            ToHexArray(src, 0, src.Length, dest, 0);
            return dest;
        }

        /// <summary>
        /// Writes count * 2 characters into dest from destOffset.
        /// </summary>
        internal static void ToHexArray(byte[] src, int srcOffset, int count, byte[] dest, int destOffset)
        {
            for (int i = 0; i < count; i++)
            {
                byte b = src[srcOffset + i];
                dest[destOffset + i * 2] = HexDigits[b >> 4];
                dest[destOffset + i * 2 + 1] = HexDigits[b & 0x0F];
            }
        }
    }
}
