/*
 * CRC-16 polynomials in reflected form: 0xA001 standard, 0x8408 CCITT Kermit.
 */
namespace BarcodePrinter_API.Util
{
    internal enum Crc16Mode : ushort
    {
        Standard = 0xa001,
        CcittKermit = 0x8408
    }
}
