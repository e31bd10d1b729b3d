/*
 * PPLZ font selectors stored as ASCII bytes: letters A to H, P to V, and the digit 0.
 */
namespace BarcodePrinter_API.Emulation.PPLZ
{
    public enum PPLZFont : byte
    {
        Font_A = (byte)'A',
        Font_B = (byte)'B',
        Font_C = (byte)'C',
        Font_D = (byte)'D',
        Font_E = (byte)'E',
        Font_F = (byte)'F',
        Font_G = (byte)'G',
        Font_H = (byte)'H',
        /// <summary>
        /// Font_Zero uses the digit '0', byte 48, not the letter O.
        /// </summary>
        Font_Zero = (byte)'0',
        Font_P = (byte)'P',
        Font_Q = (byte)'Q',
        Font_R = (byte)'R',
        Font_S = (byte)'S',
        Font_T = (byte)'T',
        Font_U = (byte)'U',
        Font_V = (byte)'V'
    }
}
