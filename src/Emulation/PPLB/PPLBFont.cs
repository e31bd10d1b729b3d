/*
 * Font selectors for PPLB whose underlying byte is the ASCII character of the font name, so
 * casting a member to byte yields '1' to '7' or 'a' to 'z'.
 */
namespace BarcodePrinter_API.Emulation.PPLB
{
    public enum PPLBFont : byte
    {
        /// <summary>
        /// Digits 1 through 7 map to bytes 49 through 55; for example Font_3 is (byte)'3', which is
        /// 51.
        /// </summary>
        Font_1 = (byte)'1',
        Font_2 = (byte)'2',
        Font_3 = (byte)'3',
        Font_4 = (byte)'4',
        Font_5 = (byte)'5',
        Font_6 = (byte)'6',
        Font_7 = (byte)'7',
        /// <summary>
        /// Lowercase fonts a through z occupy bytes 97 through 122 with no gaps.
        /// </summary>
        Font_a = (byte)'a',
        Font_b = (byte)'b',
        Font_c = (byte)'c',
        Font_d = (byte)'d',
        Font_e = (byte)'e',
        Font_f = (byte)'f',
        Font_g = (byte)'g',
        Font_h = (byte)'h',
        Font_i = (byte)'i',
        Font_j = (byte)'j',
        Font_k = (byte)'k',
        Font_l = (byte)'l',
        Font_m = (byte)'m',
        Font_n = (byte)'n',
        Font_o = (byte)'o',
        Font_p = (byte)'p',
        Font_q = (byte)'q',
        Font_r = (byte)'r',
        Font_s = (byte)'s',
        Font_t = (byte)'t',
        Font_u = (byte)'u',
        Font_v = (byte)'v',
        Font_w = (byte)'w',
        Font_x = (byte)'x',
        Font_y = (byte)'y',
        Font_z = (byte)'z'
    }
}
