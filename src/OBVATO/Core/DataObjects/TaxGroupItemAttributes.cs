/*
 * Names the link between a tax group and one of its taxes.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TaxGroupItemAttributes
	{
		TaxGroupId,
		TaxId,
	}
}
