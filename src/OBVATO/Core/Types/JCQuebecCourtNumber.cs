/*
 * Parses and checks a full court number of fourteen digits once dashes are removed. The first five
 * digits go to the partial court number base (district and jurisdiction), followed by a six-digit
 * matter number, a two-digit year and a check digit. The number is valid only with the exact
 * length, a numeric year and check digit, and a check digit that matches the weighted sum of the
 * first thirteen digits. ToString rebuilds the dashed form, and Equals and GetHashCode compare
 * that text.
 */
using System;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// This is a simple class that handles the court numbers.  It will handle the format and checksum verification.
    /// </summary>
    public class JCQuebecCourtNumber : JCQuebecPartialCourtNumber
    {
        private const int rawLength = 14;

        private short m_CheckSum;

        public JCQuebecCourtNumber() : base(null) { }

        public JCQuebecCourtNumber(string courtNumber):base(courtNumber) 
        {
            // Parse is virtual and the base constructor has already dispatched to this override,
            // so non-blank input is parsed twice; Parse must give the same result when repeated.
            if (!String.IsNullOrWhiteSpace(courtNumber))
            {
                this.Parse(courtNumber);
            }
            else
            {
                this.IsValid = false;
            }
        }

        public override void Parse(string courtNumber)
        {
            this.IsValid = false;

            // Null input throws here; the constructors call Parse only for non-blank text.
            var rawNumber = courtNumber.Replace("-", string.Empty);

            if (rawNumber.Length != rawLength) // No need to go further
            {
                return; // Not Valid
            }

            // base.Parse fills district and jurisdiction and sets IsValid to true, so IsValid is
            // reset at once: only the check digit can make a full number valid.
            base.Parse(courtNumber);
            this.IsValid = false;

            // Example: "500-17-012345-180" gives raw "50017012345180", matter "012345", year "18"
            // and check digit "0".
            this.MatterNumber = rawNumber.Substring(5, 6);

            var yearString = rawNumber.Substring(11, 2);
            var checkSumString = rawNumber.Substring(13);

            short yearShort = 0;

            if (!short.TryParse(yearString, out yearShort))
            {
                return;
            }

            this.OpenedMatterYear = yearShort;

            if (!short.TryParse(checkSumString, out m_CheckSum))
            {
                return;
            }

            this.IsValid = CheckChecksum(rawNumber);
        }

        public override string ToString()
        {
            if (String.IsNullOrWhiteSpace(this.JudicialDistrictNumber))
            {
                return "";
            }

            if (String.IsNullOrWhiteSpace(this.JurisdictionNumber))
            {
                return "";
            }

            if (String.IsNullOrWhiteSpace(this.MatterNumber))
            {
                return "";
            }
            // The year is padded to two digits, so year 5 prints as "05". IsValid is not
            // consulted, so a number that failed its check digit still prints its parsed parts.
            return string.Format("{0}-{1}-{2}-{3:00}{4}", JudicialDistrictNumber, JurisdictionNumber, MatterNumber, OpenedMatterYear, m_CheckSum);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is JCQuebecCourtNumber))
            {
                return false;
            }

            return (obj.ToString() == this.ToString());
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }



        public string MatterNumber { get; private set; }
        public short OpenedMatterYear { get; private set; }



        /// <summary>
        /// Sums the first thirteen digits, doubling the first, third, fifth and so on, and
        /// replacing a doubled value of 10 or more by (n % 10) + 1, its digit sum. The expected
        /// check digit is 10 minus the sum mod 10, with 10 mapped to 0. For "50017012345180" the
        /// terms are 1+0+0+1+5+0+2+2+6+4+1+1+7 = 30, so the expected digit is 0 and the number
        /// passes. Any non-digit character fails.
        /// </summary>
        private bool CheckChecksum(string rawNumber)
        {
            int sum = 0;

            for (short i = 0; i < rawNumber.Length - 1; i++)
            {
                short number = 0;

                if (!short.TryParse(rawNumber[i].ToString(), out number))
                {
                    return false;
                }

                int operationResult = 0;

                if ((i + 1) % 2 != 0) // )We need to multiply by 2 for one out of 2 (starting at the first column)
                {
                    operationResult = (2 * number);

                    if (operationResult >= 10)
                    {
                        operationResult = (operationResult % 10) + 1;
                    }
                }
                else // we don't multiply for one out of 2
                {
                    operationResult = number;
                }

                sum += operationResult;
            }

            var result = 10 - (sum % 10);

            if (result == 10)
            {
                result = 0;
            }

            if (result != m_CheckSum)
            {
                return false;
            }

            return true;
        }
    }
}
