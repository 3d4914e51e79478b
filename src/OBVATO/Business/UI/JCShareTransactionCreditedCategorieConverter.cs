using System;
using System.Globalization;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The share class credited by a transaction (the class of its credit account): for a
	/// certificate, the class of the shares it was issued for (ShareCertificateCollectionModel's
	/// column on IssuedFrom). Empty when the transaction or its credit account has none.
	/// </summary>
	public class JCShareTransactionCreditedCategorieConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ShareTransaction transaction = value as ShareTransaction;
			ShareAccount account = transaction != null ? transaction.CreditAccount : null;
			ShareCategory category = account != null ? account.Category : null;
			return category != null ? category.Name : string.Empty;
		}
	}
}
