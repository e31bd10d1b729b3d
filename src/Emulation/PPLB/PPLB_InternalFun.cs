/*
 * Static name checks used by the PPLB utility classes before any command is queued. Every check
 * first rejects null, empty and over-long strings. Object names may have up to eight characters,
 * variable names are 'V' plus digits up to three characters, and counter names are 'C' plus digits
 * up to two characters.
 */
using System;

namespace BarcodePrinter_API.Emulation.PPLB
{
    class PPLB_InternalFun
    {
        internal static bool __IsObjectName(string name)
        {
            if (String.IsNullOrEmpty(name) || 8 < name.Length)
                return false;

            return BarcodePrinter_API.Util.CharCheck.IsLetterOrDigit(name);
        }

        internal static bool __IsObjectName(string name, bool supportAsterisk)
        {
            if (String.IsNullOrEmpty(name) || 8 < name.Length)
                return false;

            // With supportAsterisk, each character must be a Unicode letter, a digit or '*', so
            // "A*B" passes as well as "*". Without it, the check is the same as in the
            // one-argument overload.
            if (supportAsterisk)
            {
                for (int i = 0; i < name.Length; i++)
                {
                    if (!Char.IsLetterOrDigit(name, i) && ('*' != name[i]))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return BarcodePrinter_API.Util.CharCheck.IsLetterOrDigit(name);
            }
            return true;
        }

        internal static bool __IsVariableName(string name)
        {
            if (String.IsNullOrEmpty(name) || 3 < name.Length)
                return false;

            if ('V' != name[0])
                return false;

            // A lone "V" passes because the loop has nothing to check. "V12" passes, while "V123"
            // has already failed on length.
            for (int i = 1; i < name.Length; i++)
            {
                if (!Char.IsDigit(name, i))
                    return false;
            }
            return true;
        }

        internal static bool __IsCounterName(string name)
        {
            if (String.IsNullOrEmpty(name) || 2 < name.Length)
                return false;

            if ('C' != name[0])
                return false;

            // Only "C" alone, or "C" followed by one digit, passes.
            for (int i = 1; i < name.Length; i++)
            {
                if (!Char.IsDigit(name, i))
                    return false;
            }
            return true;
        }
    }
}
