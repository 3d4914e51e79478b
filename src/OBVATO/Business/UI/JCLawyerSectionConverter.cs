/*
 * Turns an integer bound value into a lawyer section name by asking
 * BTActor.GetExistingLawyerSectionName for that number. Any value that is not an int, including
 * null, is shown as an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class JCLawyerSectionConverter : JCBaseConverter
    {
        public JCLawyerSectionConverter()
        { }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                return BTActor.GetExistingLawyerSectionName((int)value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Any binding that writes back through this converter throws here, so it suits one-way
        /// bindings only.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
