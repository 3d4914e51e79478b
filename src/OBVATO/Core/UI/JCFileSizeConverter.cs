using System;
using System.Globalization;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a numeric value to file data size string.
	/// </summary>
	public class JCFileSizeConverter : JCBaseConverter
	{
		#region Constructors

		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCFileSizeConverter()
		{
		}
		#endregion  

		#region IValueConverter implementation
		/// <summary>
		/// Convert an Integer value into a Data size string.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>An object holding the data size as string. Empty string by default or if parameters are missing.</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				long size = 0;
				// A boxed long is used directly. Int and other types go through their text form,
				// so any integral text parses, while "1.5" gives an empty string.
				if(value is long)
				{
					size = (long)value;
				}
				else if(!long.TryParse(value.ToString(), out size))
				{
					return string.Empty;
				}
				// Thresholds are powers of 1024. For example, 1536 gives "1.50" with the kilobyte
				// unit, and 1048576 gives "1.00" with the megabyte unit.
				if (size >= 1024 * 1024)
				{
					return ((size / (float)(1024 * 1024)).ToString("N2") + " " + UIStrings.Txt_Megabytes);
				}
				else if (size >= 1024)
				{
					return ((size / 1024f).ToString("N2") + " " + UIStrings.Txt_Kilobytes);
				}
				else
				{
					// Negative sizes fall through to this branch and show as plain bytes.
					return (size.ToString() + " " + UIStrings.Txt_Bytes);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Not Implemented
		/// </summary>
		/// <param name="value">Not used.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>Not Implemented!</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
