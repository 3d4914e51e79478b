using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Convert a collection of boolean values to a visibility value.
    /// </summary>
    public class JCMultipleBooleanToVisibilityConverter : JCBaseConverter
    {
		#region Constructors
		/// <summary>
		/// Default Ctor.
		/// </summary>
		public JCMultipleBooleanToVisibilityConverter()
        {
        }
        #endregion

        #region IMultiValueConverter Members
        /// <summary>
        /// Convert a collection of boolean values to a visibility value depending on the
        /// parameter used:
		/// if AND: Visible if all values are True
		/// if OR: Visible value if at least one value is True
		/// if NAND: Visible if one value is False
        /// </summary>
        /// <param name="values">The boolean values to use.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">The boolean domain method to apply: "AND", "OR", "NAND".</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The visibility value for the given parameter resolution.</returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                if (parameter.ToString() == "AND")
                {
                    // A non-bool element counts as false. An empty array gives Visible for AND and
                    // Collapsed for OR.
                    return values.All(x => x is bool && (bool)x) ? Visibility.Visible : Visibility.Collapsed;
                }
                else if (parameter.ToString() == "OR")
                {
                    return values.Any(x => x is bool && (bool)x) ? Visibility.Visible : Visibility.Collapsed;
                }
                else if (parameter.ToString() == "NAND")
                {
                    // NAND is visible when any element is false or not a bool. An empty array
                    // gives Collapsed.
                    return values.All(x => x is bool && (bool)x) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            // A null or unrecognized parameter hides the target.
            return Visibility.Collapsed;
        }
        #endregion  
    }
}
