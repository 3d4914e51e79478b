using System;
using System.Globalization;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Converter of a string value following the format given in the parameter.
	/// </summary>
	public class JCStringFormatConverter : JCBaseConverter
	{
		#region Constructors

		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCStringFormatConverter()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Converts a value into a string using a format string.
		/// </summary>
		/// <param name="value">Value to convert</param>
		/// <param name="targetType">Not implemented</param>
		/// <param name="parameter">The format string to use</param>
		/// <param name="culture">Not implemented</param>
		/// <returns>A string object transforming the given value issing the format.</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter != null && value != null)
			{
				// The parameter is a composite format with the value as {0}. A malformed format
				// throws a FormatException.
				return String.Format(parameter.ToString(), value);
			}
			return String.Empty;
		}
		
		/// <summary>
		/// Converts an object into a string using a format string.
		/// </summary>
		/// <param name="values">Value to convert as an array of objects</param>
		/// <param name="targetType">Not implemented</param>
		/// <param name="parameter">The format string to use</param>
		/// <param name="culture">Not implemented</param>
		/// <returns>A string object transforming the given value issing the format.</returns>
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter != null && values.Length != 0)
			{
				// The array is passed as the params argument list, so {0}, {1} and so on map to
				// the bound values in order.
				return String.Format(parameter.ToString(), values);
			}
			return String.Empty;

		}
		#endregion
	}
}
