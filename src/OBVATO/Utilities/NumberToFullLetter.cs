/*
 * Spells an int out in words, in English or French. Convert uses English when the current UI
 * culture name starts with "en" and French otherwise. ConvertFr splits the value into three-digit
 * groups from milliards down and spells each group's hundreds, tens and units with the French
 * rules for plurals, hyphens, "et" and the 70s and 90s. ConvertEn recurses on millions, thousands
 * and hundreds and spells the last two digits from lookup tables.
 */
using System;

namespace OBVATO.Utilities
{
    public static class NumberToFullLetter
    {
        public static string Convert(int chiffre)
        {
            if (System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("en"))
                return ConvertEn(chiffre);
            return ConvertFr(chiffre);
        }
        /// <summary>
        /// Walks the magnitude in groups for i = 10^9, 10^6, 10^3 and 1. Each word is appended with
        /// a trailing space that is trimmed at the end. For 1980, the thousands group gives "mille"
        /// and the group 980 gives "neuf cent quatre-vingts".
        /// </summary>
        public static string ConvertFr(int chiffre)
        {
            int quotien, reste, a, u, restant;
            // Set when the tens digit is 1, 7 or 9, telling the units switch to use the teen forms
            // onze to dix-neuf. It is reset after every group.
            bool et = false;
            string outputString = "";

            if (chiffre < 0) outputString += "moins ";

            restant = chiffre < 0 ? -chiffre : chiffre;
            for (int i = 1000000000; i >= 1; i /= 1000)
            {
                quotien = restant / i;
                if (quotien != 0)
                {
                    // For a group of 347: a = 3, reste = 4, u = 7.
                    a = quotien / 100;
                    reste = (quotien - (a * 100)) / 10;
                    u = quotien - a * 100 - reste * 10;
                    // A lone hundred is "cent" without "un". The plural s is added only when tens
                    // and units are both zero: 300 is "trois cents" but 310 is "trois cent dix".
                    switch (a)
                    {
                        case 1: outputString += "cent "; break;
                        case 2: if (reste == 0 && u == 0)
                                outputString += "deux cents ";
                            else
                                outputString += "deux cent "; break;
                        case 3: if (reste == 0 && u == 0)
                                outputString += "trois cents ";
                            else
                                outputString += "trois cent "; break;
                        case 4: if (reste == 0 && u == 0)
                                outputString += "quatre cents ";
                            else
                                outputString += "quatre cent "; break;
                        case 5: if (reste == 0 && u == 0)
                                outputString += "cinq cents ";
                            else
                                outputString += "cinq cent "; break;
                        case 6: if (reste == 0 && u == 0)
                                outputString += "six cents ";
                            else
                                outputString += "six cent "; break;
                        case 7: if (reste == 0 && u == 0)
                                outputString += "sept cents ";
                            else
                                outputString += "sept cent "; break;
                        case 8: if (reste == 0 && u == 0)
                                outputString += "huit cents ";
                            else
                                outputString += "huit cent "; break;
                        case 9: if (reste == 0 && u == 0)
                                outputString += "neuf cents ";
                            else
                                outputString += "neuf cent "; break;
                        case 0: break;
                    }

                    // The 70s and 90s are built as 60 or 80 plus a teen, so digits 7 and 9 write
                    // the base word and set et, as 1 does.
                    switch (reste)
                    {
                        case 1:
                            et = true;
                            break;
                        case 2: outputString += "vingt "; break;
                        case 3: outputString += "trente "; break;
                        case 4: outputString += "quarante "; break;
                        case 5: outputString += "cinquante "; break;
                        case 6: outputString += "soixante "; break;
                        case 7: et = true; outputString += "soixante "; break;
                        case 8:
                            // "quatre-vingts" when nothing follows in the number or a million or
                            // milliard follows, but "quatre-vingt mille".
                            if (u == 0 && i != 1000)
                                outputString += "quatre-vingts ";
                            else
                                outputString += "quatre-vingt ";
                            break;
                        case 9: et = true; outputString += "quatre-vingt "; break;
                        case 0: break;
                    }
                    // Joins tens to a units digit of 2 or more with a hyphen, as in vingt-deux or
                    // soixante-douze. A units digit of 1 is joined in its own case.
                    if (reste >= 2 && u >= 2)
                        outputString = outputString.TrimEnd() + "-";
                    switch (u)
                    {
                        // With et and no units the value is 10, 70 or 90: "dix" alone, or
                        // hyphenated onto the base as soixante-dix and quatre-vingt-dix.
                        case 0: if (et)
                            {
                                if (reste > 1)
                                {
                                    outputString = outputString.TrimEnd() + "-dix ";
                                }
                                else
                                    outputString += "dix ";
                            }
                            break;
                        // With et this gives 11, "soixante et onze" for 71 and "quatre-vingt-onze"
                        // for 91. Without et, 21 to 61 get "et un" and 81 gets "quatre-vingt-un".
                        // "un" is dropped only for a thousands group with no hundreds, so 1000 is
                        // "mille" while 21000 is "vingt et un mille".
                        case 1: if (et)
                            {
                                if (reste == 7) outputString += "et ";
                                else if (reste == 9)
                                    outputString = outputString.TrimEnd() + "-";
                                outputString += "onze ";

                            }
                            else
                            {
                                bool un = true;
                                if (i == 1000 && a == 0) un = false;
                                if (reste >= 2 && reste <= 6) { outputString += "et "; un = true; }
                                else if (reste == 8)
                                {
                                    outputString = outputString.TrimEnd() + "-";
                                    un = true;
                                }
                                if (un)
                                    outputString += "un ";
                            }
                            break;
                        case 2: if (et)
                                outputString += "douze ";
                            else
                                outputString += "deux ";
                            break;
                        case 3: if (et)
                                outputString += "treize ";
                            else
                                outputString += "trois ";
                            break;
                        case 4: if (et)
                                outputString += "quatorze ";
                            else
                                outputString += "quatre ";
                            break;
                        case 5: if (et)
                                outputString += "quinze ";
                            else
                                outputString += "cinq ";
                            break;
                        case 6: if (et)
                                outputString += "seize ";
                            else
                                outputString += "six ";
                            break;
                        case 7: if (et)
                                outputString += "dix-sept ";
                            else
                                outputString += "sept ";
                            break;
                        case 8: if (et)
                                outputString += "dix-huit ";
                            else
                                outputString += "huit ";
                            break;
                        case 9: if (et)
                                outputString += "dix-neuf ";
                            else
                                outputString += "neuf ";
                            break;
                    }
                    // Million and milliard take an s when the group exceeds 1; mille never does.
                    switch (i)
                    {
                        case 1000000:
                            if (quotien > 1)
                                outputString += "millions ";
                            else
                                outputString += "million ";
                            break;
                        case 1000:
                            outputString += "mille ";
                            break;
                        case 1000000000:
                            if (quotien > 1)
                                outputString += "milliards ";
                            else
                                outputString += "milliard ";
                            break;
                    }
                }
                // Removes the group just spelled so the next, smaller divisor sees only the
                // remaining digits.
                restant -= (quotien * i);
                et = false;
            }
            // Only zero leaves the output empty, because any nonzero group or a minus sign writes
            // at least one word.
            if (outputString.Length == 0)
                outputString += "zero";
            return outputString.TrimEnd();
        }

        /// <summary>
        /// The millions, thousands and hundreds counts are each spelled by a nested call and
        /// followed by their scale word, then the last two digits come from the tables. "and"
        /// precedes them whenever a larger part was written, so 1005 is "one thousand and five".
        /// Counts above 999 million stay in the millions part, so 2000000000 is "two thousand
        /// million".
        /// </summary>
        public static string ConvertEn(int number)
        {
            if (number == 0)
                return "zero";
            else if (number < 0)
                return "minus " + ConvertEn(System.Math.Abs(number));
            string words = "";

            if ((number / 1000000) > 0)
            {
                words += ConvertEn(number / 1000000).TrimEnd() + " million ";
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                words += ConvertEn(number / 1000).TrimEnd() + " thousand ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += ConvertEn(number / 100).TrimEnd() + " hundred ";
                number %= 100;
            }
            if (number > 0)
            {
                if (words != "")
                    words += "and ";
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                // Below 20 a single word covers the value. Otherwise the tens word gets a
                // hyphenated unit when one is nonzero: 47 gives forty-seven and 40 gives forty.
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }
            // Strips the space left after a scale word when nothing follows, so 2000 is "two
            // thousand".
            return words.TrimEnd();
        }
    }
}
