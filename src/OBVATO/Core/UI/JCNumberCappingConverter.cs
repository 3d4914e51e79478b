using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Converter capping a max number to the max +. Only in positive way.
	/// </summary>
	public class JCNumberCappingConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCNumberCappingConverter()
		{
		}
		#endregion  

		#region IValueConverter implementation
		/// <summary>
		/// Convert an int value to a string value, starting with '+' if the value is over the
		/// max number defined in the parameter.
		/// </summary>
		/// <param name="value">The value to convert. Must be an int.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Must be an int, maximum number for the value to be converted.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>a string</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int && parameter != null)
			{
				int max = 0;
				// A parameter that is not an integer gives an empty string, as does a value that
				// is not a boxed int.
				if(int.TryParse(parameter.ToString(), out max))
				{
					int count = (int)value;
					string result = string.Empty;
					// Values above the cap show the cap with a leading plus. For example, count
					// 150 with cap 99 gives "+99", and 42 gives "42".
					if (count > max)
					{
						result = "+";
					}
					result += Math.Min(count, max).ToString();

					return result;
				}
			}
			return string.Empty;
		}
		#endregion
	}
}
