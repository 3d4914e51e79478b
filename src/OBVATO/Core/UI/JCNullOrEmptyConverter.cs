using System;
using System.Collections;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// True when the value is null, an empty text, an empty collection or zero (e.g. a button
	/// enabled while no load is running: IsLoading is 0).
	/// </summary>
	public class JCNullOrEmptyConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return true;
			if (value is string)
				return string.IsNullOrEmpty((string)value);
			if (value is ICollection)
				return ((ICollection)value).Count == 0;
			if (value is IConvertible && value.GetType().IsPrimitive)
				return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) == 0;
			return false;
		}
	}
}
