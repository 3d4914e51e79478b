/*
 * Names the one supplier transaction attribute, Taxes.
 */
namespace OBVATO.Core.DataObjects
{
	public enum SupplierTransactionAttributes
	{
		Taxes
	}
}
