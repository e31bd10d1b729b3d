/*
 * PDF417 compression choices, stored as ASCII '0' for auto and '1' for binary.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBPDF417CompressionMode : byte
    {
        Auto_Encoding = (byte)'0',
        Binary_Mode = (byte)'1'
    }
}
