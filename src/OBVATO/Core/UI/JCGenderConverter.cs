/*
 * Converts a Gender to a one-letter code and back: Male gives "M", any other Gender gives "F", and
 * a value that is not a Gender gives an empty string.
 */
using System;
using System.Globalization;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts a Gender value to a string
    /// </summary>
    public class JCGenderConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Gender)
            {
                return (Gender)value == Gender.Male ? "M" : "F";
            }
            return string.Empty;
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a value equal to the string "F" gives Female; anything else, including "M", "f"
            // or an empty string, gives Male.
            return value.Equals("F") ? Gender.Female : Gender.Male;
        }
    }
}
