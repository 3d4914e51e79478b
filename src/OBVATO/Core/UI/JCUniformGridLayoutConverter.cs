using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a integer value to a row or column count for JCUniformGrid Items Count.
	/// </summary>
	public class JCUniformGridLayoutConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCUniformGridLayoutConverter()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Convert a integer value to a row or column count for JCUniformGrid Items Count.
		/// </summary>
		/// <param name="value">The items count to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Accepted parameter: "Rows" and "Columns".</param>
		/// <param name="culture">Not used.</param>
		/// <returns>An integer object holding the converted value.</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int result = 1;

			// A count of zero and non-int values keep 1, so the grid never gets zero rows or
			// columns.
			if (value != null && value is int && (int)value != 0)
			{
				int items = (int)value;
				// The cast throws an InvalidCastException if the parameter is a non-string object.
				if (String.Equals((string)parameter, "Rows", StringComparison.OrdinalIgnoreCase))
				{
					// Rows round the square root to the nearest whole number, while columns round
					// it up, so rows times columns covers the items. For example, 5 items give 2
					// rows and 3 columns, and 9 items give 3 and 3.
					result = (int)(Math.Sqrt(items) + 0.5);
				}
				if (String.Equals((string)parameter, "Columns", StringComparison.OrdinalIgnoreCase))
				{
					// The 0.9999 offset rounds up without turning an exact square into one extra
					// column.
					result = (int)(Math.Sqrt(items) + 0.9999);
				}
			}

			return result;
		}

		/// <summary>
		/// Not implemented
		/// </summary>
		/// <param name="value">Not used.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>Always throws a <see cref="T:System.NotImplementedException"/> </returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}
		#endregion
	}
}
