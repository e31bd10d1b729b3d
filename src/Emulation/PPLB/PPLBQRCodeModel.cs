/*
 * QR Code model choices, stored as ASCII digit characters '1' and '2'.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBQRCodeModel : byte
    {
        Model_1 = (byte)'1',
        Model_2 = (byte)'2'
    }
}
