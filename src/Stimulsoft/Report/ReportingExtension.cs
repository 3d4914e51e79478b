/*
 * Formats a nullable date with the given format, giving an empty string when it has no value.
 */
using System;

namespace Stimulsoft.Report
{
    public static class ReportingExtension
    {
        public static string ToString(this DateTime? date, string format)
        {
            return date.HasValue ? date.Value.ToString(format) : "";
        }
    }
}
