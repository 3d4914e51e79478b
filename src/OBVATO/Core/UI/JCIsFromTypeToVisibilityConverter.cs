using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a value to a visibility value depending if the source value object
	/// can be assigned to the given type in parameter.
	/// </summary>
	public class JCIsFromTypeToVisibilityConverter : JCBaseConverter
	{
		#region Constructors

		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCIsFromTypeToVisibilityConverter()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Convert a value to a visibility value depending if the source value object
		/// can be assigned to the given type in parameter.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">The type used to check the value against using the IsAssignableFrom method.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>An object of type <see cref="System.Windows.Visibility"/></returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// IsAssignableFrom accepts the exact type, subclasses and implemented interfaces. A
			// null value is always collapsed, even for a reference type.
			if (parameter != null && parameter is Type && value != null && (parameter as Type).IsAssignableFrom(value.GetType()))
			{
				return Visibility.Visible;
			}
			// A non-Type parameter, such as a type name given as a string, also collapses.
			return Visibility.Collapsed;
		}

		/// <summary>
		/// Converts back from a visibility value to its given value. Always throws a <see cref="T:System.NotImplementedException"/>.
		/// </summary>
		/// <param name="value">Not used.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>Always throws a <see cref="T:System.NotImplementedException"/> </returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
		#endregion

	}
}
