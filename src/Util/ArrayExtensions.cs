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
            if (array.Length != other.Length)
                return false;

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != other[i])
                    return false;
            }
            return true;
        }
    }
}
