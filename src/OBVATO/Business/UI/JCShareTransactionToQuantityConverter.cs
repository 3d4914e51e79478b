using System;
using System.Globalization;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The number of shares a transaction moves: the quantity credited, or the quantity debited
	/// when it credits none (a cancellation or a redemption), shown with its fraction if any.
	/// </summary>
	public class JCShareTransactionToQuantityConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ShareTransaction transaction = value as ShareTransaction;
			if (transaction == null)
				return null;

			decimal quantity = transaction.CreditedQuantity != 0 ? transaction.CreditedQuantity : transaction.DebitedQuantity;
			return quantity.ToString("#,##0.######", culture ?? CultureInfo.CurrentCulture);
		}
	}
}
