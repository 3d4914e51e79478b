using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Puts a text on one line: line breaks and tabs become single spaces, so a multi-line
	/// description fits a grid cell.
	/// </summary>
	public class JCFlattenStringConverter : JCBaseConverter
	{
		private static readonly Regex s_LineBreaks = new Regex(@"\s*[\r\n\t]+\s*");

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;
			return s_LineBreaks.Replace(value.ToString(), " ").Trim();
		}
	}
}
