/*
 * Adds an array fill helper that sets a whole buffer, or its leading part, to one value.
 */
namespace Sony.SDScanUtility
{
    public static class Extensions
    {
        /// <summary>
        /// Fills indexes 0 to length-1. For example, new byte[4].Fill(7, 2) gives {7,7,0,0}. A
        /// length above source.Length throws IndexOutOfRangeException partway through, a negative
        /// length changes nothing, and a null source throws NullReferenceException.
        /// </summary>
        public static void Fill<T>(this T[] source, T value, int length = 0)
        {
            var endCount = length;
            if (endCount == 0)
            {
                // Zero doubles as the whole-array marker, so a request to fill zero elements fills
                // everything.
                endCount = source.Length;
            }

            for (int i = 0; i < endCount; i++)
            {
                source[i] = value;
            }
        }

    }
}
