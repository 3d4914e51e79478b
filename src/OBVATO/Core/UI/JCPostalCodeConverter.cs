using System;
using System.Text;
using System.Windows.Data;

using OBVATO.Core.Types;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a Postal Code type to a localized String
	/// </summary>
    public class JCPostalCodeConverter : JCBaseConverter
    {

		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCPostalCodeConverter()
		{
		}
		#endregion  
	
		#region IValueConverter implementation
		/// <summary>
		/// Formats a PostalCode data type into a string.
		/// </summary>
		/// <param name="value">The postal code value to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>The formated postal code string.</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			StringBuilder sb = new StringBuilder();
			JCPostalCode postalCode = value as JCPostalCode;
			if (postalCode == null)
			{
				// A non-postal-code value or null gives an empty string.
				return sb.ToString();
			}

			// The displayed text is entirely the postal code's own ToString result.
			sb.Append(postalCode.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Not implemented
		/// </summary>
		/// <param name="value">Not used.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>Always throws a <see cref="T:System.NotImplementedException"/> </returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
