using System;
using System.Globalization;
using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Converter multiplying several doubles and a gridlength to grid length as a result.
	/// </summary>
	public class JCMultiplyGridLengthConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCMultiplyGridLengthConverter()
		{
		}
		#endregion

		#region IMultiValueConverter Members
		/// <summary>
		/// Multiply the given doubles and grid length into a grid length.
		/// </summary>
		/// <param name="values">The values to multiply.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>a GridLength value</returns>
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double result = 1;
			GridUnitType unit = GridUnitType.Pixel;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] is double)
				{
					result *= (double)values[i];
				}
				else if (values[i] is GridLength)
				{
					result *= ((GridLength)values[i]).Value;
					// The unit of the last GridLength wins, and its Value is multiplied in
					// whatever its unit is.
					unit = ((GridLength)values[i]).GridUnitType;
					// An Auto length with a product below 1 becomes Pixel so that the numeric
					// result is kept. The later GridLength constructor throws for negative, NaN or
					// infinite results.
					if (result < 1 && unit == GridUnitType.Auto)
					{
						unit = GridUnitType.Pixel;
					}
				}
			}
			return new GridLength(result, unit);
		}
		#endregion
	}
}
