using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts a value to a boolean using an object parameter
    /// </summary>
    public class JCRadionButtonConverter : JCBaseConverter
    {
        public static bool TrueParam = true;
        public static bool FalseParam = false;

        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The result is true only for the radio button whose parameter equals the value.
            return object.Equals(value, parameter);
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking a button must not write back, or every deselected button would overwrite
            // the value chosen by the checked one.
            if (value.Equals(true) == false)
            {
                return Binding.DoNothing;
            }

            return parameter;
        }
    } // JCRadionButtonConverter
}
