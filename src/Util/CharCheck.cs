using System;
using System.Linq;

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
            return !String.IsNullOrEmpty(text) && text.All(Char.IsLetterOrDigit);
        }

        internal static bool IsDigit(string text)
        {
            return !String.IsNullOrEmpty(text) && text.All(Char.IsDigit);
        }

        internal static bool IsPrintable(string text)
        {
            return !String.IsNullOrEmpty(text) && !text.Any(Char.IsControl);
        }
    }
}
