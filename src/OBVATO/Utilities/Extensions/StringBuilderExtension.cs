/*
 * Appends a formatted string and then a line terminator, returning the same builder so calls can
 * chain.
 */
using System.Text;

namespace OBVATO.Utilities.Extensions
{
    public static class StringBuilderExtension
    {
        public static StringBuilder AppendFormatLine(this StringBuilder builder, string format, params object[] arguments)
        {
            return builder.AppendFormat(format, arguments).AppendLine();
        }
    }
}
