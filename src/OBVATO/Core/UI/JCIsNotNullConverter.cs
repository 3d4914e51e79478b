using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts a value to a boolean to indicate whether the value is null or not
    /// </summary>
    public class JCIsNotNullConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Convert is overridden here; reverse conversion depends on the base class.
            return value != null;
        }
    }
}
