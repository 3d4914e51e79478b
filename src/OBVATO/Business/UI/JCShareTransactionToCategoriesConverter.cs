using System;
using System.Globalization;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The share classes of a transaction as one text ("A, B"), for its column in the transaction
	/// list and the sort of that column.
	/// </summary>
	public class JCShareTransactionToCategoriesConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.Join(", ", JCShareTransactionToCategoriesArrayConverter.GetCategoryNames(value as ShareTransaction));
		}
	}
}
