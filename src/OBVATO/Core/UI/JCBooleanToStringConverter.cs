using System;
using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a boolean value to string
	/// </summary>
    public class JCBooleanToStringConverter : JCBaseConverter
    {
		/// <summary>
		/// Flag indicating if the conversion gives an opposite meaning.
		/// </summary>
		private bool opposite;

		#region Constructors
		/// <summary>
		/// Default Ctor.
		/// </summary>
		public JCBooleanToStringConverter()
		{
			opposite = false;
		}

		/// <summary>
		/// Ctor used to state if the conversion gives an opposite meaning.
		/// </summary>
		/// <param name="opposite">Flag indicating if the conversion gives an opposite meaning.</param>
		public JCBooleanToStringConverter(bool opposite = false)
		{
			this.opposite = opposite;
		}
		#endregion

		#region IConverter Implementation
		/// <summary>
		/// Convert a boolean value to string.
		/// </summary>
		/// <param name="value">a boolean value to convert into a string (Yes or No; localized).</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>A string for the boolean value.</returns>
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(opposite && value != null)
			{
				// The inversion happens before the null check so that null stays null. A non-bool
				// value throws an InvalidCastException here.
				value = !(bool) value;
			}

			if (value == null)
			{
				return string.Empty;
			}

			return !(bool)value ? UIStrings.BtnNo: UIStrings.BtnYes;
		}
		#endregion
	}
}
