using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Converter of predefined value to a specific Icon style
	/// </summary>
	public class JCIconConverter : JCBaseConverter
	{
		#region Constructors

		/// <summary>
		/// Constructs a JCIconConverter 
		/// </summary>
		public JCIconConverter()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Converts an enumeration value into an icon style.
		/// </summary>
		/// <param name="value">Enumeration value to convert.</param>
		/// <param name="targetType">Not implemented</param>
		/// <param name="parameter">Not implemented</param>
		/// <param name="culture">Not implemented</param>
		/// <returns>an icon style object are null</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only ActorType values map to a style. Other enums, other ActorType members and
			// non-enums give null.
			if (value is Enum)
			{
				if(value is ActorType)
				{
					switch ((ActorType)value)
					{
						case ActorType.Physical:
							// The cast with 'as' yields null if the resource exists but is not a
							// Style.
							return Singleton<JCCoreResource>.Instance.Dictionary["PersonIcon"] as Style;
						case ActorType.Moral:
							return Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Not implemented
		/// </summary>
		/// <param name="value">Not implemented.</param>
		/// <param name="targetType">Not implemented</param>
		/// <param name="parameter">Not implemented</param>
		/// <param name="culture">Not implemented.</param>
		/// <returns> not implemented</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}
		#endregion

	}
}
