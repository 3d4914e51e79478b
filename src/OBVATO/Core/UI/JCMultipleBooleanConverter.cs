using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Convert a collection of boolean values to a boolean value depending
	/// on the parameter use to produce the conversion.
	/// if AND: True value if all values are True
	/// if OR: True value if one value is True
	/// if NAND: True value if one value is False
    /// </summary>
    public class JCMultipleBooleanConverter : JCBaseConverter
    {
		#region Constructors
		/// <summary>
		/// Default Ctor.
		/// </summary>
		public JCMultipleBooleanConverter()
            : base()
        {
        }
        #endregion

        #region IMultiValueConverter Members
		/// <summary>
		/// Convert an array of boolean values to a boolean value.
		/// </summary>
		/// <param name="values">The boolean values to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Accepted parameter: "AND", "OR" and "NAND".</param>
		/// <param name="culture">Not used.</param>
		/// <returns>a boolean value.</returns>
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                // A non-bool element counts as false in every mode. An empty array makes AND true
                // and OR false.
                if (parameter.ToString() == "AND"
					&& values.All(x => x is bool && (bool)x))
                {
                    return true;
                }
                else if (parameter.ToString() == "OR"
					&& values.Any(x => x is bool && (bool)x))
                {
                    return true;
                }
                else if (parameter.ToString() == "NAND")
                {
                    // NAND returns true when any element is false or not a bool. An empty array
                    // gives false.
                    return !values.All(x => x is bool && (bool)x);
                }
            }
            // This covers a null parameter, an unknown mode, and an AND or OR test that failed.
            return false;
        }
        #endregion
    }
}
