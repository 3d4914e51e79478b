using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a DateTime value into a numeric date element: Day, Week, Month, or Year.
	/// </summary>
	public class JCDateToDateElementConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCDateToDateElementConverter()
		{
		}
		#endregion  

		#region IValueConverter implementation
		/// <summary>
		/// Convert a DateTime value into a numeric date element: Day, Week, Month, or Year.
		/// </summary>
		/// <param name="value">The DateTime value to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Used to indicate which date element to convert. Accepted values are: WEEK, DAY, MONTH, YEAR.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>an integer</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && value is DateTime && parameter != null)
			{
				string sParam = parameter.ToString();
				DateTime date = (DateTime)value;
				if(!string.IsNullOrEmpty(sParam))
				{
					int convValue = 0;
					switch (sParam)
					{
						case "WEEK":
							// Week numbers use the first four-day week rule with Sunday as the
							// first day, whatever the culture's own settings. Only the calendar
							// comes from the current culture.
							convValue = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Sunday);
							break;
						case "DAY":
							convValue = date.Day;
							break;
						case "MONTH":
							convValue = date.Month;
							break;
						case "YEAR":
							convValue = date.Year;
							break;
						// An unknown parameter, which is case-sensitive, still returns 0 rather
						// than null.
						default:
							break;
					}
					return convValue;
				}
			}
			// Null is returned for a non-DateTime value, a null parameter, or a parameter whose
			// text is empty.
			return null;
		}
		#endregion
	}
}
