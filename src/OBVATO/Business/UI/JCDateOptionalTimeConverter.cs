using System;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Shows a date in the context's date format, with its time (the context's date and time
	/// format) only when it has one, i.e. when it is not midnight: the dates of the share
	/// transactions and categories, mostly entered without a time.
	/// </summary>
	public class JCDateOptionalTimeConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is DateTime))
				return value;

			DateTime date = (DateTime)value;
			Context context = parameter as Context ?? Singleton<Contexts>.Instance.CurrentContext;
			bool hasTime = date.TimeOfDay != TimeSpan.Zero;
			if (context == null)
				return date.ToString(hasTime ? "yyyy-MM-dd HH:mm" : "yyyy-MM-dd");
			return date.ToString(hasTime ? context.ApplicationSettings.DateTimeFormat : context.ApplicationSettings.DateFormat, context.Culture);
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			DateTime date;
			if (!string.IsNullOrEmpty(text) && DateTime.TryParse(text, culture, DateTimeStyles.None, out date))
				return date;
			return null;
		}
	}
}
