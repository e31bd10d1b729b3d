using System.Linq;

namespace BarcodePrinter_API.Util
{
    internal static class ArrayExtensions
    {
        internal static void SetValueAll(this byte[] array, byte value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }

        /// <summary>
        /// True for arrays of the same length and bytes.
        /// </summary>
        internal static bool ArraysEqual(this byte[] array, byte[] other)
        {
            return array.SequenceEqual(other);
        }
    }
}
