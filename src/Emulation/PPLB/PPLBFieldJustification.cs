/*
 * Text justification options, each stored as its ASCII command letter byte.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBFieldJustification : byte
    {
        Left = (byte)'L',
        Right = (byte)'R',
        Center = (byte)'C',
        No_Justification = (byte)'N'
    }
}
