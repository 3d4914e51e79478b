using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a boolean value to a double value.
	/// </summary>
	public class JCBooleanToDoubleConverter : JCBaseConverter
	{
		#region Constructors

		/// <summary>
		/// Constructs a JCBooleanToDoubleConverter 
		/// </summary>
		public JCBooleanToDoubleConverter()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Converts a boolean value into double ( 0.0 for false and 1.0 for true;
		/// </summary>
		/// <param name="value">Boolean value to convert</param>
		/// <param name="targetType">Not implemented</param>
		/// <param name="parameter">Not implemented</param>
		/// <param name="culture">Not implemented</param>
		/// <returns>a double value 0 or 1</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null or a non-bool throws here: a NullReferenceException for null, an
			// InvalidCastException otherwise. Callers must bind a bool.
			return (bool)value ? 1.0 : 0.0;
		}
		#endregion

	}
}
