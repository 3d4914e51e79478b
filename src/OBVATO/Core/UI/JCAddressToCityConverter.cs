using System;
using System.Globalization;
using System.Linq;

using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert an Address business object to a string emiting the city name.
	/// </summary>
	public class JCAddressToCityConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCAddressToCityConverter()
		{
		}
		#endregion  

		#region IValueConverter implementation
		/// <summary>
		/// Cpnvert an Address or an Address Collection
		/// </summary>
		/// <param name="value">The address or address collection value to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>an object</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is NorthAmericanAddress)
			{
				return (value as NorthAmericanAddress).City;
			}
			else if (value is AddressCollection)
			{
                // Only the first address in collection order whose End is unset or later than the
                // current time is used, so an ended address is skipped even when it comes first.
                // The cutoff uses DateTime.Now, not DateTime.Today, so an address ending later
                // today still counts as current.
                NorthAmericanAddress currAddress = (value as AddressCollection).FirstOrDefault(x => (!x.End.HasValue || x.End.Value > DateTime.Now)) as NorthAmericanAddress;
                if (currAddress != null)
                {
                    return currAddress.City;
                }
			}
			// Also returned for null, for other types, and for a collection with no current
			// NorthAmericanAddress.
			return string.Empty;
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
			throw new NotImplementedException();
		}
		#endregion
	}
}
