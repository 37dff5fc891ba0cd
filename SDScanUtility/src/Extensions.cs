/*
 * Fills an array's first length slots with one value; a length of zero means the whole array.
 */
namespace Sony.SDScanUtility
{
    public static class Extensions
    {
        public static void Fill<T>(this T[] source, T value, int length = 0)
        {
            int endCount = length;
            if (endCount == 0)
            {
                endCount = source.Length;
            }

            for (int i = 0; i < endCount; i++)
            {
                source[i] = value;
            }
        }
    }
}
