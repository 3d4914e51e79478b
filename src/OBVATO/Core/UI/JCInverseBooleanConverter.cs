using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The opposite of a boolean, both ways (e.g. enabled while not dirty).
	/// </summary>
	public class JCInverseBooleanConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool && (bool)value);
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool && (bool)value);
		}
	}
}
