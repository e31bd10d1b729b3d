namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// CRC-16-CCITT: polynomial 0x1021 shifted left, from the given start value, with no final
    /// XOR. From Zeros, "123456789" gives 0x31C3.
    /// </summary>
    internal class Crc16Ccitt
    {
        private const ushort Polynomial = 0x1021;
        private readonly ushort initialValue;

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = initialValue;
            foreach (byte b in bytes)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = ((crc & 0x8000) != 0) ? (ushort)((crc << 1) ^ Polynomial) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
