/*
 * Barcode symbologies for PPLZ, each stored as the ASCII character byte that selects it.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZBarCodeType : byte
    {
        Code_11 = (byte)'1',
        Interleaved_2_of_5 = (byte)'2',
        /// <summary>
        /// The codes are not contiguous: '4', '6' and '7' are skipped, and letters mix with digits.
        /// </summary>
        Code_39 = (byte)'3',
        Planet_Code = (byte)'5',
        EAN_8 = (byte)'8',
        UPC_E = (byte)'9',
        Code_93 = (byte)'A',
        Code_128 = (byte)'C',
        EAN_13 = (byte)'E',
        Industrial_2_of_5 = (byte)'I',
        Standard_2_of_5 = (byte)'J',
        ANSI_Codabar = (byte)'K',
        LOGMARS = (byte)'L',
        MSI = (byte)'M',
        Plessey = (byte)'P',
        UPC_EAN_Extensions = (byte)'S',
        UPC_A = (byte)'U',
        POSTAL = (byte)'Z'
    }
}
