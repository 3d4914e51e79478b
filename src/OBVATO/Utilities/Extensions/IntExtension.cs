/*
 * Tests whether two integers share at least one set bit.
 */
namespace OBVATO.Utilities.Extensions
{
    public static class IntExtension
    {
        /// <summary>
        /// For example, 6 &amp; 3 is 2, giving true, while 4 &amp; 3 is 0, giving false.
        /// </summary>
        public static bool BitwiseEquals(this int val1, int val2) => (val1 & val2) != 0;
    }
}
