using System;
using System.Linq;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Converter used to compute the height of a text box knowing the text it contains.
	/// The height is based on the number of text lines + 1 extra line
	/// </summary>
    public class JCTextToTextBoxLineHeightConverter : JCBaseConverter
    {
		/// <summary>
		/// The default number of lines
		/// </summary>
		private const int DEFAULT_MINLINES = 1;

		#region Constructors
		/// <summary>
		/// JCTextToTextBoxLineHeightConverter Ctor
		/// </summary>
        public JCTextToTextBoxLineHeightConverter()
        {
        }
		#endregion
				
		#region IValueConverter implementation
		/// <summary>
		/// Converts a text string into a double value representing the specific TextBox line height.
		/// </summary>
		/// <param name="value">The text value to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">A parameter holding the nulber of lines extra. Its must be an interger. </param>
		/// <param name="culture">Not used.</param>
		/// <returns>an object</returns>
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The number of lines extra
			int minLines = DEFAULT_MINLINES;
			// Check for a parameter
			if (parameter != null && parameter is int)
			{
				// Only a boxed int is accepted, so a XAML string parameter such as "2" is ignored
				// and the default of one extra line stays.
				minLines = (int)parameter;
			}
			// Check if there is a value
			if (value != null)
			{
				string content = value.ToString();
				// Check for the empty case
				if (string.IsNullOrEmpty(content))
				{
					// Empty text counts as one line plus the extra lines, the same result as null
					// input.
					return minLines + 1;
				}
				// Return the line count + extra
				return (content.Split(new string[] { Environment.NewLine }, System.StringSplitOptions.None).Count() + minLines);
			}
			return minLines + 1;
		}
		#endregion
	}
}
