using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Concatenante a collection of strings using a specific parameter as separator.
	/// </summary>
	public class JCStringJoinConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCStringJoinConverter()
		{
		}
		#endregion

		#region IMultiValueConverter Members
		/// <summary>
		/// Concatenante a collection of strings into one string with a specific parameter as separator.
		/// </summary>
		/// <param name="value">The collection of strings to concatenate.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">An optional parameter string to use as separator.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>A string object concatenating the collection of strings.</returns>
		public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			string result = string.Empty;
			// Only reference-type sequences match IEnumerable<object>, so a List<int> falls
			// through to an empty string.
			if (value is IEnumerable<object>)
			{
				// With a separator, null items and items whose text is empty are dropped before
				// joining.
				if (parameter != null)
				{
					result = String.Join(parameter.ToString(), (value as IEnumerable<object>).Where(x => x != null && !string.IsNullOrEmpty(x.ToString())).ToArray());
				}
				else
				{
					// Without a separator only the first item is shown. An empty sequence throws
					// an InvalidOperationException from First, and a null first item throws a
					// NullReferenceException.
					result = (value as IEnumerable<object>).First().ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Concatenante an array of string values into one string with a specific parameter as separator.
		/// </summary>
		/// <param name="values">The array of strings to concatenate.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">The parameter string to use as separator.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>A string object concatenating the array of strings.</returns>
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter != null && values.Length > 0)
			{
				// Null and empty-text items are skipped, so no doubled separators appear.
				return String.Join(parameter.ToString(), values.Where(x => x != null && !string.IsNullOrEmpty(x.ToString())).ToArray());
			}
			return string.Empty;
		}
		#endregion
	}
}
