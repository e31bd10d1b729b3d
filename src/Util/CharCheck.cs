using System;

namespace BarcodePrinter_API.Util
{
    /// <summary>
    /// Each check is true only when the string has at least one character and every character
    /// passes; a null or empty string gives false, so callers may read its Length afterwards.
    /// </summary>
    internal static class CharCheck
    {
        internal static bool IsLetterOrDigit(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            foreach (char c in text)
            {
                if (!Char.IsLetterOrDigit(c))
                    return false;
            }
            return true;
        }

        internal static bool IsDigit(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            foreach (char c in text)
            {
                if (!Char.IsDigit(c))
                    return false;
            }
            return true;
        }

        internal static bool IsPrintable(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            foreach (char c in text)
            {
                if (Char.IsControl(c))
                    return false;
            }
            return true;
        }
    }
}
