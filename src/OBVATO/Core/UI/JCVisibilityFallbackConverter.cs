using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Turns the bound visibility value (a Visibility, a boolean or a visibility name) into a
	/// Visibility; anything else gives the binding's fallback value.
	/// </summary>
	public class JCVisibilityFallbackConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Visibility)
				return value;
			if (value is bool)
				return (bool)value ? Visibility.Visible : Visibility.Collapsed;
			Visibility visibility;
			if (value is string && Enum.TryParse((string)value, true, out visibility))
				return visibility;
			return DependencyProperty.UnsetValue;
		}
	}
}
