/*
 * Maps a bound value to a style: a boxed true yields the "ReminderIcon" style from the shared
 * resource dictionary, any other value, null included, yields null, and converting back throws.
 */
using System;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	public class AccountAgingReportIconConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool && (bool)value)
			{
				return JCCoreResource.Instance.Dictionary["ReminderIcon"] as System.Windows.Style;
			}
			else
			{
				return null;
			}
		}

		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}
	}
}
