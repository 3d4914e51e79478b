using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// A postal code as entered (RawInput) for a country (its abbreviation: CA, US...). A Canadian
    /// code is A1A 1A1, an American one 5 digits or 5+4; codes of other countries are kept as
    /// entered.
    /// </summary>
    public class JCPostalCode : IEquatable<JCPostalCode>
    {
        private static readonly Regex s_Canada = new Regex(@"^[A-Z]\d[A-Z]\d[A-Z]\d$");
        private static readonly Regex s_UnitedStates = new Regex(@"^\d{5}(\d{4})?$");

        private readonly string m_RawInput;
        private readonly string m_Country;

        public JCPostalCode(string rawInput, string countryAbbreviation)
        {
            m_RawInput = rawInput ?? string.Empty;
            m_Country = (countryAbbreviation ?? string.Empty).Trim().ToUpperInvariant();
        }

        public string RawInput
        {
            get { return m_RawInput; }
        }

        public string Country
        {
            get { return m_Country; }
        }

        /// <summary>
        /// The code in capitals without spaces or dashes, e.g. "h2x 1y4" gives "H2X1Y4".
        /// </summary>
        public string NormalizedInput
        {
            get { return new string(m_RawInput.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant(); }
        }

        /// <summary>
        /// Whether the code has the form of its country (any non-empty code for other countries).
        /// </summary>
        public bool IsValid()
        {
            string code = NormalizedInput;
            switch (m_Country)
            {
                case "CA":
                case "CAN":
                    return s_Canada.IsMatch(code);
                case "US":
                case "USA":
                    return s_UnitedStates.IsMatch(code);
                default:
                    return code.Length > 0;
            }
        }

        /// <summary>
        /// The code in its country's form (H2X 1Y4, 12345-6789); as entered when it does not have it.
        /// </summary>
        public string Format()
        {
            string code = NormalizedInput;
            if ((m_Country == "CA" || m_Country == "CAN") && s_Canada.IsMatch(code))
                return code.Substring(0, 3) + " " + code.Substring(3);
            if ((m_Country == "US" || m_Country == "USA") && s_UnitedStates.IsMatch(code))
                return code.Length == 9 ? code.Substring(0, 5) + "-" + code.Substring(5) : code;
            return m_RawInput.Trim();
        }

        public override string ToString()
        {
            return Format();
        }

        public bool Equals(JCPostalCode other)
        {
            return other != null && NormalizedInput == other.NormalizedInput;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as JCPostalCode);
        }

        public override int GetHashCode()
        {
            return NormalizedInput.GetHashCode();
        }
    }
}
