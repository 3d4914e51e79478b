/*
 * Splits a free-form international address into up to three lines and pulls a postal code, a
 * province or state division and a city out of them, so ConvertedAddress can return a
 * NorthAmericanAddress. The constructor runs every step once, in a fixed order. The lines are
 * filled first. The postal code scan then records where the code starts in the joined text, and
 * the division search runs over the second line. FindCity uses both results to cut the city out of
 * that line, while the first line is kept whole as the civic address. A private DivisionFinder
 * does the text search for each division and remembers where its match begins.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.BusinessTools
{
    public class AddressValidator
    {
        private InternationalAddress internationalAddress;
        private string civicAddress;
        private string city;
        private DivisionFinder foundDivision;
        private JCPostalCode postalCode;
        /// <summary>
        /// Stays -1 until FindPostalCode gathers six letters or digits. The index counts positions
        /// in the three lines joined with single spaces, not in any one line.
        /// </summary>
        private int postalCodeFirstFoundCharacter; // index d'apparition de la premiere lettre du code postal totale / ex: j1w,2r5 => index de 'j' => (0)
        private String firstLine;
        private String secondLine;
        private String thirdLine;

        public AddressValidator(InternationalAddress address)
        {
            // Set before the search so that FindCity's check against the first line's length fails
            // when no postal code was found.
            postalCodeFirstFoundCharacter = -1;
            this.internationalAddress = address;
            FillLines();

            // Order matters: FindCity reads postalCodeFirstFoundCharacter and foundDivision, so
            // both searches must run before it, and all three read the lines set by FillLines.
            postalCode = FindPostalCode();
            foundDivision = FindDivision();
            city = FindCity();
            civicAddress = firstLine;
        }

        /// <summary>
        /// When FirstLine is null or empty, all three lines stay empty strings, so later Substring
        /// and Trim calls never get null. When only FirstLine is filled, it is treated as a
        /// multi-line block and split on Environment.NewLine, and any line past the third is
        /// dropped.
        /// </summary>
        private void FillLines()
        {
            firstLine = "";
            secondLine = "";
            thirdLine = "";
            if (!String.IsNullOrEmpty(internationalAddress.FirstLine))
            {
                if (String.IsNullOrEmpty(internationalAddress.SecondLine) && String.IsNullOrEmpty(internationalAddress.ThirdLine))
                {
                    String[] lines = internationalAddress.FirstLine.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    if (lines.Length > 0)
                    {
                        firstLine = lines[0];
                    }
                    if (lines.Length > 1)
                    {
                        secondLine = lines[1];
                    }
                    if (lines.Length > 2)
                    {
                        thirdLine = lines[2];
                    }
                }
                else
                {
                    firstLine = internationalAddress.FirstLine;
                    if (!String.IsNullOrEmpty(internationalAddress.SecondLine))
                    {
                        secondLine = internationalAddress.SecondLine;
                    }
                    if (!String.IsNullOrEmpty(internationalAddress.ThirdLine))
                    {
                        thirdLine = internationalAddress.ThirdLine;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the result from values computed once in the constructor. Division is only
        /// assigned when a division matched, and PostalCode is null when the scan gathered fewer
        /// than six letters or digits.
        /// </summary>
        public NorthAmericanAddress ConvertedAddress()
        {
            NorthAmericanAddress address = new NorthAmericanAddress(internationalAddress);
            address.Country = internationalAddress.Country;
            if (foundDivision != null)
            {
                address.Division = foundDivision.Division;
            }
            address.PostalCode = postalCode;
            address.CivicAddress = civicAddress;
            address.City = city;
            return address;
        }

        /// <summary>
        /// Trouve la ville.
        /// </summary>
        private String FindCity()
        {
            // The city is the start of the second line, cut before whichever marker was found: the
            // division match if any, otherwise the postal code. The postal code's joined-string
            // index becomes a second-line index by subtracting the first line and its separating
            // space. For example, first line "123 Main" (8 chars) and second line "Sherbrooke J1W
            // 2R5" put 'J' at 20, so 20 - 8 - 1 = 11 and "Sherbrooke " trims to "Sherbrooke".
            String result = null;
            if (foundDivision != null)
            {
                result = secondLine.Substring(0, foundDivision.FirstFoundCharacter);
            }
            else if ((postalCodeFirstFoundCharacter > firstLine.Length) && (secondLine.Length >= postalCodeFirstFoundCharacter - firstLine.Length - 1))
            {
                result = secondLine.Substring(0, postalCodeFirstFoundCharacter - firstLine.Length - 1);
            }
            else
            {
                // Reached when no division matched and the postal code lies on the first or third
                // line or was not found, so the whole second line is taken as the city.
                result = secondLine;
            }
            return result.Trim();
        }

        /// <summary>
        /// Trouve la division.
        /// </summary>
        private DivisionFinder FindDivision()
        {
            DivisionFinder result = null;

            // The full division list is loaded from the address's Context each time a validator is
            // built.
            DivisionCollection divisions = new DivisionCollection(internationalAddress.Context);
            divisions.Load();
            List<DivisionFinder> possibleDivisions = new List<DivisionFinder>();
            for (int i = 0; i < divisions.Count; i++)
            {
                DivisionFinder divisionFinder = new DivisionFinder(divisions[i]);
                if (divisionFinder.SearchInString(secondLine))
                {
                    possibleDivisions.Add(divisionFinder);
                }
            }
            // One match is returned as is. With several, the one whose match starts furthest right
            // wins, and on equal positions the first in load order stays because the comparison is
            // strict. No match returns null.
            if (possibleDivisions.Count == 1)
            {
                result = possibleDivisions[0];
            }
            else if (possibleDivisions.Count > 1)
            {
                foreach (DivisionFinder df in possibleDivisions)
                {
                    if (result == null)
                    {
                        result = df;
                    }
                    else if (result.FirstFoundCharacter < df.FirstFoundCharacter)
                    {
                        result = df;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Trouve le code postal.
        /// </summary>
        private JCPostalCode FindPostalCode()
        {
            // Scans the joined lines backwards, skips every character that is not an ASCII letter
            // or digit, prepends the rest, and stops once six are gathered, whatever they spell.
            // For example, "123 Main Sherbrooke J1W 2R5 " yields "J1W2R5" with i at 'J', index 20.
            // With fewer than six, result stays null and the index stays -1.
            JCPostalCode result = null;
            bool foundPostalCode = false;
            String foundString = "";
            // The single spaces between lines are what FindCity subtracts when mapping the index
            // back to the second line. With an empty third line the string ends in a space, which
            // the scan skips.
            String wholeAddres = firstLine + " " + secondLine + " " + thirdLine;
            for (int i = (wholeAddres.Length - 1); !foundPostalCode && (i > 0); i--)
            {
                char c = wholeAddres[i];
                if (((c >= 'a') && (c <= 'z'))
                    || ((c >= 'A') && (c <= 'Z'))
                    || ((c >= '0') && (c <= '9')))
                {
                    foundString = foundString.Insert(0, c.ToString());
                    if (foundString.Length >= 6)
                    {
                        while (foundString.Length != 6)
                        {
                            foundString = foundString.Remove(foundString.Length - 1);
                        }

                        // check pour les codes postaux hors canada
                        if (internationalAddress.Country != null)
                        {
                            result = new JCPostalCode(foundString, internationalAddress.Country.Abbreviation);
                        }
                        else
                        {
                            result = new JCPostalCode(foundString, "");
                        }
                        // Recorded only together with a result, so a non-negative index always
                        // goes with a built postal code.
                        postalCodeFirstFoundCharacter = i;
                        foundPostalCode = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps one Division and records where in the searched text it was last found.
        /// FirstFoundCharacter is -1 before any search and after a failed one.
        /// </summary>
        private class DivisionFinder
        {
            private Division division;
            private int firstFoundCharacter;

            public DivisionFinder(Division division)
            {
                this.division = division;
                firstFoundCharacter = -1;
            }

            /// <summary>
            /// Trouve la division dans la string d'entrée.
            /// </summary>
            public Boolean SearchInString(String stringSearched)
            {
                // Tries the French name, then the English name, then the abbreviation, and stops
                // at the first hit. Each try overwrites firstFoundCharacter, so the stored index
                // belongs to the form that matched.
                bool foundADivision = false;
                if (FindName(stringSearched, "fr"))
                {
                    foundADivision = true;
                }
                else if (FindName(stringSearched, "en"))
                {
                    foundADivision = true;
                }
                else if (FindAbbreviation(stringSearched))
                {
                    foundADivision = true;
                }
                return foundADivision;
            }

            public Division Division { get { return division; } }

            public int FirstFoundCharacter { get { return firstFoundCharacter; } }

            private Boolean FindName(String stringSearched, String language)
            {
                String name = "";
                // Any language other than "fr" or "en" falls back to the French name.
                switch (language)
                {
                    case "fr":
                        name = division.Name["fr"];
                        break;
                    case "en":
                        name = division.Name["en"];
                        break;
                    default:
                        name = division.Name["fr"];
                        break;
                }

                bool foundDivision = false;
                // The assignment inside the condition stores the index even when it is -1, which
                // is how a failed try resets the finder.
                if ((firstFoundCharacter = FindExpressionFromEnd(stringSearched, name)) != -1)
                {
                    foundDivision = true;
                }
                return foundDivision;
            }

            private Boolean FindAbbreviation(String stringSearched)
            {
                bool foundDivision = false;
                if ((firstFoundCharacter = FindExpressionFromEnd(stringSearched, division.Abbreviation)) != -1)
                {
                    foundDivision = true;
                }
                return foundDivision;
            }

            /// <summary>
            /// Returns the start of the last occurrence. Moving i back from the end, IndexOf looks
            /// for the expression at or after i, so the first hit is the rightmost one. For
            /// example, "Sherbrooke QC" with "QC": i = 12 finds nothing, i = 11 returns 11. An
            /// empty searched string returns -1, and the match is case-sensitive.
            /// </summary>
            private int FindExpressionFromEnd(String stringSearched, String expression)
            {
                int index = -1;
                for (int i = (stringSearched.Length - 1); (i >= 0) && (index == -1); i--)
                {
                    index = stringSearched.IndexOf(expression, i);
                }
                return index;
            }
        }
    }
}
