/*
 * Splits a short court number into a three-character judicial district and a two-character
 * jurisdiction after removing dashes; the full court number class extends it. The constructor
 * calls the virtual Parse, so a derived class's override runs during base construction. ToString
 * rebuilds "district-jurisdiction", FormattedNumber returns ToString, and Equals and GetHashCode
 * compare that text.
 */
using System;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// This is a simple class that handles the PartialCourtNumbers.  It will handle the format and checksum verification.
    /// Example: 735-99
    /// 735 = The judicial district number
    /// 99 = An arbitrary number to represent the jurisdiction
    /// </summary>
    public class JCQuebecPartialCourtNumber
    {
        private const int rawLength = 5; // Example = 73599 (Without the dash)

        private short m_CheckSum;

        /// <summary>
        /// The cast selects the string constructor, which leaves the parts unset and IsValid false.
        /// </summary>
        public JCQuebecPartialCourtNumber() : this((string)null) { }

        public JCQuebecPartialCourtNumber(string courtNumber)
        {
            if (!String.IsNullOrWhiteSpace(courtNumber))
            {
                this.Parse(courtNumber);
            }
            else
            {
                this.IsValid = false;
            }
        }

        public virtual void Parse(string courtNumber)
        {
            this.IsValid = false;

            // Null input throws here; the constructor calls Parse only for non-blank text.
            var rawNumber = courtNumber.Replace("-", string.Empty);


            // Only a minimum length is checked, so longer input is accepted and characters past
            // the fifth are ignored: "735-99-1" reads as district "735" and jurisdiction "99". The
            // characters are not checked to be digits.
            if (rawNumber.Length < rawLength) // No need to go further
            {
                return; // Not Valid
            }

            this.JudicialDistrictNumber = rawNumber.Substring(0, 3);
            this.JurisdictionNumber = rawNumber.Substring(3, 2);

            // Substrings of length 3 and 2 cannot be empty, so IsValid is true whenever the length
            // check passed.
            this.IsValid = !string.IsNullOrEmpty(this.JudicialDistrictNumber) && !string.IsNullOrEmpty(this.JurisdictionNumber);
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
            return string.Format("{0}-{1}", JudicialDistrictNumber, JurisdictionNumber);
        }

        /// <summary>
        /// obj may be a full court number. Each side prints through its own ToString override, so a
        /// partial number and a full number match only when both print "".
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is JCQuebecPartialCourtNumber))
            {
                return false;
            }

            return (obj.ToString() == this.ToString());
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }


        public string JudicialDistrictNumber { get; private set; }
        public string JurisdictionNumber { get; private set; }

        /// <summary>
        /// ToString is virtual, so on a full court number this returns the full dashed form.
        /// </summary>
        public string FormattedNumber
        {
            get
            {
                return this.ToString();
            }
        }
        /// <summary>
        /// Derived classes set it too; the full court number resets it after calling base Parse.
        /// </summary>
        public bool IsValid { get; protected set; }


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

                if ((i + 1) % 2 != 0) //)We need to multiply by 2 for one out of 2 (starting at the first column)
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
