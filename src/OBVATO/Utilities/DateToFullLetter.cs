/*
 * Spells out a date in words: the day through an ordinal pattern, the month name, and the year as
 * words from NumberToFullLetter, combined through UtilStrings format patterns. In French, day 1
 * has its own pattern and every other day shares one, and a month starting with a vowel selects an
 * alternate month-year pattern. Other languages pick first, second, third or normal patterns from
 * the last digit, with 11 to 13 using the normal one. JourIeme returns only the ordinal day.
 */
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Resource;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace OBVATO.Utilities
{
    public static class DateToFullLetter
    {
        #region Functions

        /// <summary>
        /// Runs Convert(date) inside an OverrideCurrentUICulture scope for the given culture, which
        /// is disposed once the text is returned.
        /// </summary>
        public static string Convert( DateTime date, CultureInfo currentCulture )
        {
            using ( new OverrideCurrentUICulture( currentCulture ) )
            {
                return Convert( date );
            }
        }

        public static string Convert( DateTime date )
        {
            string sDay = "";
            int iDay = date.Day;
            // The month name comes from the "MMMM" format in the current culture.
            string month = date.ToString( "MMMM" );
            string year = NumberToFullLetter.Convert( date.Year );

            string txtConstructor = UtilStrings.TxtLongDateMonthYear;

            // The language test reads CurrentCulture. Outside French, days 1, 21 and 31 use the
            // first-day pattern, 2 and 22 the second, 3 and 23 the third, and every other day,
            // including 11, 12 and 13, the normal pattern.
            if ( CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr" )
            {
                if ( date.Day == 1 )
                    sDay = UtilStrings.TxtLongDateFirstDay;
                else
                    sDay = UtilStrings.TxtLongDateNormalDay;

                // Strips diacritics from the month's first letter and compares it with aeiouy,
                // ignoring case; e.g. "avril" and "août" both select the alternate pattern.
                if ( "aeiouy".IndexOf( month.Substring( 0, 1 ).RemoveDiatrics(), StringComparison.OrdinalIgnoreCase ) >= 0 )
                    txtConstructor = UtilStrings.TxtLongDateMonthYearAbr;
            }
            else if ( date.Day == 1 || date.Day == 21 || date.Day == 31 )
                sDay = UtilStrings.TxtLongDateFirstDay;
            else if ( date.Day == 2 || date.Day == 22 )
                sDay = UtilStrings.TxtLongDateSecondDay;
            else if ( date.Day == 3 || date.Day == 23 )
                sDay = UtilStrings.TxtLongDateThirdDay;
            else
                sDay = UtilStrings.TxtLongDateNormalDay;

            // The day pattern gets the day number as {0}; the month-year pattern gets the month as
            // {0} and the year in words as {1}.
            sDay = string.Format( sDay, iDay ) + " " + string.Format( txtConstructor, month, year );

            return sDay;
        }

        public static string JourIeme(DateTime date)
        {
            string sDay = "";
            int iDay = date.Day;

            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr")
            {
                if (date.Day == 1)
                    sDay = UtilStrings.TxtLongDateFirstDay;
                else
                    sDay = UtilStrings.TxtLongDateNormalDay;
            }
            else if (date.Day == 1 || date.Day == 21 || date.Day == 31)
                sDay = UtilStrings.TxtLongDateFirstDay;
            else if (date.Day == 2 || date.Day == 22)
                sDay = UtilStrings.TxtLongDateSecondDay;
            else if (date.Day == 3 || date.Day == 23)
                sDay = UtilStrings.TxtLongDateThirdDay;
            else
                sDay = UtilStrings.TxtLongDateNormalDay;

            // The literal words "day" and "jour" are removed from the chosen pattern before
            // formatting, so only the number and whatever else the pattern holds remain.
            sDay = sDay.Replace("day", "").Replace("jour", "").Trim();
            
            sDay = String.Format(sDay, iDay);
            

            return sDay;
        }

        #endregion
    }
}
