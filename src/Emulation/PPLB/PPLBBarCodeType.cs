/*
 * Lists the barcode symbologies of the PPLB emulation; the members carry no explicit values, so
 * each is numbered from zero in declaration order.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBBarCodeType
    {
        /// <summary>
        /// Reordering or inserting members shifts the numeric value of every later member.
        /// </summary>
        Code_128_UCC,
        Code_128_Auto_Mode,
        Code_128_Mode_A,
        Code_128_Mode_B,
        Code_128_Mode_C,
        UCC_EAN_128,
        Interleaved_2_of_5,
        Interleaved_2_of_5_With_Mod_10_Check_Digit,
        Interleaved_2_of_5_With_Human_Readable_Check_Digit,
        German_Post_Code,
        Matrix_2_of_5,
        UPC_Interleaved_2_of_5,
        Code_39,
        Code_39_With_Check_Digit,
        Code_93,
        EAN_13,
        EAN_13_2_Digit_Add_on,
        EAN_13_5_Digit_Add_on,
        EAN_8,
        EAN_8_2_Digit_Add_on,
        EAN_8_5_Digit_Add_on,
        Codabar,
        Postnet,
        UPC_A,
        UPC_A_2_Digit_Add_on,
        UPC_A_5_Digit_Add_on,
        UPC_E,
        UPC_E_2_Digit_Add_on,
        UPC_E_5_Digit_Add_on
    }
}
