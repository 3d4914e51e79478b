using System;
using System.Globalization;
using System.Windows;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// True shows the element, false (or no value) collapses it.
	/// </summary>
	public class JCBooleanToVisibilityConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value is bool && (bool)value) ? Visibility.Visible : Visibility.Collapsed;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is Visibility && (Visibility)value == Visibility.Visible;
		}
	}
}
