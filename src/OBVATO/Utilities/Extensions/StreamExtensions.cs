/*
 * Writes a stream, from its current position onward, into a file, creating or overwriting it.
 */
using System.IO;

namespace OBVATO.Utilities.Extensions
{
    public static class StreamExtensions
    {
        public static void CopyToFile(this Stream from, string filename)
        {
            using (Stream to = new FileStream(filename, FileMode.Create))
            {
                from.CopyTo(to);
            }
        }
    }
}
