using System.Globalization;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A text box for a whole number.
	/// </summary>
	public class JCIntegerBox : JCNumericBox<int>
	{
		static JCIntegerBox()
		{
			UpdateMetadata(typeof(JCIntegerBox), int.MinValue, int.MaxValue);
		}

		/// <summary>
		/// An optional minus and digits; "" and "-" are accepted while typing.
		/// </summary>
		protected override string ValidationExpression
		{
			get { return @"^-?\d*$"; }
		}

		protected override int Parse(string stringValue)
		{
			long result;
			long.TryParse(stringValue, NumberStyles.Integer, CultureInfo.CurrentCulture, out result);
			// Too many digits give the nearest limit, not an overflow.
			if (result > int.MaxValue)
				return int.MaxValue;
			if (result < int.MinValue)
				return int.MinValue;
			return (int)result;
		}

		protected override int? Convert(object value)
		{
			try
			{
				return System.Convert.ToInt32(value, CultureInfo.CurrentCulture);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}
}
