using System;
using System.Globalization;
using System.Text;

namespace BarcodePrinter_API.Emulation.PPLZ
{
    /// <summary>
    /// Name checks and the ^SF serialization helper shared by the PPLZ utilities; the checks
    /// return false rather than throwing.
    /// </summary>
    class PPLZ_InternalFun
    {
        /// <summary>
        /// Stored objects follow the same naming rule as in PPLB: 1 to 8 letters or digits.
        /// </summary>
        internal static bool __IsObjectName(string name)
        {
            return PPLB.PPLB_InternalFun.__IsObjectName(name);
        }

        internal static bool __IsObjectName(string name, bool supportAsterisk)
        {
            return PPLB.PPLB_InternalFun.__IsObjectName(name, supportAsterisk);
        }

        /// <summary>
        /// Builds the ^SF mask and step for a serialized field. The mask has one character per
        /// data byte: 'D' counts a decimal digit and '%' leaves any other byte unchanged, so
        /// "AB12" gives "%%DD". The step is the size of increase in decimal digits; callers add
        /// the sign.
        /// </summary>
        internal static void __SFcommand(byte[] data, int increase, out string mask, out string step)
        {
            StringBuilder sb = new StringBuilder(data.Length);
            foreach (byte b in data)
            {
                sb.Append((b >= (byte)'0' && b <= (byte)'9') ? 'D' : '%');
            }
            mask = sb.ToString();
            step = Math.Abs((long)increase).ToString(CultureInfo.InvariantCulture);
        }
    }
}
