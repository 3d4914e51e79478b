using System;
using System.Globalization;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The votes per share of a share class in the class list: the number when the class votes,
	/// nothing for a non-voting class (0 votes).
	/// </summary>
	public class JCShareVoteConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is decimal && (decimal)value != 0)
				return value;
			return null;
		}
	}
}
