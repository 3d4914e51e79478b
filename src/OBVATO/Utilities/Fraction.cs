using System;
using System.Globalization;

namespace OBVATO.Utilities
{
    /// <summary>
    /// A ratio kept exact as numerator over denominator, in its lowest terms with a positive
    /// denominator (a share split of 2 for 1 is 2/1). Its text "n/d" is what Parse reads back.
    /// </summary>
    public class Fraction
    {
        public Fraction(int wholeNumber)
            : this(wholeNumber, 1)
        {
        }

        public Fraction(long numerator, long denominator)
        {
            if (denominator == 0)
            {
                throw new DivideByZeroException();
            }
            long divisor = Gcd(Math.Abs(numerator), Math.Abs(denominator));
            if (denominator < 0)
            {
                divisor = -divisor;
            }
            Numerator = numerator / divisor;
            Denominator = denominator / divisor;
        }

        public long Numerator { get; private set; }

        public long Denominator { get; private set; }

        public override string ToString()
        {
            return Numerator.ToString(CultureInfo.InvariantCulture) + "/" + Denominator.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "n/d", or a whole number "n".
        /// </summary>
        public static Fraction Parse(string text)
        {
            string[] parts = text.Split('/');
            long numerator = long.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            long denominator = parts.Length > 1 ? long.Parse(parts[1].Trim(), CultureInfo.InvariantCulture) : 1;
            return new Fraction(numerator, denominator);
        }

        private static long Gcd(long a, long b)
        {
            while (b != 0)
            {
                long t = a % b;
                a = b;
                b = t;
            }
            return a == 0 ? 1 : a;
        }
    }
}
