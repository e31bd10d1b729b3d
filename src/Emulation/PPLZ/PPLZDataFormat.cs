/*
 * Data encodings numbered 0 to 3, starting explicitly at Hex = 0.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZDataFormat
    {
        Hex = 0,
        Hex_Compressed,
        Base64,
        Base64_LZ77,
    }
}
