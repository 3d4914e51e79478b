using System;
using System.Globalization;
using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// True collapses the element, false (or no value) shows it.
	/// </summary>
	public class JCInverseBooleanToVisibilityConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value is bool && (bool)value) ? Visibility.Collapsed : Visibility.Visible;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is Visibility && (Visibility)value == Visibility.Visible);
		}
	}
}
