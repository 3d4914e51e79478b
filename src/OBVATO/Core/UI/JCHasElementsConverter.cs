using System;
using System.Windows.Data;
using System.Collections;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Converter to determine whether or not a collection contains at least one element
	/// </summary>
	public class JCHasElementsConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// JCHasElementsConverter Ctor
		/// </summary>
		public JCHasElementsConverter()
		{
		}
		#endregion

		#region IValueConverter implementation
		/// <summary>
		/// Determines if a collection contains at least one element
		/// Intended for Visibility conversions ; displays a control depending on whether ther is something to
		/// display or not
		/// </summary>
		/// <param name="value">The collection</param>
		/// <param name="targetType">Not used</param>
		/// <param name="parameter">Not used</param>
		/// <param name="culture">Not used.</param>
		/// <returns>A boolean : true if there is at least one element, else false</returns>
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var collection = value as IEnumerable;

			// Only the first element is fetched, so a lazy sequence is not fully run. The
			// enumerator is not disposed here.
			return collection != null ? collection.GetEnumerator().MoveNext() : false;
		}
		#endregion
	}
}
