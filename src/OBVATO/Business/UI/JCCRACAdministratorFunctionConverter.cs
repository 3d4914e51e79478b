using System;
using System.Globalization;

using System.Windows;

using OBVATO.Core.UI;

using OBVATO.SYRANOR;
using OBVATO.Utilities.Extensions;



namespace OBVATO.Business.UI
{
	/// <summary>
	///	This converter will convert a SYRANORAdministrateurFunction {int} to string.  Used in the syranor dialog.
	/// </summary>
	public class JCCRACAdministratorFunctionConverter : JCBaseConverter
	{

		/// <summary>
		///	Contructor
		/// </summary>
		public JCCRACAdministratorFunctionConverter() : base() {}

		/// <summary>
		///	Convert
		/// </summary>
		/// <returns> Returns the function description</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value may be a number or a name; Enum.Parse ignores case and throws on text that
			// names no member. A null value shows the Undefined description.
			if (value != null)
				return ((SYRANORAdministrateurFunction)Enum.Parse(typeof(SYRANORAdministrateurFunction), value.ToString(), true)).GetEnumDescription();
			else
				return SYRANORAdministrateurFunction.Undefined.GetEnumDescription();
			
		}

		/// <summary>
		///	Convert backs
		/// </summary>
		/// <returns> Nothing</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only; this converter must not be used on a two-way binding.
			throw new NotImplementedException();
		}

	}
}
