using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// This converter will convert a #FF00ADFF hexadecimal string or a RBGA color into a brush.
	/// </summary>
	public class JCColorToBrushConverter : JCBaseConverter
	{
		/// <summary>
		///	Contructor
		/// </summary>
		public JCColorToBrushConverter() : base() {}

		/// <summary>
		///	Convert
		/// </summary>
		/// <returns> Returns the brush</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A non-string value, null or an empty string falls back to the default foreground
			// brush.
			if(value != null && value is string)
			{
				String hexa = value as string;
				if(!String.IsNullOrEmpty(hexa))
				{
					BrushConverter converter = new BrushConverter();
					// The stored colour is in RGBA order, and WPF parses #AARRGGBB, so it is
					// reordered first. BrushConverter throws on text it cannot parse.
					return converter.ConvertFromString(hexa.RGBAtoARGB()) as Brush;
				}
			}

			return JCCoreResource.Instance.Dictionary["DefaultForeground"] as Brush;
		}


		/// <summary>
		///	Convert backs
		/// </summary>
		/// <returns> Nothing</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}
	}
}
