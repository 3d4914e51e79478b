/*
 * Helpers for benchmark reports: a ratio rounded to two decimals that returns 0 rather than
 * failing, and a year-month label.
 */
using System;
using System.Linq;

namespace OBVATO.Reporting.BusinessTools
{
    public static class BTRpBenchmark
    {
        public static double DivideNumeratorByDenominator(double[] data)
        {
            if (data == null)
                return 0;

            var dataSize = data.Count();

            if (dataSize > 0) {

                // A single value comes back rounded as it is; with two or more, only the first two
                // count, so {10, 4} gives 2.5, while a zero or negative divisor gives 0 instead of
                // dividing.
                switch (dataSize)
                {
                    case 1:
                        return Math.Round(data[0], 2);
                    default:
                        if (data[1] > 0)
                        return Math.Round(data[0] / data[1], 2);
                    else
                        return 0;
                }
            }
            else
                return 0;
        }

        public static string FormatTimeToYearMonth(DateTime time)
        {
            // The month is not zero-padded, so month 3 produces a label ending in "-3".
            return time.Year.ToString() + "-" + time.Month.ToString();
        }
    }
}
