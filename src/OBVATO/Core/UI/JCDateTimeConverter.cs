using System;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;


namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a DateTime value to a formated string and reciprocally.
	/// The DateTime format is define in parameter or in the current context.
	/// </summary>
	public class JCDateTimeConverter : JCBaseConverter
	{
		/// <summary>
		/// Reference to the context for the service to use.
		/// </summary>
		private Context m_Context;

		#region Constructors
		/// <summary>
		/// JCDateTimeConverter Ctor
		/// </summary>
		public JCDateTimeConverter() 
			: this(null)
		{  
		}


		/// <summary>
		/// JCDateTimeConverter Ctor with a context parameter.
		/// </summary>
		/// <param name="context">The context for the service to use. If 'null' the current context is used.</param>
		public JCDateTimeConverter(Context context) 
		{
			m_Context = context;
			// Check if reference to the context is set
			if (m_Context == null)
			{
				// Use the current context
				m_Context = Singleton<Contexts>.Instance.CurrentContext;
			}
		}
		#endregion

		#region IValueConverter implementation
		/// <summary>
		/// Convert a DateTime value into a formated string.
		/// </summary>
		/// <param name="value">The value DateTime produced by the binding source.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">The formatting to use OR the context instance (optional).</param>
		/// <param name="culture">Not used.</param>
		/// <returns>The formated string depending on the format in the context.</returns>
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value != null)
			{
				// Any non-null value that is not a DateTime throws an InvalidCastException here.
				DateTime date = (DateTime)value;
				// Check if the parameter is a context 
				if (parameter is Context)
				{
					return date.ToString((parameter as Context).ApplicationSettings.DateTimeFormat, (parameter as Context).Culture);
				}
				else if (parameter is string)
				{
					return date.ToString(parameter as string, culture);
				}
				else if (m_Context != null)
				{
					return date.ToString(m_Context.ApplicationSettings.DateTimeFormat, m_Context.Culture);
				}
				// This fixed format is the fallback only when neither a parameter context nor a
				// stored context exists.
				return date.ToString("yyyy-MM-dd HH:mm");
			}
			// Null passes through unchanged.
			return value;
		}

		/// <summary>
		/// Convert a string into a DateTime value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">The string format pattern used(optional).</param>
		/// <param name="culture">Not used.</param>
		/// <returns>A DateTime value for the given string.</returns>
		public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is string)
			{
				string sDate = value as string;
				if (!string.IsNullOrEmpty(sDate))
				{
					DateTime date;
					Context context = parameter as Context ?? m_Context;
					// Check if there is a parameter and use it for specific pattern
					if (parameter is string
						&& DateTime.TryParseExact(sDate, parameter as string, culture, DateTimeStyles.None, out date))
					{
						return date;
					}
					// Then the context's format and culture, as Convert writes them, then any
					// text in that culture.
					else if (context != null
						&& DateTime.TryParseExact(sDate, context.ApplicationSettings.DateTimeFormat, context.Culture, DateTimeStyles.None, out date))
					{
						return date;
					}
					else if (DateTime.TryParse(sDate, context != null ? context.Culture : CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
					{
						return date;
					}
				}
			}
			// Text that cannot be parsed, empty text and non-strings all give null.
			return null;
		}
		#endregion
	}
}
