using System.Globalization;
using System.Text.RegularExpressions;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A text box for a decimal amount (the decimal separator of the current culture).
	/// </summary>
	public class JCDecimalBox : JCNumericBox<decimal>
	{
		static JCDecimalBox()
		{
			UpdateMetadata(typeof(JCDecimalBox), decimal.MinValue, decimal.MaxValue);
		}

		/// <summary>
		/// An optional minus, digits and one decimal separator; partial input ("", "-", "1,") is
		/// accepted while typing.
		/// </summary>
		protected override string ValidationExpression
		{
			get { return @"^-?\d*(" + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator) + @"\d*)?$"; }
		}

		protected override decimal Parse(string stringValue)
		{
			decimal result;
			decimal.TryParse(stringValue, NumberStyles.Number, CultureInfo.CurrentCulture, out result);
			return result;
		}

		protected override decimal? Convert(object value)
		{
			try
			{
				return System.Convert.ToDecimal(value, CultureInfo.CurrentCulture);
			}
			catch (System.Exception)
			{
				// A value that is no number shows nothing.
				return null;
			}
		}
	}
}
