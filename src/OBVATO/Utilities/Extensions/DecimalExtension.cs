using System;
using System.Globalization;
using System.Linq;

namespace OBVATO.Utilities.Extensions
{
	public static class DecimalExtension
    {
        private static int c_CurrencyDecimalDigits = 2;
        /// <summary>
        /// This is half a cent at two currency digits, so amounts closer than 0.005 count as equal.
        /// </summary>
        private static decimal c_ZeroLambda = (decimal)0.005;

        /// <summary>
        /// For example, 1.004 and 1.008 differ by 0.004 and are equal, while 1.00 and 1.01 are not.
        /// </summary>
        public static bool AmountEqual(this decimal val1, decimal val2) => Math.Abs(val1 - val2) < c_ZeroLambda;

        public static bool AmountNotEqual(this decimal val1, decimal val2) => !AmountEqual(val1, val2);
        
        public static bool AmountIsZero(this decimal val1) => Math.Abs(val1) < c_ZeroLambda;

        public static bool AmountIsNotZero(this decimal val1) => !AmountIsZero(val1);

        /// <summary>
        /// A double amount (a price) is zero within the same half cent as a decimal one.
        /// </summary>
        public static bool AmountIsZero(this double val1) => Math.Abs(val1) < (double)c_ZeroLambda;
        
        /// <summary>
        /// The gap must exceed the tolerance, so this is never true for two amounts that
        /// AmountEqual treats as equal.
        /// </summary>
        public static bool AmountIsLess(this decimal val1, decimal val2) => val1 - val2 < -c_ZeroLambda;

        public static bool AmountIsMore(this decimal val1, decimal val2) => val1 - val2 > c_ZeroLambda;

        /// <summary>
        /// With includeZero, anything below +0.005 counts, so near-zero amounts are negative.
        /// Without it, the amount must be below -0.005.
        /// </summary>
        public static bool AmountIsNegative(this decimal val1, bool includeZero = true) => val1 < (includeZero ? c_ZeroLambda : -c_ZeroLambda);

        /// <summary>
        /// This mirrors AmountIsNegative, so with includeZero a near-zero amount is both negative
        /// and positive.
        /// </summary>
        public static bool AmountIsPositive(this decimal val1, bool includeZero = true) => val1 > (includeZero ? -c_ZeroLambda : c_ZeroLambda);

        public static bool AmountIsSameSign(this decimal val1, decimal val2)
        {
            // A near-zero amount is treated as sharing the sign of any other amount.
            if (val1.AmountIsZero() || val2.AmountIsZero())
                return true;

            return val1.AmountIsLess(0) == val2.AmountIsLess(0);
        }

        /// <summary>
        /// Halves round away from zero, so 2.345 gives 2.35 and -2.345 gives -2.35.
        /// </summary>
        public static decimal AsAmount(this decimal val1) => Math.Round(val1, c_CurrencyDecimalDigits, MidpointRounding.AwayFromZero);

        
        /// <summary>
        /// N2 uses the current culture's separators, and the symbol is appended with no space.
        /// </summary>
        public static string AmountToString(this decimal val1, bool includeSymbol) => val1.ToString("N2") + (includeSymbol ? "$" : "");

        public static string AmountToCultureString(this decimal val1)
        {
            string currencySymbol = "$";

            // English cultures put the symbol first. Others put it last after a space, e.g.
            // "1.234,50 $".
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("en", StringComparison.OrdinalIgnoreCase))
                return currencySymbol + val1.ToString("N2");

            return val1.ToString("N2") + " " + currencySymbol;
        }


        /// <summary>
        /// Mezclar en un valor calculado por el monto el acreditado o debitado
        /// </summary>
        public static decimal Normalize(this decimal val, bool isCredit)
        {
            // Credits flip sign, and debits pass through unchanged.
            if (!isCredit)
                return val;
            return -val;
        }

        /// <summary>
        /// Crear una variable nula si el monto es 0 por defecto
        /// </summary>
        public static decimal? AsNullable(this decimal value, bool zeroAsNull = true)
        {
            // The zero test uses the tolerance, so 0.004 also becomes null.
            if (zeroAsNull && value.AmountIsZero())
                return null;
            return value;
        }

        /// <summary>
        /// Número corporativo con decimales "000 000 000 000 000 000,XXXXXXXXXX"
        /// </summary>
        public static string ToCorporativeNumber(this decimal value, CultureInfo culture = null, string rightFormat = "00##########")
        {
            string stringAnswer = string.Empty;
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            // The pattern depends only on how many group sizes the culture lists, not on their
            // values. The default rightFormat keeps 2 to 12 decimals, so 1.5 gives "1.50".
            int[] numGroup = culture.NumberFormat.NumberGroupSizes;
            if (numGroup.Count() > 2)
                stringAnswer = value.ToString("### ### ### ### ##0." + rightFormat, CultureInfo.InvariantCulture);
            else if (numGroup.Count() > 1)
                stringAnswer = value.ToString("### ### ### #####0." + rightFormat, CultureInfo.InvariantCulture);
            else
                stringAnswer = value.ToString("0." + rightFormat, CultureInfo.InvariantCulture);

            // Convert.ToChar needs a one-character string and throws on a longer separator.
            char decimalSeparator = Convert.ToChar(culture.NumberFormat.NumberDecimalSeparator);

            // The text was formatted with the invariant culture, so the period in it becomes the chosen
            // culture's separator. Trim drops the spaces left where high groups are empty.
            return stringAnswer.Replace('.', decimalSeparator).Trim();
        }

        /// <summary>
        /// Devuelve el valor más cercano entre la lista de valores
        /// </summary>
        /// <param name="closestToValue">El valor de cercanía</param>
        /// <param name="values">Lista de valores a conmparar</param>
        public static decimal ClosestTo(decimal closestToValue, params decimal[] values)
        {
            // With null or no values, closestToValue itself is returned.
            if (values == null || !values.Any())
                return closestToValue;

            return values.Aggregate(values.First(), (a, b) =>
            {
                var valueA = Math.Abs(closestToValue - a);
                var valueB = Math.Abs(closestToValue - b);
                // Ties keep the earlier value, so the value closest to 5 among 4 and 6 is 4.
                return (valueB != valueA) && (valueB < valueA) ? b : a;
            });
        }
    }
}
