using System;
using System.Linq;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// A North American phone number as entered (RawInput), read as area code, exchange, line and
    /// extension. A number of 7 digits takes the default area code given. Two numbers are equal
    /// when their digits are (the extension included).
    /// </summary>
    public class JCPhoneNumber : IComparable, IComparable<JCPhoneNumber>, IEquatable<JCPhoneNumber>
    {
        /// <summary>
        /// The format of ToString(): area code, exchange, line ({0}, {1}, {2}).
        /// </summary>
        public const string c_DefaultFormat = "({0}) {1}-{2}";

        private readonly string m_RawInput;
        private readonly string m_Digits;
        private readonly string m_Extension;

        /// <summary>
        /// An empty number.
        /// </summary>
        public JCPhoneNumber()
            : this(string.Empty, string.Empty)
        {
        }

        public JCPhoneNumber(string rawInput)
            : this(rawInput, string.Empty)
        {
        }

        public JCPhoneNumber(string rawInput, string defaultAreaCode)
        {
            m_RawInput = rawInput ?? string.Empty;

            // What follows an "x" or "ext" is the extension.
            string main = m_RawInput;
            int extensionStart = main.IndexOfAny(new[] { 'x', 'X', '#' });
            if (extensionStart < 0)
                extensionStart = main.IndexOf("ext", StringComparison.OrdinalIgnoreCase);
            if (extensionStart >= 0)
            {
                m_Extension = new string(main.Substring(extensionStart).Where(char.IsDigit).ToArray());
                main = main.Substring(0, extensionStart);
            }

            string digits = new string(main.Where(char.IsDigit).ToArray());
            // The country code 1 of North America is not kept.
            if (digits.Length == 11 && digits[0] == '1')
                digits = digits.Substring(1);
            string areaCode = new string((defaultAreaCode ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits.Length == 7 && areaCode.Length == 3)
                digits = areaCode + digits;
            m_Digits = digits;
        }

        /// <summary>
        /// The number as it was entered.
        /// </summary>
        public string RawInput
        {
            get { return m_RawInput; }
        }

        /// <summary>
        /// Whether the number has the 10 digits of a North American number.
        /// </summary>
        public bool IsValid
        {
            get { return m_Digits.Length == 10; }
        }

        public string AreaCode
        {
            get { return IsValid ? m_Digits.Substring(0, 3) : string.Empty; }
        }

        public string Exchange
        {
            get { return IsValid ? m_Digits.Substring(3, 3) : string.Empty; }
        }

        public string Line
        {
            get { return IsValid ? m_Digits.Substring(6, 4) : string.Empty; }
        }

        /// <summary>
        /// The number without country code, extension or punctuation (area code, exchange and
        /// line, e.g. 5145551234); empty when not valid.
        /// </summary>
        public string NationalNumber
        {
            get { return IsValid ? m_Digits : string.Empty; }
        }

        public string Extension
        {
            get { return m_Extension ?? string.Empty; }
        }

        /// <summary>
        /// The number formatted with area code, exchange and line as {0}, {1} and {2}, followed by
        /// its extension; a number that is not valid is given as entered.
        /// </summary>
        public string ToString(string format)
        {
            if (!IsValid)
                return m_RawInput;
            string result = string.Format(string.IsNullOrEmpty(format) ? c_DefaultFormat : format, AreaCode, Exchange, Line);
            if (!string.IsNullOrEmpty(Extension))
                result += " x" + Extension;
            return result;
        }

        public override string ToString()
        {
            return ToString(c_DefaultFormat);
        }

        /// <summary>
        /// The number written through masks, one a part, put together as country code, area code,
        /// number (exchange and line) and extension: each '#' of a mask takes the next digit of its
        /// part, other characters are kept, and an empty mask leaves its part out. A number that is
        /// not valid is given as entered.
        /// </summary>
        public string Format(string numberMask, string extensionMask, string countryCodeMask, string areaCodeMask)
        {
            if (!IsValid)
                return m_RawInput;
            return ApplyMask(countryCodeMask, "1") + ApplyMask(areaCodeMask, AreaCode)
                + ApplyMask(numberMask, Exchange + Line) + ApplyMask(extensionMask, Extension);
        }

        private static string ApplyMask(string mask, string digits)
        {
            if (string.IsNullOrEmpty(mask) || string.IsNullOrEmpty(digits))
                return string.Empty;
            var result = new System.Text.StringBuilder();
            int next = 0;
            foreach (char c in mask)
            {
                if (c != '#')
                    result.Append(c);
                else if (next < digits.Length)
                    result.Append(digits[next++]);
            }
            return result.ToString();
        }

        /// <summary>
        /// The number in the international E.164 form, e.g. +15145551234; empty when not valid.
        /// </summary>
        public string ToE164()
        {
            return IsValid ? "+1" + m_Digits : string.Empty;
        }

        private string Key
        {
            get { return m_Digits + (string.IsNullOrEmpty(Extension) ? string.Empty : "x" + Extension); }
        }

        public bool Equals(JCPhoneNumber other)
        {
            return other != null && Key == other.Key;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as JCPhoneNumber);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public int CompareTo(JCPhoneNumber other)
        {
            return other == null ? 1 : string.CompareOrdinal(Key, other.Key);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as JCPhoneNumber);
        }
    }
}
