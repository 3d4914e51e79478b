using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Multiply two or more numeric values depending of types.
	/// </summary>
	public class JCMultiplyConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCMultiplyConverter()
		{
		}
		#endregion

		#region IMultiValueConverter Members
		/// <summary>
		/// Multiply two or more numeric values depending of types.
		/// </summary>
		/// <param name="values">The numeric values to multiply. Only double values are used.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>Return the multiplied values as a double. Values that are not double 
		/// are ignored; with no double value the method returns 1.</returns>
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double result = 1;
			for (int i = 0; i < values.Length; i++)
			{
				// Only boxed doubles count, so int or float values are skipped silently. With no
				// doubles the result is 1.
				if(values[i] is double)
				{
					result *= (double)values[i];
				}
			}
			return result;
		}
		#endregion
	}
}
