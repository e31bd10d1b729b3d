/*
 * QR error-correction levels as ASCII letters L, M, Q and H, from lowest to highest recovery.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZQRCodeErrCorrect : byte
    {
        High_Density = (byte)'L',
        Standard = (byte)'M',
        High_Reliability = (byte)'Q',
        Ultra_High_Reliability = (byte)'H'
    }
}
