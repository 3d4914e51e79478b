using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The names of the share classes a transaction moves shares of: the class of its debited
	/// account, then that of its credited account when it differs (a conversion has two), for the
	/// class filter of the transaction list.
	/// </summary>
	public class JCShareTransactionToCategoriesArrayConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return GetCategoryNames(value as ShareTransaction);
		}

		internal static string[] GetCategoryNames(ShareTransaction transaction)
		{
			if (transaction == null)
				return new string[0];

			var names = new List<string>();
			foreach (ShareAccount account in new[] { transaction.DebitAccount, transaction.CreditAccount })
			{
				ShareCategory category = account != null ? account.Category : null;
				if (category != null && !string.IsNullOrEmpty(category.Name) && !names.Contains(category.Name))
					names.Add(category.Name);
			}
			return names.ToArray();
		}
	}
}
