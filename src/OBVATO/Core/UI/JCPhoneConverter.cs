using System;
using System.Text;
using System.Windows.Data;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a Phone number type into a localized String
	/// </summary>
	public class JCPhoneConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCPhoneConverter()
		{
		}
		#endregion  
	
		#region IValueConverter implementation
		/// <summary>
		/// Formats a Phone data type into an Quebec or a Canada format.
		/// </summary>
		/// <param name="value">The value to convert into the Canadian phone number.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Accepted parameters are a Context instance or a format as string.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>The formated string to apply at the application country..</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			StringBuilder sb = new StringBuilder();
			JCPhoneNumber phone = value as JCPhoneNumber;
			// A null or non-phone value gives an empty string.
			if (phone == null)
			{
				return sb.ToString();
			}
			
			// The format is chosen in order: a context passed as the parameter, then the current
			// context, then the phone number's default ToString. The parameter format string in
			// the summary is not used.
			if (parameter is Context)
			{
				sb.Append(phone.ToString((parameter as Context).ApplicationSettings.PhoneNumberFormat));
			}
			else if (Singleton<Contexts>.Instance.CurrentContext != null)
			{
				sb.Append(phone.ToString(Singleton<Contexts>.Instance.CurrentContext.ApplicationSettings.PhoneNumberFormat));
			}
			else
			{
				sb.Append(phone.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>A JCPhoneNumber object the current context indicatif</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			JCPhoneNumber result = null;
			// Non-string input returns null.
			if (value is string)
			{
				Context ctx = Singleton<Contexts>.Instance.CurrentContext;
				if (ctx != null)
				{
					// The regional code of the current context is passed with the text. With no
					// context, an empty string is passed instead.
					result = new JCPhoneNumber((value as string), ctx.ApplicationSettings.DefaultIndicatifRegional);
				}
				else
				{
					result = new JCPhoneNumber((value as string), "");
				}
			}
			return result;
		}
		#endregion
	}
}
