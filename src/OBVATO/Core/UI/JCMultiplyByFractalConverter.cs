using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	public class JCMultiplyByFractalConverter : JCBaseConverter
	{
		public JCMultiplyByFractalConverter()
		{
		}

		#region IMultiValueConverter Members
		/// <summary>
		/// Convert an Integer value by dividing it by another Integer and multiplying the result with a Double.
		/// Values are passed as an array of the type [long value, long divider][] and the value to multiply with is 
		/// passed as a ConverterParameter, as a Double. 
		/// </summary>
		/// <param name="values">The values to convert (long value, long divider).</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">The Double value to multiply with (by default returns 0).</param>
		/// <param name="culture">Not used.</param>
		/// <returns>a double</returns>
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter != null)
			{
				double multiplier;
				// The parameter is parsed from its text form, so "2.5" and 2.5 both work, parsed
				// with the current culture. Any other number of values returns 0.0.
				if (values.Length == 2 && double.TryParse(parameter.ToString(), out multiplier))
				{
					// Both bound values must be boxed longs, since an int or a double in either
					// slot throws an InvalidCastException here.
					long value = (long)values[0];
					long divider = (long)values[1];
					// A zero or negative divider returns 0.0 instead of dividing. For example,
					// value 3, divider 4 and multiplier 100 give 75.0.
					if (divider > 0)
					{
						return (value * multiplier) / divider;
					}
				}
			}
			return 0.0;
		}
		#endregion
	}
}
